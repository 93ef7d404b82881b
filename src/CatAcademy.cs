/*
 * Declares the lesson ids and a shared level limit; the class has no behaviour here.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using TMPro;

public class CatAcademy : MonoBehaviour {
   
    public enum Lesson {
        NONE = 0,
        BASIC = 1,
        CRATES = 2,
        FISH_PATH = 3,
        CHARGERS = 4,
        LAST = 5,
    }

    /// <summary>
    /// Static and not readonly, so any code can change it at runtime.
    /// </summary>
    public static int MAX_LEVELS = 4;
    
}
