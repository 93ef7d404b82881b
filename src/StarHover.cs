/*
 * Shows a hint while the mouse is over this world-space object by raycasting the pointer every
 * frame. When the hint has a GOLink, several objects can share one hint: each one writes itself as
 * the link when showing it, and only the linked object may hide it, so another object's exit can't
 * hide a hint that this one has claimed.
 */
using UnityEngine;

public class StarHover : MonoBehaviour {

    public GameObject hint;

    /// <summary>
    /// Subtracted in Update, which puts the hint 1.37 units right of the object and 1.5 units below
    /// it.
    /// </summary>
    static readonly Vector3 offset = new Vector3(-1.37f,1.5f,0f);

    // Start is called before the first frame update
    void Start() {
        if (hint != null) {
            hint.SetActive(false);
        }
    }

    bool IsOnObject () {
        // With a zero direction the cast becomes a point test at the mouse's world position, and
        // RaycastAll returns every collider there, so an overlapping collider can't hide this one.
        RaycastHit2D[] hits = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
        foreach (var hit in hits) {
            if (hit.collider == null) continue;
            if (hit.collider.gameObject == null) continue;
            if (hit.collider.gameObject ==  this.gameObject) {
                return true;
            }
        }
        return false;
    }

    // Update is called once per frame
    void Update() {

        bool on = IsOnObject();
        if (on) {
            hint.SetActive(true);
            if (hint.GetComponent<GOLink>() != null) {
                hint.GetComponent<GOLink>().link = this.gameObject;
            }
        }
        else {
            if (hint.GetComponent<GOLink>() != null) {
                if (hint.activeSelf) {
                    if (hint.GetComponent<GOLink>().link == this.gameObject) {
                        hint.SetActive(false);
                        hint.GetComponent<GOLink>().link = null;
                    }
                }
            }
            else {
                hint.SetActive(false);
            }
        }
        if (on) {
            hint.GetComponent<RectTransform>().position = gameObject.transform.position - offset;
        }
    }

}
