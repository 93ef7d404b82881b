/*
 * Runs a timed unlock for a skip button. BeginLoad starts the count from zero, and Update fills
 * Modelo and shows a percentage until SecondsToWait has passed. It then swaps the loading texts
 * for the skip text, enables the button, plays a sound and looks up the confirmation window.
 * OnClick opens that window, or skips at once if none was found. The static Activate, Deactivate
 * and SetTimeToWait act on instance, which is whichever SkipButton woke last.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkipButton : MonoBehaviour
{
    public float SecondsToWait = DefaultSecondsToWait;
    private const float DefaultSecondsToWait = 15f;

    public Button button;
    public Image Modelo;
    public Text TxtPct;
    public Text TxtLoading;
    public Text TxtSkip;
    public SoundManager soundManager;
    
    private bool CanLoad;
    private float TimeAccum;
    
    public static SkipButton instance;
    private static ImageConfirmSkip ConfirmSkip;

    void Awake()
    {
        MakeThisTheOnlySkipButton();
        button.interactable = false;
        CanLoad = false;
        TxtPct.text = "";
        TxtSkip.gameObject.SetActive(false);
        button.enabled = false;
    }

    void MakeThisTheOnlySkipButton()
    {
        instance = this;
    }

    /// <summary>
    /// Resets SecondsToWait to 15, so SetTimeToWait only takes effect when it is called after
    /// Activate or BeginLoad.
    /// </summary>
    public void BeginLoad()
    {
        CanLoad = true;
        TimeAccum = 0.0f;
        TxtLoading.enabled = true;
        SecondsToWait = DefaultSecondsToWait;
        button.interactable = false;
        TxtPct.text = "";
        TxtSkip.gameObject.SetActive(false);
        button.enabled = false;
        
        TxtLoading.gameObject.SetActive(true);
        TxtPct.gameObject.SetActive(true);
    }
    
    // Update is called once per frame
    void Update()
    {
        if (!CanLoad)
        {
            return;
        }

        // Holding K ends the wait. TimeAccum is raised to the limit, this frame still adds deltaTime,
        // and the next frame takes the unlock branch.
        if (Input.GetKey(KeyCode.K))
        {
            TimeAccum = Mathf.Max(TimeAccum, SecondsToWait);
        }
        if (TimeAccum <= SecondsToWait)
        {
            TimeAccum += Time.deltaTime;
            // Example: 7.5 s into a 15 s wait gives a fillAmount of 0.5 and the text 50%.
            Modelo.fillAmount = TimeAccum / SecondsToWait;
            TxtPct.text = string.Format("{0}%", (int)(Mathf.Min(TimeAccum / SecondsToWait, 1f) * 100));
        }
        else
        {
            CanLoad = false;
            TxtSkip.gameObject.SetActive(true);
            TxtLoading.gameObject.SetActive(false);
            TxtPct.gameObject.SetActive(false);
            button.enabled = true;
            button.interactable = true;
            soundManager.PlaySound("skipactivated");
            // The window is looked up by name each time the button unlocks, and its container
            // stays hidden until a click opens it.
            ConfirmSkip = null;
            var confirmSkip = GameObject.Find("IMGConfirmSkip");
            if (confirmSkip != null)
            {
                ConfirmSkip = confirmSkip.GetComponent<ConfirmSkipContainer>().Window.GetComponent<ImageConfirmSkip>();
                confirmSkip.GetComponent<ConfirmSkipContainer>().Container.SetActive(false);
            }
        }
    }

    public void OnClick()
    {
        if (ConfirmSkip == null)
        {
            Debug.LogWarning("No skip confirmation window. Skipping directly.");
            SceneManager.SkipScene();
            return;
        }
        
        // Listeners are cleared first so repeated clicks do not stack extra handlers on the same
        // buttons.
        ConfirmSkip.ButtonYes.onClick.RemoveAllListeners();
        ConfirmSkip.ButtonNo.onClick.RemoveAllListeners();
        
        ConfirmSkip.ButtonYes.onClick.AddListener(ConfirmClickYes);
        ConfirmSkip.ButtonNo.onClick.AddListener(ConfirmClickNo);
        
        ConfirmSkip.Container.SetActive(true);
    }

    private void ConfirmClickYes()
    {
        ConfirmSkip.Container.SetActive(false);
        SceneManager.SkipScene();
    }

    private void ConfirmClickNo()
    {
        ConfirmSkip.Container.SetActive(false);
    }
    
    public static void Activate()
    {
        if (instance == null)
        {
            Debug.LogWarning("No Skip Button in memory");
            return;
        }

        instance.gameObject.SetActive(true);
        instance.BeginLoad();
    }

    public static void Deactivate()
    {
        Debug.Log("Deactivate Skip");
        if (instance == null)
        {
            Debug.LogWarning("No Skip Button in memory");
            return;
        }

        instance.gameObject.SetActive(false);
    }

    public static void SetTimeToWait(float seconds)
    {
        if (instance == null)
        {
            Debug.LogWarning("No Skip Button in memory");
            return;
        }

        instance.SecondsToWait = seconds;
    }
}
