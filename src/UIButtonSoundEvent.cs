/*
 * Plays the SoundManager's PointerEnter and PointerDown sounds when this UI element is hovered and
 * pressed; if no SoundManager exists at Awake, both events stay silent.
 */
using UnityEngine.EventSystems;
using UnityEngine;

public class UIButtonSoundEvent : MonoBehaviour, IPointerEnterHandler, IPointerDownHandler
{
    private SoundManager soundManager;

    private void Awake()
    {
        soundManager = FindObjectOfType<SoundManager>()?.GetComponent<SoundManager>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        soundManager?.PlaySound("PointerDown");
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        soundManager?.PlaySound("PointerEnter");
    }
}
