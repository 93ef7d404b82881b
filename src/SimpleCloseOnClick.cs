/*
 * Hides its own game object in the first frame the primary mouse button is pressed while the
 * object is active.
 */
using UnityEngine;

public class SimpleCloseOnClick : MonoBehaviour
{
    private bool IsMouseButtonDown(int button)
    {
        return Input.GetMouseButtonDown(button); 
    }
    
    private void Update()
    {
        if (IsMouseButtonDown(0))
        {
            gameObject.SetActive(false);
        }
    }
}
