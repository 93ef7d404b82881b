/*
 * Runs one level of the halves minigame. Load sets the reward and clears the old board, LoadIcons
 * fetches the level's sprites through Addressables, and LoadIconsAfterPreload pairs them by name
 * and lays them on a shuffled grid. Each frame, Update sends clicks to Pick, which keeps the one
 * pending selection in currentPick. When no pair has a frame left showing, Victory hands the
 * reward and the continue and retry callbacks to LevelCompleteHalf.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.AddressableAssets;
using System.Collections.Generic;
using UnityEngine.ResourceManagement.AsyncOperations;
using DG.Tweening;

public class HalfLoader : MonoBehaviour
{
    const string LabelPrefix = "Half";
    const string A_SUFFIX = "_A";
    const string B_SUFFIX = "_B";
    const int AWARDED_COINS_MAX = 1000;
    const int AWARDED_COINS_MIN = 100;

    public Text LabelLevel;
    public Text LabelObjects;
    public Text LabelTutorial;
    public GameObject BoxNormalPrefab;
    public GameObject BoxSelectedPrefab;
    public GameObject ConfirmPanel;
    public GameObject ImageQuit;
    public GameObject MatchParticlesPrefab;
    public LevelCompleteHalf LevelComplete;
    public AudioSource objectClick;
    public AudioSource matchFound;
    public AudioSource matchFailed;
    public GameObject overlay;

    /// <summary>
    /// Reset by Load. It is the full amount unless the active profile has already completed this
    /// level, in which case it is the smaller one; with no profile it stays full.
    /// </summary>
    int AWARDED_COINS = AWARDED_COINS_MAX;

    /// <summary>
    /// Board state keyed by lowercased icon name, one entry per pair of halves.
    /// </summary>
    Dictionary<string, Pair> HOIcons = new Dictionary<string, Pair>();
    /// <summary>
    /// Key of the half waiting for its partner, or empty when nothing is selected.
    /// </summary>
    string currentPick = "";
    int level = 0;
    /// <summary>
    /// World scale per layout pixel, derived from the camera when icons are placed.
    /// </summary>
    float scale;

    public bool CanPickObjects { get; set; }
    /// <summary>
    /// Read by LoadLevelAccordingToScene: zero or less means level 1, and anything else is clamped
    /// to the halves level count.
    /// </summary>
    public static int RequestedLevel = 0;

    public void LoadLevelAccordingToScene()
	{
        // Hidden again only by the LoadIcons completion handler, so it covers the board while
        // sprites load.
        overlay.SetActive(true);

        // The game should be started from Store scene. If started from another scene (for testing),
        // assume level 1
        if (RequestedLevel <= 0)
		{
            Load(1);
		}
        else Load(Mathf.Clamp(RequestedLevel, 1, OracleData.MAX_MINIGAME_HALVES_LEVELS));
	}

    public string GetIconsLabel(int level) => $"{LabelPrefix}{level}";

    public void Load(int level)
    {
        AWARDED_COINS = SessionPlayerProfile.active != null
            ? (SessionPlayerProfile.active.IsMinigameCompleted(OracleData.MinigameType.Halves, level) ? AWARDED_COINS_MIN : AWARDED_COINS_MAX)
            : AWARDED_COINS_MAX;

        LevelComplete.Deactivate();

        this.level = level;
        LabelLevel.text = string.Format(MiscStrings.Get("half-level"), level);
        LabelTutorial.text = string.Format(MiscStrings.Get("half-tutorial"), AWARDED_COINS);

        foreach (Pair pair in HOIcons.Values)
        {
            pair.DestroyPair();
        }
        HOIcons.Clear();

        LoadIcons(GetIconsLabel(level));

        SessionsAudioManager.PlayNewMusic("minigames");
    }

    void LoadIcons(string label)
    {
        // The board is built, picking is enabled and the counter is set only in the completion
        // handler.
        AsyncOperationHandle<IList<Sprite>> asyncOperationHandle = Addressables.LoadAssetsAsync<Sprite>(label, null);
        asyncOperationHandle.Completed += delegate (AsyncOperationHandle<IList<Sprite>> objects)
        {
            object[] loaded = new object[objects.Result.Count];
            for (int i = 0; i < loaded.Length; i++)
            {
                loaded[i] = objects.Result[i];
            }
            LoadIconsAfterPreload(loaded);
            CanPickObjects = true;
            currentPick = "";
            if (LabelObjects != null)
			{
                LabelObjects.text = GetPendingPickCount().ToString();
			}
            overlay.SetActive(false);
        };
    }

    /// <summary>
    /// Creates one icon object per sprite, each with a collider and its own pair of frames, then
    /// gives every icon a random grid slot.
    /// </summary>
    void LoadIconsAfterPreload(object[] loadedIcons)
    {
        float XContainer = 500f;
        // Example: orthographic size 5 gives scale 0.01, so _xOffset is -8.04 and _yOffset is -5.
        scale = Camera.main.orthographicSize * (1f / XContainer);

        float _xOffset = -804f * scale;
        float _yOffset = -XContainer * scale;
        for (int i = 0; i < loadedIcons.Length; i++)
        {
            Sprite sprite = (Sprite)loadedIcons[i];
            // Sprite names are read as "name,priority,left right width height". A name with fewer
            // comma or space parts throws, while unparsable numbers become 0.
            string[] parts1 = sprite.name.Split(',');
            string hindiName = parts1[0];
            int priority; int.TryParse(parts1[1], out priority);
            string[] parts2 = parts1[2].Split(' ');
            int left; int.TryParse(parts2[0], out left);
            int right; int.TryParse(parts2[1], out right);
            int width; int.TryParse(parts2[2], out width);
            int height; int.TryParse(parts2[3], out height);

            // Lowercased, with " #1" passed to RemoveFromEnd, so that both halves of an icon can
            // share one key.
            string key = hindiName.ToLower();
            key = Utilities.RemoveFromEnd(key, " #1");

            GameObject go = new GameObject();
            GameObject boxNormal = GameObject.Instantiate(BoxNormalPrefab);
            GameObject boxSelected = GameObject.Instantiate(BoxSelectedPrefab);
            boxNormal.SetActive(true);
            boxSelected.SetActive(false);
            // The hover lives on the normal frame but scales this icon, returning it to the rest
            // scale.
            boxNormal.GetComponent<HalfHover>().obj = go;
            boxNormal.GetComponent<HalfHover>().scale = scale;

            // The first sprite for a key becomes half A and creates the pair, and the next becomes
            // B; the name suffix is what DetectClicks reads back.
            if (!HOIcons.ContainsKey(key))
            {
                go.name = key + A_SUFFIX;
                Pair pair = new Pair() { a = go, b = null, seqA = null, seqB = null, boxNormalA = boxNormal, boxSelectedA = boxSelected };
                HOIcons.Add(key, pair);
            }
            else
            {
                go.name = key + B_SUFFIX;
                HOIcons[key].b = go;
                HOIcons[key].boxNormalB = boxNormal;
                HOIcons[key].boxSelectedB = boxSelected;
            }

            SpriteRenderer spriteRenderer = go.AddComponent<SpriteRenderer>();
            spriteRenderer.sprite = sprite;

            BoxCollider2D collider = go.AddComponent<BoxCollider2D>();
            // Local size, scaled with the object; this is what the click raycast hits.
            collider.size = new Vector2(100f, 105f);
            collider.offset = new Vector2(0f, 5f);

            go.transform.localScale = new Vector3(scale, scale, 0f);

            spriteRenderer.sortingOrder = priority;
        }

        // Entry s of the reshuffled index list is the grid slot of the s-th half placed below.
        int[] shuffle = new int[loadedIcons.Length];
        for (int i = 0; i < loadedIcons.Length; i++)
        {
            shuffle[i] = i;
        }
        Utilities.Reshuffle(shuffle);

        int s = 0;
        float _xOffsetGrid = 160f;
        float _yOffsetGrid = 160f;
        float gridLeft = 83f;
        float gridTop = 90f;

        // Each pair takes the next two slots, A then B, so every key needs both halves loaded by
        // now.
        foreach (Pair pair in HOIcons.Values)
        {
            // Rows of ten 160-pixel cells start at (83, 90), and y is flipped from 900 before
            // scaling. Example with scale 0.01: slot 13 is row 1, column 3, so xPos 563 and yPos
            // 250 give world position (-2.41, 1.5).
            int row = shuffle[s] / 10;
            float xPos = (shuffle[s] % 10) * _xOffsetGrid + gridLeft;
            float yPos = row * _yOffsetGrid + gridTop;
            pair.a.transform.position = new Vector3((xPos + 0) * scale + _xOffset, (900 - (yPos + 0) + 0f) * scale + _yOffset, 0f);
            pair.boxNormalA.transform.position = pair.a.transform.position;
            pair.boxSelectedA.transform.position = pair.a.transform.position;
            s++;

            row = shuffle[s] / 10;
            xPos = (shuffle[s] % 10) * _xOffsetGrid + gridLeft;
            yPos = row * _yOffsetGrid + gridTop;
            pair.b.transform.position = new Vector3((xPos + 0) * scale + _xOffset, (900 - (yPos + 0) + 0f) * scale + _yOffset, 0f);
            pair.boxNormalB.transform.position = pair.b.transform.position;
            pair.boxSelectedB.transform.position = pair.b.transform.position;
            s++;
        }
    }

    /// <summary>
    /// Only a left-button press outside UI, while picking is allowed, reaches the raycast.
    /// </summary>
    void DetectClicks()
    {
        if (!CanPickObjects) return;
        if (Utilities.IsPointerOverUIObject()) return;

        int pickType = -1;      // -1=None, 0=A, 1=B
        string key = "";
        if (Input.GetMouseButtonDown(0))
        {
            RaycastHit2D[] raycastHits = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
            GameObject pickedObject = null;
            foreach (RaycastHit2D raycastHit in raycastHits)
            {
                if (raycastHit.collider == null) continue;
                if (raycastHit.collider.gameObject == null) continue;

                GameObject hitGameObject = raycastHit.collider.gameObject;
                // Hits whose names end in neither suffix are skipped; the first that does decides
                // key and side.
                if (hitGameObject.name.EndsWith(A_SUFFIX))
                {
                    key = Utilities.RemoveFromEnd(hitGameObject.name, A_SUFFIX);
                    pickType = 0;
                }
                else if (hitGameObject.name.EndsWith(B_SUFFIX))
                {
                    key = Utilities.RemoveFromEnd(hitGameObject.name, B_SUFFIX);
                    pickType = 1;
                }
                
                if (pickType != -1) 
                {
                    pickedObject = raycastHit.collider.gameObject; 
                    break;
                }
            }
            if (pickedObject != null)
            {
                Pick(key, pickType, pickedObject);
            }
        }
    }

    /// <summary>
    /// Clicking the selected half deselects it, a first click selects, and a second click either
    /// completes the pair or drops the earlier selection. currentPick is the only state carried
    /// between clicks.
    /// </summary>
    void Pick(string key, int pickType, GameObject pickedObject)
    {
        // if clicked at the already selected, just deselect
        if ((HOIcons[key].boxSelectedA.activeSelf && HOIcons[key].a == pickedObject) ||
            (HOIcons[key].boxSelectedB.activeSelf && HOIcons[key].b == pickedObject))
        {
            currentPick = "";
            DeactivatePickBox(HOIcons[key]);
            return;
        }

        // First pick: the selected frame turns on, the icon gets a punch then growth to 0.02, and
        // the sequence is stored on the pair.
        if (currentPick.Equals(""))
        {
            currentPick = key;
            ActivatePickBox(HOIcons[key], pickType);

            Sequence seq = DOTween.Sequence();
            seq.Append(pickedObject.transform.DOPunchScale(new Vector3(0.01f, 0.01f, 0.01f), 0.2f, 10, 1))
                .Append(pickedObject.transform.DOScale(new Vector3(0.02f, 0.02f, 1f), 0.2f));
            seq.Play();

            if (pickType == 0) HOIcons[key].seqA = seq;
            else HOIcons[key].seqB = seq;

            SessionsAudioManager.PlaySoundFree(objectClick);
        }
        else
        {
            // A matching key on the second click can only be the other half, since reclicking the
            // selected one returned above.
            if (currentPick == key)
            {
                SessionsAudioManager.PlaySoundFree(matchFound);

                Sequence seq = DOTween.Sequence();
                seq.Join(pickedObject.transform.DOPunchScale(new Vector3(0.01f, 0.01f, 0.01f), 0.2f, 10, 1));
                seq.Join(pickedObject.GetComponent<SpriteRenderer>().DOFade(0f, 0.5f));
                // The clicked half takes no more clicks and hides when its fade sequence is killed,
                // which DOTween also does on completion by default; the partner hides at once.
                pickedObject.GetComponent<BoxCollider2D>().enabled = false;
                seq.OnKill(() => { pickedObject.SetActive(false); });
                seq.Play();

                if (pickType == 0)
                {
                    HOIcons[key].seqA = seq;
                    HOIcons[key].b.SetActive(false);
                }
                else
                {
                    HOIcons[key].seqB = seq;
                    HOIcons[key].a.SetActive(false);
                }

                // Four frames off is what GetPendingPickCount counts as a cleared pair.
                HOIcons[key].boxSelectedA.SetActive(false);
                HOIcons[key].boxNormalA.SetActive(false);
                HOIcons[key].boxSelectedB.SetActive(false);
                HOIcons[key].boxNormalB.SetActive(false);

                GameObject particles1 = GameObject.Instantiate(MatchParticlesPrefab);
                GameObject particles2 = GameObject.Instantiate(MatchParticlesPrefab);
                particles1.transform.position = HOIcons[key].a.transform.position;
                particles2.transform.position = HOIcons[key].b.transform.position;

                CountPairOut();
            }
            else
            {
                // Only the earlier pick is reset; the half just clicked stays unselected.
                SessionsAudioManager.PlaySoundFree(matchFailed);
                DeactivatePickBox(HOIcons[currentPick]);
            }

            currentPick = "";
        }
    }

    void ActivatePickBox(Pair pair, int pickType)
    {
        if (pickType == 0)
        {
            pair.boxNormalA.SetActive(false);
            pair.boxSelectedA.SetActive(true);
        }
        else
        {
            pair.boxNormalB.SetActive(false);
            pair.boxSelectedB.SetActive(true);
        }
    }

    /// <summary>
    /// Resets both halves, snapping both icons to rest scale with a zero-length tween.
    /// </summary>
    void DeactivatePickBox(Pair pair)
    {
        pair.boxNormalA.SetActive(true);
        pair.boxSelectedA.SetActive(false);

        pair.boxNormalB.SetActive(true);
        pair.boxSelectedB.SetActive(false);

        pair.a.transform.DOScale(new Vector3(scale, scale, 1f), 0f);
        pair.b.transform.DOScale(new Vector3(scale, scale, 1f), 0f);
    }

    void RemovePickedHO(string key)
    {
    }

    /// <summary>
    /// Runs after each match, refreshing the counter and calling Victory at zero.
    /// </summary>
    void CountPairOut()
    {
        if (LabelObjects != null)
		{
            LabelObjects.text = GetPendingPickCount().ToString();
		}

        if (GetPendingPickCount() == 0) 
        {
            Victory();
        }
    }

    /// <summary>
    /// Counts pairs with any frame active. A new pair shows both normal frames, and only a match
    /// turns all four off. Example: 12 pairs with 3 matched gives 9.
    /// </summary>
    private int GetPendingPickCount()
	{
        int n = 0;
        foreach (KeyValuePair<string, Pair> pair in HOIcons)
        {
            if (pair.Value.boxSelectedA.activeSelf || 
                pair.Value.boxSelectedB.activeSelf || 
                pair.Value.boxNormalA.activeSelf || 
                pair.Value.boxNormalB.activeSelf)
            {
                n++;
            }
        }
        return n;
	}

    /// <summary>
    /// Continue leads to NextLevel and retry to RetryLevel.
    /// </summary>
    void Victory()
    {
        Debug.Log("Half: Victory");
        SessionsAudioManager.PlayNewMusic("victory");
        LevelComplete.Activate(level, AWARDED_COINS, delegate ()
        {
            NextLevel();
        }, delegate ()
        {
            RetryLevel();
        });
    }

    void NextLevel()
    {
        StopHovers();
        SceneManager.GotoNextScene();
    }

    /// <summary>
    /// Reloading reshuffles the board and rechecks the reward against the profile.
    /// </summary>
    public void RetryLevel()
    {
        ConfirmPanel.SetActive(false);
        Load(level);
    }

    public void ExitLevel()
    {
        ConfirmPanel.SetActive(false);
        ImageQuit.SetActive(false);
        StopHovers();
        
        SceneManager.GotoNextScene();
    }

    public void ConfirmExit()
    {
        ConfirmPanel.SetActive(true);
        ImageQuit.SetActive(true);
    }

    public void ExitYes()
    {
        ConfirmPanel.SetActive(false);
        ImageQuit.SetActive(false);

        SceneManager.GotoNextScene();
    }

    public void CancelExit()
    {
        ConfirmPanel.SetActive(false);
        ImageQuit.SetActive(false);
    }

    void Update()
    {
        DetectClicks();
    }

    /// <summary>
    /// Detaches each normal frame's hover from its icon and kills that icon's tweens.
    /// </summary>
    private void StopHovers()
	{
        foreach (Pair pair in HOIcons.Values)
        {
            pair.boxNormalA.GetComponent<HalfHover>().StopHovers();
            pair.boxNormalB.GetComponent<HalfHover>().StopHovers();
        }
    }

    public void GotoHideout()
    {
        SceneManager.GotoScene(Scene.Store);
    }

    /// <summary>
    /// Two halves with their frames. seqA and seqB keep the last sequence started on each half, and
    /// DestroyPair removes the icons and their frames.
    /// </summary>
    public class Pair
    {
        public GameObject a;
        public GameObject b;
        public Sequence seqA;
        public Sequence seqB;

        public GameObject boxNormalA;
        public GameObject boxSelectedA;
        public GameObject boxNormalB;
        public GameObject boxSelectedB;

        public void DestroyPair()
        {
            if (a != null) Destroy(a);
            if (b != null) Destroy(b);
            Destroy(boxNormalA);
            Destroy(boxSelectedA);
            Destroy(boxNormalB);
            Destroy(boxSelectedB);
        }
    }
}
