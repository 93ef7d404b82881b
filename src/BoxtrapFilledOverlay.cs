/*
 * Has no fields, and its Start and Update do nothing.
 */
using UnityEngine;

public class BoxtrapFilledOverlay : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
