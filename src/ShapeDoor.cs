/*
 * Opens a door by clearing its own sprite and showing the opened-door animation object. It then
 * grows this transform from scale 1 to 10.5 over about one second.
 */
using UnityEngine;

public class ShapeDoor : MonoBehaviour
{
    public GameObject openedDoorAnimation;
    
    public void ShowAnimation()
    {
        this.GetComponent<SpriteRenderer>().sprite = null;
        openedDoorAnimation.SetActive(true);
        doScale = true;
        t = 0;
    }


    private bool doScale;
    private float t;
    
    void Update()
    {
        if (!doScale)
        {
            return;
        }
        t += Time.deltaTime;

        // Lerp clamps t to 1, so the last frame lands on 10.5; at t = 0.5 the scale is 5.75.
        float scale = Mathf.Lerp(1.0f, 10.5f, t);

        transform.localScale = new Vector3(scale, scale, 1.0f);
        
        if (t > 1.0f) doScale = false;
    }
}
