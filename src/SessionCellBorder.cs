/*
 * Holds the eight sprite pieces that outline one board cell, one per edge and corner, in a fixed
 * array: top, bot, left, right, then bot_left, bot_right, top_left, top_right at indices 0 to 7.
 * The named properties only read and write those slots, and the three bulk methods apply one
 * change to all eight.
 */
using UnityEngine;

public class SessionCellBorder : MonoBehaviour
{
    GameObject[] _borders = new GameObject[8];

    public GameObject top
    {
        get
        {
            return _borders[0];
        }
        set
        {
            _borders[0] = value;
        }
    }

    public GameObject bot
    {
        get
        {
            return _borders[1];
        }
        set
        {
            _borders[1] = value;
        }
    }

    public GameObject left
    {
        get
        {
            return _borders[2];
        }
        set
        {
            _borders[2] = value;
        }
    }

    public GameObject right
    {
        get
        {
            return _borders[3];
        }
        set
        {
            _borders[3] = value;
        }
    }


    public GameObject bot_left
    {
        get
        {
            return _borders[4];
        }
        set
        {
            _borders[4] = value;
        }
    }

    public GameObject bot_right
    {
        get
        {
            return _borders[5];
        }
        set
        {
            _borders[5] = value;
        }
    }

    public GameObject top_left
    {
        get
        {
            return _borders[6];
        }
        set
        {
            _borders[6] = value;
        }
    }

    public GameObject top_right
    {
        get
        {
            return _borders[7];
        }
        set
        {
            _borders[7] = value;
        }
    }


    /// <summary>
    /// All eight slots must be filled before any of these three methods run, because each piece is
    /// dereferenced without a null check; SessionCellBorders fills them when it fetches the object.
    /// </summary>
    public void SetScale( Vector3 scale )
    {
        foreach (var item in _borders)
        {
            item.transform.localScale = scale;
        }
    }

    public void Activate( bool value )
    {
        foreach ( var item in _borders)
        {
            item.SetActive(value);
        }
    }

    public void SetCornersParent(GameObject parent)
    {
        foreach (var item in _borders)
        {
            item.transform.SetParent(parent.transform);
        }
    }

}
