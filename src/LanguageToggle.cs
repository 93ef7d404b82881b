/*
 * Switches the localization language to this toggle's configured locale when the toggle is turned
 * on, and applies it at start if the toggle begins on.
 */
using NoSuchStudio.Localization;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class LanguageToggle : MonoBehaviour
{
    [SerializeField]
    private string _language;

    [System.Obsolete]
    void Start()
    {
        if (GetComponent<Toggle>().isOn)
        {
            OnToggleClick(true);
        }
    }

    [System.Obsolete]
    public void OnToggleClick(bool b)
    {
        if (b)
        {
            // Turning the toggle off changes nothing; only the toggle being turned on sets the
            // language.
            LocalizationService.CurrentLanguage = (Locale)_language;
        }
    }
}
