/*
 * Drives a shop item button. Hovering shows the item's bonus text, plus a reason when the button
 * is disabled, and leaving hides that text after one second. enoughCoins and hasDependencies are
 * only read here. The static GetDescription maps each item to a localized string, and
 * ApplyStatusUpdate matches that string to pick which battle stat of the active profile to raise,
 * so items sharing a description share a bonus.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using TMPro;

public class StoreButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
    public StoreItems.Item item;
    public int cost;
    public StoreItems.Item[] dependencies;

    public bool enoughCoins { get; set; }
    public bool hasDependencies { get; set; }

    public GameObject imageOK;
    public Text costText;

    public GameObject descriptionText;
    TMP_Text desc;

    /// <summary>
    /// Static, so it is shared by every store button: entering or leaving any button kills a hide
    /// that any other button has scheduled.
    /// </summary>
    static Sequence seq;

    // Start is called before the first frame update
    void Start() {
        if (descriptionText != null) {
            desc = descriptionText.GetComponentInChildren<TMP_Text>();
        }
    }

    public void OnPointerEnter (PointerEventData eventData) {

        if (seq != null && seq.IsActive()) {
            seq.Kill();
        }

        // desc is assigned only in Start, and only when descriptionText is set, so the description
        // object must be present for hovering to work.
        desc.text = GetDescription(item);
        // An empty string comes from GetDescription's default branch for items with no bonus; in
        // that case the box is not shown.
        if (desc.text != "") { //If not a decoration
            descriptionText.SetActive(true);
            // A lack of coins is reported ahead of a missing dependency. If coins suffice and
            // dependencies are met, nothing is appended even though the button is disabled.
            if (!GetComponent<Button>().interactable) {
                if (!enoughCoins) {
                    desc.text += MiscStrings.Get("d-item-no-coins");
                }
                else {
                    if (!hasDependencies) {
                        desc.text += MiscStrings.Get("d-item-dependency");
                    }
                }
            }
        }
    }

    public void OnPointerExit(PointerEventData eventData) {
        if (seq != null && seq.IsActive()) {
            seq.Kill();
        }

        // Waits one second and then hides and clears the text, unless a later enter or exit on any
        // button kills the sequence first.
        seq = DOTween.Sequence();
        seq.AppendInterval(1.0f);
        seq.AppendCallback(() => {
            descriptionText.SetActive(false);
            desc.text = "";
        });
    }

    /// <summary>
    /// Items not listed in a case fall to the default and return an empty string, which marks them
    /// as having no stat bonus.
    /// </summary>
    public static string GetDescription (StoreItems.Item item) {
        switch (item) {
        case StoreItems.Item.GRAMA:
            return MiscStrings.Get("d-item-attack-1");
        case StoreItems.Item.ARBUSTOS:
        case StoreItems.Item.BALON:
        case StoreItems.Item.ESTAMBRE:
        case StoreItems.Item.BED:
            return MiscStrings.Get("d-item-attack-2");

        case StoreItems.Item.ENREDADERA:
        case StoreItems.Item.FISH:
        case StoreItems.Item.GNOMO:
        case StoreItems.Item.LAMPARA:
            return MiscStrings.Get("d-item-hp-1");

        case StoreItems.Item.PLANTA1:
        case StoreItems.Item.PLANTA2:
        case StoreItems.Item.FUENTE:
        case StoreItems.Item.BED2:
            return MiscStrings.Get("d-item-hp-2");

        case StoreItems.Item.MILK:
        case StoreItems.Item.RABBIT:
        case StoreItems.Item.PLANTA3:
            return MiscStrings.Get("d-item-hp-3");

        case StoreItems.Item.MESA:
        case StoreItems.Item.TIENDA:
        case StoreItems.Item.TREN:
        case StoreItems.Item.SOMBRILLA:
        case StoreItems.Item.CUADRO:
            return MiscStrings.Get("d-item-power-1");

        default:
            return "";
        
        }
    }

    public static void ApplyStatusUpdate(StoreItems.Item item) {
        if (SessionPlayerProfile.active == null) return;
        // The bonus is chosen by comparing localized text, not the item itself. For example, BED
        // maps to d-item-attack-2, so battle_attack rises by 2, and LAMPARA maps to d-item-hp-1,
        // so battle_energy rises by 100.
        string dd = GetDescription(item);
        if (dd == MiscStrings.Get("d-item-attack-1")) {
            SessionPlayerProfile.active.battle_attack++;
        }
        else if (dd == MiscStrings.Get("d-item-attack-2")) {
            SessionPlayerProfile.active.battle_attack += 2;
        }
        else if (dd == MiscStrings.Get("d-item-hp-1")) {
            SessionPlayerProfile.active.battle_energy += 100;
        }
        else if (dd == MiscStrings.Get("d-item-hp-2")) {
            SessionPlayerProfile.active.battle_energy += 200;
        }
        else if (dd == MiscStrings.Get("d-item-hp-3")) {
            SessionPlayerProfile.active.battle_energy += 300;
        }
        else if (dd == MiscStrings.Get("d-item-power-1")) {
            // Power items raise every entry of battleAuxRate by one.
            for (int i=0;i<SessionPlayerProfile.active.battleAuxRate.Length;i++) {
                SessionPlayerProfile.active.battleAuxRate[i]++;
            }
        }
    }

    public void ShowCostText (bool show) {
        costText.gameObject.SetActive(show);
    }
}
