/*
 * Shows one digit by indexing the numbers sprite array with the digit's value. Awake caches the
 * renderer, whose bounds NumberRenderer uses for spacing, and starts on sprite 0.
 */
using UnityEngine;

public class SpriteNumber : MonoBehaviour
{
    public Sprite[] numbers;

    [HideInInspector]
    public SpriteRenderer render;


    private void Awake() {
        render = GetComponent<SpriteRenderer>();
        render.sprite = numbers[0];
    }

    public void SetNumber(int number) {
        gameObject.GetComponent<SpriteRenderer>().sprite = numbers[number];
    }

}
