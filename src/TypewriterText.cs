/*
 * Reveals a TextMesh Pro text one character per frame and then calls OnDone; each step plays a
 * typing sound when the player's setting allows it. ShowText sets the text, filling {0} with the
 * player's name, and restarts the reveal coroutine. ForceComplete jumps to the full text and also
 * calls OnDone. A TMP text-changed listener, registered only while the component is enabled, flags
 * that the character count should be reread mid-reveal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class TypewriterText : MonoBehaviour
{
    private TMP_Text textpro;
    public delegate void OnDoneAction();
    public OnDoneAction OnDone = () => { };

    /// <summary>
    /// Set by any TMP text change in the scene, not only changes to this component, and consumed by
    /// the reveal loop.
    /// </summary>
    private bool                m_hasTextChanged = false;
    private SoundManager        soundManager;

    private Coroutine           TypewriterCoroutine = null;

    void Awake()
    {
        textpro = GetComponent<TMP_Text>();
        soundManager = FindObjectOfType<SoundManager>();

        if (soundManager != null)
        {
            soundManager.ReloadSounds();
        }
    }

    void Start()
    {

    }

    void OnEnable()
    {
        TMPro_EventManager.TEXT_CHANGED_EVENT.Add(ON_TEXT_CHANGED);
    }

    void OnDisable()
    {
        TMPro_EventManager.TEXT_CHANGED_EVENT.Remove(ON_TEXT_CHANGED);
    }

    void ON_TEXT_CHANGED(UnityEngine.Object obj)
    {
        m_hasTextChanged = true;
    }

    /// <summary>
    /// ForceMeshUpdate fills textInfo so the count is correct before the first frame; the loop
    /// shows 0 up to all characters, so a 10-character text finishes after 11 frames.
    /// </summary>
    IEnumerator RevealCharacters(TMP_Text textComponent)
    {
        textComponent.ForceMeshUpdate();

        TMP_TextInfo textInfo = textComponent.textInfo;

        int totalVisibleCharacters = textInfo.characterCount;
        int visibleCount = 0;
        int maxCount = totalVisibleCharacters;

        while (visibleCount <= maxCount)
        {
            if (m_hasTextChanged == true)
            {
                totalVisibleCharacters = textInfo.characterCount;
                maxCount = totalVisibleCharacters;
                m_hasTextChanged = false;
            }

            // When the count shrinks below the progress, the reveal pauses for one second and
            // starts over from zero; the loop ends once progress passes the current count.
            if (visibleCount > totalVisibleCharacters)
            {
                yield return new WaitForSeconds(1.0f);
                visibleCount = 0;
            }

            textComponent.maxVisibleCharacters = visibleCount;
            visibleCount += 1;

            PlaySound("TypeWriter");

            yield return null;
        }

        OnDone();
    }

    public void ShowText(string text)
    {
        // Only texts containing a {0} placeholder go through string.Format, so braces elsewhere in
        // plain text are not parsed.
        if (!text.Contains("{0}"))
        {
            textpro.text = text;
        }
        else
        {
            textpro.text = string.Format(text, SessionPlayerProfile.active.id);
        }

        // Stopping the old reveal keeps two coroutines from fighting over maxVisibleCharacters and
        // from both calling OnDone.
        if (TypewriterCoroutine != null)
        {
            StopCoroutine(TypewriterCoroutine);
        }
        TypewriterCoroutine = StartCoroutine(RevealCharacters(textpro));
    }

    public void ForceComplete()
    {
        // The text is already fully shown, so OnDone is not called a second time.
        if (textpro.maxVisibleCharacters == textpro.textInfo.characterCount)
        {
            return;
        }

        if (TypewriterCoroutine != null)
        {
            StopCoroutine(TypewriterCoroutine);
        }
        textpro.maxVisibleCharacters = textpro.textInfo.characterCount;
        OnDone();
    }

    private void PlaySound(string name)
    {
        if (SessionPlayerProfile.PlayerProfile.typewritersound > 0
            && soundManager != null)
        {
            soundManager.PlaySound(name);
        }
    }
}
