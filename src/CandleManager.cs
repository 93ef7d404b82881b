/*
 * Lights one more candle each time this starts, counting through PlayerProfile.CandlesOn and
 * clamping to the number of candles.
 */
using UnityEngine;

public class CandleManager : MonoBehaviour {
    public GameObject[] candles;

    void Start() {
        foreach(GameObject go in candles) {
            go.SetActive(false);
        }

        SessionPlayerProfile.PlayerProfile.CandlesOn++;
        // With 5 candles and CandlesOn at 7, all five are lit.
        int count = Mathf.Clamp(SessionPlayerProfile.PlayerProfile.CandlesOn, 0, candles.Length);

        for(int i = 0; i < count; i++) {
            candles[i].SetActive(true);
        }
    }
}
