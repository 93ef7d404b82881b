/*
 * Shows the victory panel for leftover time or moves and the coins they earned. Hajimete enables
 * the object, picks the caption string by extra type and sets both counters to the given values.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class VictoryExtraCoins : MonoBehaviour
{
    public TMP_Text remainingCaption;
    public NumberCounter remaining;
    public NumberCounter awarded;

    public enum ExtraType
    {
        Time, 
        Moves
    };

    public void Hajimete(float delay, ExtraType extraType, int remainingValue, int awardedValue)
    {
        gameObject.SetActive(true);

        // Any type other than Time, which means Moves, gets the moves caption.
        if (extraType == ExtraType.Time)
        {
            remainingCaption.text = MiscStrings.Get("remaining-time");
        }
        else
        {
            remainingCaption.text = MiscStrings.Get("remaining-moves");
        }
        remaining.SetStartValue(remainingValue);
        remaining.Value = remainingValue;

        awarded.SetStartValue(awardedValue);
        awarded.Value = awardedValue;
    }

    private IEnumerator DelayedCounter(float delay, NumberCounter nc, int value)
    {
        yield return new WaitForSeconds(delay);
        nc.Value = value;
    }

}
