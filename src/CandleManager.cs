/*
 * Lights one more candle each time this starts, counting through ActivePlayer.CandlesOn and
 * clamping to the number of candles.
 */
using UnityEngine;

public class CandleManager : MonoBehaviour {
    public GameObject[] candles;

    void Start() {
        foreach(GameObject go in candles) {
            go.SetActive(false);
        }

        ActivePlayer.CandlesOn++;
        // With 5 candles and CandlesOn at 7, all five are lit.
        int count = Mathf.Clamp(ActivePlayer.CandlesOn, 0, candles.Length);

        for(int i = 0; i < count; i++) {
            candles[i].SetActive(true);
        }
    }
}
