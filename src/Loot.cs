/*
 * Holds one reward's caption, value and action, can show or hide itself, and parses action names
 * from text.
 */
using UnityEngine;

public class Loot : MonoBehaviour
{
    public string Caption;
    public string Value;
    public LootAction Action;

    public static LootAction ParseLootAction(string LootString) {
        // Lowercasing makes the match case-insensitive, so "HP" and "Att" parse; unknown text logs
        // a warning and yields NONE.
        string Temp = LootString.ToLower();
        switch (Temp) {
            case "hp" : return LootAction.HP;
            case "u" : return LootAction.POWERUP;
            case "att" : return LootAction.ATTACK;
            default : Debug.LogWarning("Typo? Unknown Loot type: " + LootString); return LootAction.NONE;
        }
    }

    public void Hide() {
        gameObject.SetActive(false);
    }
    public void Show() {
        gameObject.SetActive(true);
    }

}
