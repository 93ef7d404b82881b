/*
 * Records which side of a star is open and rotates its marker image to match.
 */
using UnityEngine;

public class StarOpenSide : MonoBehaviour
{
    public enum OpenSide {
        Right = 0,
        Down,
        Left,
        Up
    }

    public GameObject openSideImage;
    
    private OpenSide side;

    public void SetOpenSide(OpenSide side) {
        this.side = side;
        UpdateImage();
    }

    private void UpdateImage() {
        // The marker turns -90 degrees per enum step: Right 0, Down -90, Left -180, Up -270.
        float multi = -1 * (int)side;
        openSideImage.transform.localRotation = Quaternion.Euler(0, 0, 90 * multi);
    }

    public OpenSide GetSide() {
        return side;
    }
}
