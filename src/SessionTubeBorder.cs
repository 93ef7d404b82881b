/*
 * Groups twelve border pieces and one fill object of a tube so they can be scaled, shown or
 * hidden, and reparented together. Named properties map fixed slots in one shared array, and each
 * bulk method walks that array and then handles the fill separately.
 */
using UnityEngine;

public class SessionTubeBorder : MonoBehaviour
{
    /// <summary>
    /// Slot order is fixed: 0–3 are straight sides, 4–7 corners and 8–11 special pieces. Every bulk
    /// method touches all twelve, so each slot and the fill must be assigned before any of them
    /// runs.
    /// </summary>
    private GameObject[] _borders = new GameObject[12];
    private GameObject _fill;

    public GameObject top { get { return _borders[0]; } set { _borders[0] = value; } }
    public GameObject bot { get { return _borders[1]; } set { _borders[1] = value; } }
    public GameObject left { get { return _borders[2]; } set { _borders[2] = value; } }
    public GameObject right { get { return _borders[3]; } set { _borders[3] = value; } }
    public GameObject bot_left { get { return _borders[4]; } set { _borders[4] = value; } }
    public GameObject bot_right { get { return _borders[5]; } set { _borders[5] = value; } }
    public GameObject top_left { get { return _borders[6]; } set { _borders[6] = value; } }
    public GameObject top_right { get { return _borders[7]; } set { _borders[7] = value; } }
    public GameObject special_top { get { return _borders[8]; } set { _borders[8] = value; } }
    public GameObject special_bot { get { return _borders[9]; } set { _borders[9] = value; } }
    public GameObject special_left { get { return _borders[10]; } set { _borders[10] = value; } }
    public GameObject special_right { get { return _borders[11]; } set { _borders[11] = value; } }
    public GameObject fill { get { return _fill; } set { _fill = value; } }

    public void SetScale(Vector3 scale) {
        foreach (GameObject g in _borders) {
            g.transform.localScale = scale;
        }
        fill.transform.localScale = scale;
    }

    public void Activate(bool value) {
        foreach (GameObject g in _borders) {
            g.SetActive(value);
        }
        fill.SetActive(value);
    }

    /// <summary>
    /// Corners here means every border piece plus the fill, not only slots 4–7.
    /// </summary>
    public void SetCornersParent(GameObject parent) {
        foreach (GameObject g in _borders) {
            g.transform.SetParent(parent.transform);
        }
        fill.transform.SetParent(parent.transform);
    }
}
