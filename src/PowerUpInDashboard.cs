/*
 * Holds a top-bar button's booster stock; every assignment to count rewrites the child Text label,
 * which Awake looks up once.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerUpInDashboard : MonoBehaviour {
    int _count;
    Text text;

    public GameObject hint;

    public int count
    {
        get => _count;
        set
        {
            _count = value;
            UpdateCountText();
        }
    }

    void Awake()
    {
        text = GetComponentInChildren<Text>();
    }

    void UpdateCountText()
    {
        text.text = count.ToString();
    }
}
