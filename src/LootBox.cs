/*
 * Displays one reward from its set of Loot children, together with its caption and value text.
 */
using UnityEngine;
using TMPro;

public class LootBox : MonoBehaviour
{
    public Loot[] loots;
    public TMP_Text caption;
    public TMP_Text value;

    /// <summary>
    /// Clears every loot first, then shows the first one whose action matches; if none matches, the
    /// box keeps its current active state with all loots hidden and the caption blank.
    /// </summary>
    public void Activate(LootAction loot) {
        HideAll();
        for (int i = 0; i < loots.Length; i++) {
            Loot tLoot = loots[i];
            if (tLoot.Action == loot) {
                ShowLoot(tLoot);
                gameObject.SetActive(true);
                return;
            }
        }
    }
    void ShowLoot(Loot loot) {
        loot.Show();
        caption.text = loot.Caption;
        value.text = loot.Value;
        caption.gameObject.SetActive(true);

    }
    void HideAll() {
        for (int i = 0; i < loots.Length; i++) {
            loots[i].Hide();
        }
        caption.text = "";
        caption.gameObject.SetActive(false);
        
    }
    public void Deactivate() {
        gameObject.SetActive(false);
    }
    public bool IsActive() {
        return gameObject.activeSelf;
    }
}
