/*
 * The message panels of the level tutorials, one per MessageType in enum order. ShowMessage
 * shows only the panel of the given type; HideAll hides them all.
 */
using UnityEngine;

public class TutorialMessages : MonoBehaviour
{
    /// <summary>
    /// Indexes into messages, so the order must match the panels.
    /// </summary>
    public enum MessageType
    {
        CRATE,
        FISH_PATH,
        ABSORBER,
        TINTABLE,
        CANNON,
        BATTLE_1,
        ELECTRICAL_WALL,
        STRIPE,
        GLOBE_FISH,
        GOLDEN_EGG,
        REPELLER,
        NON_FISH_PATH,
        TELEPORT,
        LEAF,
        BUTTON,
        BATTLE_2,
        GLOBE_FISH_2,
        KEY,
        BATTLE_3,
        BREAKABLE_WALLS,
        SWAPPABLE,
        SWAPPABLE_EXT,
        TIP_FISH,
        TIP_BATTLE_6,
        TIP_BATTLE_7,
        MOON,
        JUMPER,
        ROBOTURNIP,
        JUMPER_TIP,
        PADLOCK,
        GLOBE_FISH_4,
        GLOBE_FISH_3,
        BUTTON_DORMANT,
        HIDDEN_STAR_1,
        HIDDEN_STAR_2,
        HIDDEN_STAR_3,
        BATTLE_SM2_1,
        HIDDEN_BUTTON_BUSH,
        ACADEMY_1,
        ACADEMY_2,
        ACADEMY_3,
        ACADEMY_4
    }

    public GameObject[] messages;

    public void ShowMessage(MessageType type)
    {
        HideAll();
        messages[(int)type].SetActive(true);
    }

    public void HideAll()
    {
        foreach (GameObject m in messages)
        {
            m.SetActive(false);
        }
    }
}
