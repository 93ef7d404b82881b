/*
 * At start, fills text from sourceText by copying its localizer phrase, or else its raw text. It
 * then caps extraText's maximum font size at text's laid-out size.
 */
using UnityEngine;
using TMPro;

public class TutorialBookEntry : MonoBehaviour {
    public TMP_Text sourceText;
    public TMP_Text text;
    public TMP_Text extraText;

    void Start() {
        if (sourceText != null) {
            // When text already has its own localizer, nothing is copied from the source.
            if (sourceText.gameObject.GetComponent<NoSuchStudio.Localization.Localizers.TMProTextLocalizer>() != null &&
                text.gameObject.GetComponent<NoSuchStudio.Localization.Localizers.TMProTextLocalizer>() == null) {
                text.gameObject.AddComponent<NoSuchStudio.Localization.Localizers.TMProTextLocalizer>().phrase = 
                    sourceText.gameObject.GetComponent<NoSuchStudio.Localization.Localizers.TMProTextLocalizer>().phrase;
            } else if (sourceText.gameObject.GetComponent<NoSuchStudio.Localization.Localizers.TMProTextLocalizer>() == null) {
                text.text = sourceText.text;
            }
            text.ForceMeshUpdate();
            if (extraText != null) {
                extraText.fontSizeMax = text.fontSize;
                extraText.ForceMeshUpdate();
            }
        }
    }
}
