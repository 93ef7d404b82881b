/*
 * Shakes the camera found in TriggerShake, not this object. Each frame of a shake moves the camera
 * to a random point within shakeMagnitude of its rest position, and the rest position is restored
 * when the time runs out.
 */
using System;
using UnityEngine;

/// Attach this script as a parent of the game object to be shaken.
/// The Shake() function can be called through SendMessage
/// or a reference to the script.
public class ShakeBehavior : MonoBehaviour
{
    // How long the object should shake for.
    private float shakeDuration = 0f;

    // Amplitude of the shake. A larger value shakes the camera harder.
    private float shakeMagnitude = 0.2f;
    private float dampingSpeed = 1.0f;
    Vector3 initialPosition;
    
    private Camera ShakeCamera;

    void OnEnable()
    {
    }

    void Update()
    {
        if (shakeDuration > 0)
        {
            ShakeCamera.transform.localPosition = initialPosition + UnityEngine.Random.insideUnitSphere * shakeMagnitude;

            // With dampingSpeed 1, the 0.3 s set by TriggerShake lasts about 0.3 s; a dampingSpeed
            // of 2 would halve that.
            shakeDuration -= Time.deltaTime * dampingSpeed;

            if (shakeDuration <= 0)
            {
                shakeDuration = 0f;
                ShakeCamera.transform.localPosition = initialPosition;
            }
        }
    }

    public void TriggerShake()
    {
        if (ShakeCamera == null)
        {
            ShakeCamera = GameObject.Find("CUI Main Camera").GetComponent<Camera>();
            // The rest position is captured only on the first call, so every later shake returns
            // to it, including one restarted mid-shake.
            initialPosition = ShakeCamera.transform.localPosition;
        }
        shakeDuration = 0.3f;
    }
}
