/*
 * Runs one round of the photo puzzle. SlicePhoto cuts the chosen photo into a 5x5 grid of tiles
 * and four frame strips, and Restart makes a hidden clone of each tile and shuffles the board. The
 * player clicks two tiles: the first lifts its clone to follow the pointer, and the second swaps
 * the pair or cancels. Every swap or rotation runs CheckVictory, which locks input on a solved
 * board and starts a reveal of the full photo. The next click after that hands the reward and hint
 * spending to levelComplete.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PuzzleManager : MonoBehaviour
{
    // Optional
    public Image completedImage;

    public Canvas container;

    // Windows
    public GameObject ConfirmPanel;
    public GameObject WindowQuit;
    public GameObject WindowReset;
    public GameObject WindowSkip;
    public GameObject WindowHelp;

    public LevelCompletePuzzle levelComplete;

    // Sounds
    public AudioSource tileclickedSound, tilerotateSound, tileswapSound, victorySound;

    public GameObject prefabTile;
    /// <summary>
    /// SlicePhoto rebuilds this array, creating entry i with TargetPosition i, counted row by row
    /// from the photo's bottom-left.
    /// </summary>
    private PuzzleTile[] tiles = new PuzzleTile[0];

    public SpriteRenderer[] photos;

    public Image BorderLeft;
    public Image BorderRight;
    public Image BorderTop;
    public Image BorderBot;

    public GameObject overlay;

    // Clones
    private readonly Dictionary<string, PuzzleTile> TileClones = new Dictionary<string, PuzzleTile>();
    public readonly List<Vector2> target = new List<Vector2>(); // As posições onde as clones tem que aparecer

    // Control Buttons
    public Button[] controlButtons;

    public TMP_Text labelCoins;
    public TMP_Text labelPrizeCoins;
    public GameObject clickToContinue;

    private int startCoins;
    private int coinsSpentOnHints;

    /// <summary>
    /// Gates SelectTile and RotateTile; it is cleared on victory and set again by Restart.
    /// </summary>
    private bool IsPlayAllowed = true;
    /// <summary>
    /// The last pair shown by Check, kept so that repeating the same hint is not charged twice.
    /// </summary>
    private PuzzleTile lastHintTileA;
    private PuzzleTile lastHintTileB;

    private PuzzleTile currentlySelected;

    private PuzzleTile flyingPiece;

    private readonly bool rotationEnabled;

    private Color lightGreen = new Color(144 / 256.0f, 238 / 256.0f, 144 / 256.0f);

    // Constants
    private const int AWARDED_COINS_MAX = 2000;
    private const int AWARDED_COINS_MIN = 400;
    /// <summary>
    /// The reward for this round, chosen in Restart; it stays 2000 when there is no active profile.
    /// </summary>
    private int AWARDED_COINS;

    private const int COST_PER_HINT = 20;
    /// <summary>
    /// At 20 per hint, charging stops after 15 hints.
    /// </summary>
    private const int MAX_COST_ALL_HINTS = 300;

    /// <summary>
    /// Set only at the end of ShowVictoryMessage; Update then waits for a click to open the level
    /// complete screen.
    /// </summary>
    private bool victoryReleased = false;

    public void LoadLevelAccordingToScene()
    {
        Restart();
    }

    /// <summary>
    /// Zero-based photo index; the profile stores minigame levels one higher.
    /// </summary>
    public static int RequestedLevel = 0;

    private void Restart()
    {
        // Load Rewards
        AWARDED_COINS = AWARDED_COINS_MAX;
        if (SessionPlayerProfile.active != null)
        {
            // A level that is already completed pays 400 instead of 2000.
            AWARDED_COINS = SessionPlayerProfile.active.IsMinigameCompleted(OracleData.MinigameType.Puzzle, RequestedLevel + 1) ? AWARDED_COINS_MIN : AWARDED_COINS_MAX;
        }

        ShowOverlay();

        if (currentlySelected != null)
        {
            CancelCurrentlySelected();
        }

        // A clone left lifted from an unfinished move is hidden and its drag ended before the
        // board is rebuilt.
        if (flyingPiece != null)
        {
            flyingPiece.gameObject.SetActive(false);
            flyingPiece.GetComponent<DraggablePiece>().EndDrag();
            flyingPiece = null;
        }

        // Apagar os clones anteriores
        foreach (PuzzleTile clone in TileClones.Values)
        {
            Destroy(clone.gameObject);
        }
        TileClones.Clear();
        int i = 0;

        // Desativa as fotos
        foreach (SpriteRenderer photo in photos)
        {
            photo.gameObject.SetActive(false);
        }

        SlicePhoto(RequestedLevel);

        // Gera os tile e clones
        foreach (PuzzleTile tile in tiles)
        {
            // Clones are made before Activate shuffles, so each copies its tile's solved position,
            // scale and rotation.
            tile.rotation = 0;
            tile.image.transform.rotation = Quaternion.Euler(Vector3.zero);
            PuzzleTile clone = Instantiate(tile);
            clone.transform.SetParent(container.transform);
            clone.transform.position = tile.transform.position;
            clone.transform.localScale = tile.transform.localScale;
            clone.image.transform.rotation = tile.image.transform.rotation;
            clone.Clickable = false;
            clone.Rotable = rotationEnabled;
            // Clicks pass through the clone to the tiles underneath, so the second click of a swap
            // reaches a real tile even though the clone is drawn on top.
            clone.GetComponentInChildren<Image>().raycastTarget = false;

            clone.gameObject.SetActive(false);
            TileClones.Add(tile.name, clone);

            target.Add(tile.transform.position);

            // Records each tile's starting slot before the shuffle.
            tile.curPos = i;
            tile.Highlight(false);

            i++;
        }

        Activate();
        // Help opens by itself only on the first photo, and only while that level is not yet
        // completed.
        if (SessionPlayerProfile.active != null && RequestedLevel == 0 && !SessionPlayerProfile.active.IsMinigameCompleted(OracleData.MinigameType.Puzzle, RequestedLevel + 1))
        {
            ShowHelp();
        }

        // Level Complete components
        levelComplete.Deactivate();

        // Audio
        SessionsAudioManager.PlayNewMusic("Audio Source Normal");

        // Control buttons enable
        for (i = 0; i < controlButtons.Length; i++)
        {
            controlButtons[i].interactable = true;
        }

        // Reward indicator
        startCoins = SessionPlayerProfile.active != null ? SessionPlayerProfile.active.coins : 0;
        coinsSpentOnHints = 0;
        labelCoins.text = startCoins.ToString();
        labelPrizeCoins.text = string.Format(MiscStrings.Get("puzzle-coins-award"), AWARDED_COINS);
        // Forgetting the last hint makes the first hint of the new round chargeable.
        lastHintTileA = lastHintTileB = null;

        IsPlayAllowed = true;
        victoryReleased = false;
        clickToContinue.SetActive(false);
    }

    public void Activate()
    {
        PuzzleTile.Shuffle(tiles);

        // A shuffle that leaves the puzzle solved is reversed instead of played.
        if (PuzzleTile.AreAllInPlace(tiles))
        {
            PuzzleTile.Reverse(tiles);
        }

        if (rotationEnabled)
        {
            PuzzleTile.RandomRotation(tiles);
        }

        HideOverlay();
    }

    public PuzzleTile GetTileClone(PuzzleTile tile)
    {
        return TileClones[tile.name];
    }

    /// <summary>
    /// Two-click protocol: the first click selects a tile and lifts its clone, faded to 0.8, to
    /// follow the pointer. A second click on the same tile cancels, and one on another tile swaps
    /// the two. Either way the clone is put away afterwards.
    /// </summary>
    public void SelectTile(PuzzleTile tile)
    {
        if (!IsPlayAllowed)
        {
            return;
        }

        SessionsAudioManager.PlaySoundFree(tileclickedSound);

        if (currentlySelected == null)
        {
            currentlySelected = tile;
            currentlySelected.SetSelected();

            flyingPiece = GetTileClone(currentlySelected);
            flyingPiece.transform.position = currentlySelected.transform.position;
            flyingPiece.transform.rotation = currentlySelected.GetRotation();
            flyingPiece.gameObject.SetActive(true);
            flyingPiece.GetComponent<DraggablePiece>().BeginDragCenter();
            flyingPiece.Fade(0.8f);

            flyingPiece.transform.SetAsLastSibling();
        }
        else
        {
            if (currentlySelected == tile)
            {
                CancelCurrentlySelected();
            }
            else
            {
                // Raises the target so it draws above the other tiles.
                tile.transform.SetAsLastSibling();
                SwapPieces(currentlySelected, tile);
            }

            if (flyingPiece != null)
            {
                flyingPiece.gameObject.SetActive(false);
                flyingPiece.GetComponent<DraggablePiece>().EndDrag();
                flyingPiece = null;
            }
        }
    }

    public bool IsSomeTileSelected()
    {
        return (currentlySelected != null);
    }

    public void RotateTile(PuzzleTile tile)
    {
        if (!IsPlayAllowed)
        {
            return;
        }

        SessionsAudioManager.PlaySoundFree(tilerotateSound);
        tile.Rotate();
        CheckVictory();
    }

    void CancelCurrentlySelected()
    {
        currentlySelected.SetSelected(false);
        currentlySelected.UpdatePosition();
        currentlySelected = null;
    }

    void SwapPieces(PuzzleTile a, PuzzleTile b)
    {
        SessionsAudioManager.PlaySoundFree(tileswapSound);
        // Passes the clone's current x and y to Swap, which relies on flyingPiece having been set
        // by the first click.
        a.Swap(b, flyingPiece.transform.position.x, flyingPiece.transform.position.y);
        currentlySelected = null;

        CheckVictory();
    }

    /// <summary>
    /// Runs after every swap and rotation. On a solved board it drops any selection and lifted
    /// clone, locks input and the control buttons, and starts the reveal.
    /// </summary>
    void CheckVictory()
    {
        // Check completed
        if (PuzzleTile.AreAllInPlace(tiles))
        {
            if (currentlySelected != null)
            {
                CancelCurrentlySelected();
            }

            if (flyingPiece != null)
            {
                flyingPiece.gameObject.SetActive(false);
                flyingPiece.GetComponent<DraggablePiece>().EndDrag();
                flyingPiece = null;
            }

            IsPlayAllowed = false;
            // Kept false until the reveal finishes, so an early click cannot skip it.
            victoryReleased = false;

            StartCoroutine(ShowVictoryMessage());

            // Control buttons disable
            for (int i = 0; i < controlButtons.Length; i++)
            {
                controlButtons[i].interactable = false;
            }
        }
    }

    void HighlightCompleted()
    {
        foreach (PuzzleTile tile in tiles)
        {
            tile.border.color = lightGreen;
        }
    }

    /// <summary>
    /// Timeline: tile borders turn green; after 1.5 s the tiles and frame hide and the full photo
    /// pops from 0.1 to 0.99 scale over 1 s with a bounce; after another 1.5 s a click is accepted.
    /// </summary>
    IEnumerator ShowVictoryMessage()
    {
        SessionsAudioManager.PlayNewMusic("Audio Source Victory");
        SessionsAudioManager.PlaySoundFree(victorySound);
        HighlightCompleted();

        yield return new WaitForSeconds(1.5f);

        foreach (PuzzleTile tile in tiles)
        {
            tile.gameObject.SetActive(false);
        }
        BorderLeft.gameObject.SetActive(false);
        BorderRight.gameObject.SetActive(false);
        BorderBot.gameObject.SetActive(false);
        BorderTop.gameObject.SetActive(false);

        // Kills any tween left on the photo from an earlier win before snapping its scale to 0.1.
        photos[RequestedLevel].gameObject.transform.DOKill(false);
        photos[RequestedLevel].gameObject.transform.DOScale(new Vector3(0.1f, 0.1f, 0.1f), 0f);

        photos[RequestedLevel].gameObject.SetActive(true);
        photos[RequestedLevel].gameObject.transform.DOScale(new Vector3(0.99f, 0.99f, 0.99f), 1f).SetEase(Ease.OutBounce);

        clickToContinue.SetActive(true);

        yield return new WaitForSeconds(1.5f);

        victoryReleased = true;
    }

    private void AfterVictoryRelease()
    {
        victoryReleased = false;
        clickToContinue.SetActive(false);
        ShowOverlay();
        // Passes the one-based level, the reward and the hint spending, with Next and Retry as
        // callbacks.
        levelComplete.Activate(RequestedLevel + 1, AWARDED_COINS, coinsSpentOnHints, LevelCompleteNext, LevelCompleteRetry);
    }

    void ShowOverlay()
    {
        overlay.SetActive(true);
    }

    void HideOverlay()
    {
        overlay.SetActive(false);
    }

    public void ShowQuitWindow()
    {
        ConfirmPanel.SetActive(true);
        WindowQuit.SetActive(true);
    }

    /// <summary>
    /// Unlike the quit window, the reset and skip windows also show the overlay, and hiding them
    /// hides it again.
    /// </summary>
    public void ShowResetWindow()
    {
        ConfirmPanel.SetActive(true);
        WindowReset.SetActive(true);
        ShowOverlay();
    }

    public void HideResetWindow()
    {
        ConfirmPanel.SetActive(false);
        WindowReset.SetActive(false);
        HideOverlay();
    }

    public void HideQuitWindow()
    {
        ConfirmPanel.SetActive(false);
        WindowQuit.SetActive(false);
    }

    public void ResetYes()
    {
        HideResetWindow();
        Restart();
    }

    public void ResetNo()
    {
        HideResetWindow();
    }

    public void QuitYes()
    {
        HideQuitWindow();
        SceneManager.GotoMainMenu();
    }

    public void QuitNo()
    {
        HideQuitWindow();
    }

    public void HideHelp()
    {
        HideOverlay();
        WindowHelp.SetActive(false);
    }

    public void ShowHelp()
    {
        ShowOverlay();
        WindowHelp.SetActive(true);
    }

    /// <summary>
    /// A linear scan for the tile whose curPos equals the slot; it returns null when none does.
    /// </summary>
    private PuzzleTile FindTileAtPos(int curPos)
    {
        for (int i = 0; i < tiles.Length; i++)
        {
            if (tiles[i].curPos == curPos)
            {
                return tiles[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Hint: takes the first misplaced tile in array order and flashes it twice with four 0.1 s
    /// fades. It then draws an arrow to the tile now sitting in its target slot, flashes that one
    /// too and charges. It returns after one tile and does nothing on a solved board.
    /// </summary>
    public void Check()
    {
        foreach (PuzzleTile tile in tiles)
        {
            if (!tile.InPlace())
            {
                Sequence sequence = DOTween.Sequence();
                sequence.Append(tile.image.DOFade(0.0f, 0.1f));     // Hide
                sequence.Append(tile.image.DOFade(1.0f, 0.1f));     // Show
                sequence.Append(tile.image.DOFade(0.0f, 0.1f));     // Hide
                sequence.Append(tile.image.DOFade(1.0f, 0.1f));     // Show
                sequence.Play();

                PuzzleTile target = FindTileAtPos(tile.TargetPosition);
                if (target != null)
                {
                    tile.ShowHintArrow(target.gameObject);
                    Sequence sequence2 = DOTween.Sequence();
                    sequence2.Append(target.image.DOFade(0.0f, 0.1f));     // Hide
                    sequence2.Append(target.image.DOFade(1.0f, 0.1f));     // Show
                    sequence2.Append(target.image.DOFade(0.0f, 0.1f));     // Hide
                    sequence2.Append(target.image.DOFade(1.0f, 0.1f));     // Show
                    sequence2.Play();

                    DiscountCoinsPerHint(tile, target);
                }

                return;
            }
        }
    }

    /// <summary>
    /// Only the coin label and the running total change; the total goes to levelComplete on
    /// victory. Example with 50 coins at the start: hints show 30, then 10, then 0, because the
    /// shown value is clamped at zero while spending keeps counting.
    /// </summary>
    private void DiscountCoinsPerHint(PuzzleTile tileA, PuzzleTile tileB)
    {
        if (coinsSpentOnHints >= MAX_COST_ALL_HINTS)
        {
            return;
        }

        // The same hint asked again costs nothing, but a different pair costs again, even one seen
        // earlier.
        if (lastHintTileA == tileA && lastHintTileB == tileB)
        {
            return;
        }

        lastHintTileA = tileA;
        lastHintTileB = tileB;

        coinsSpentOnHints += COST_PER_HINT;
        int remainingCoins = Mathf.Max(0, startCoins - coinsSpentOnHints);
        labelCoins.text = remainingCoins.ToString();
    }

    public void TrySkip()
    {
        ShowSkipWindow();
    }

    public void ShowSkipWindow()
    {
        ConfirmPanel.SetActive(true);
        WindowSkip.SetActive(true);
        ShowOverlay();
    }

    public void HideSkipWindow()
    {
        ConfirmPanel.SetActive(false);
        WindowSkip.SetActive(false);
        HideOverlay();
    }

    public void SkipYes()
    {
        HideSkipWindow();
        SceneManager.GotoNextScene();
    }

    public void SkipNo()
    {
        HideSkipWindow();
    }

    public void LevelCompleteRetry()
    {
        levelComplete.Deactivate();
        Restart();
    }

    public void LevelCompleteNext()
    {
        levelComplete.Deactivate();
        SceneManager.GotoNextScene();
    }

    public void GotoHideout()
    {
        SceneManager.GotoScene(Scene.Store);
    }

    /// <summary>
    /// Cuts the photo into a 5x5 grid inside a 50-pixel frame and builds the four frame strips and
    /// one PuzzleTile per cell. An index outside photos returns before anything is changed.
    /// </summary>
    public void SlicePhoto(int photoIndex)
    {
        if (photoIndex < 0 || photoIndex >= photos.Length)
        {
            return;
        }

        if (tiles != null)
        {
            foreach (PuzzleTile tile in tiles)
            {
                Destroy(tile.gameObject);
            }
        }

        Sprite originalPhoto = photos[photoIndex].sprite;
        Texture2D texture = originalPhoto.texture;
        completedImage.sprite = originalPhoto;

        // Rows, cols count
        int cols = 5;
        int rows = 5;

        // border size in px
        float bt_x = 50f;
        float bt_y = 50f;

        // Sprite rects are in texture pixels from the bottom-left. The side strips skip the
        // corners, which the full-width top and bottom strips cover.
        Sprite bordleft_part = Sprite.Create(texture, new Rect(0, bt_y, bt_x, texture.height - bt_y * 2f), Vector2.one * 0.5f);
        Sprite bordright_part = Sprite.Create(texture, new Rect(texture.width - bt_x, bt_y, bt_x, texture.height - bt_y * 2f), Vector2.one * 0.5f);
        Sprite bordtop_part = Sprite.Create(texture, new Rect(0, texture.height - bt_y, texture.width, bt_y), Vector2.one * 0.5f);
        Sprite bordbot_part = Sprite.Create(texture, new Rect(0, 0, texture.width, bt_y), Vector2.one * 0.5f);

        BorderLeft.sprite = bordleft_part;
        BorderRight.sprite = bordright_part;
        BorderTop.sprite = bordtop_part;
        BorderBot.sprite = bordbot_part;

        // Sizes
        BorderLeft.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, bt_x);
        BorderLeft.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, texture.height - bt_y * 2f);
        BorderRight.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, bt_x);
        BorderRight.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, texture.height - bt_y * 2f);
        BorderTop.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, texture.width);
        BorderTop.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, bt_y);
        BorderBot.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, texture.width);
        BorderBot.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, bt_y);

        // Create tiles
        float puzzle_px_w = texture.width - bt_x * 2f;
        float puzzle_px_h = texture.height - bt_y * 2f;

        // Size of a tile in px
        float tilew = puzzle_px_w / cols;
        float tileh = puzzle_px_h / rows;

        // First tile corner
        float s_x = bt_x;
        float s_y = bt_y;
        float x = s_x;
        float y = s_y;

        // Center of all tiles
        float center_x = texture.width * -0.375f;
        float center_y = texture.height * -0.375f;

        int numTiles = cols * rows;

        tiles = new PuzzleTile[numTiles];

        // Divisor points
        float xsize = tilew;
        float ysize = tileh;

        int row = 0;
        int col = 0;

        for (int i = 0; i < numTiles; i++)
        {
            Rect section = new Rect(x, y, tilew, tileh);
            Sprite tilesprite = Sprite.Create(texture, section, Vector2.one * 0.5f);

            GameObject obj = GameObject.Instantiate(prefabTile, container.transform);
            // The name is unique per photo and cell, and it keys the clone dictionary.
            obj.name = "photo" + photoIndex + "_" + i;
            PuzzleTile tile = obj.GetComponent<PuzzleTile>();
            tile.image.sprite = tilesprite;
            // Slot i counts row by row from the bottom-left, and Check looks up the tile whose
            // curPos equals this value.
            tile.TargetPosition = i;
            tile.puzzleManager = this;
            tile.Rotable = rotationEnabled;

            tile.image.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, tilew);
            tile.image.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, tileh);

            tile.border.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, tilew);
            tile.border.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, tileh);

            tile.hl.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, tilew);
            tile.hl.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, tileh);

            tile.border.color = Color.black;

            tiles[i] = tile;

            x += tilew;

            int currRow = i / cols;
            // Rows and columns grow upward and rightward, matching the texture rects, so the
            // assembled tiles reproduce the photo.
            obj.transform.localPosition = new Vector3(col * xsize + center_x, currRow * ysize + center_y, 1f);

            col += 1;
            if (col >= cols)
            {
                x = s_x;
                y += tileh;

                col = 0;
            }
        }

        // Border
        BorderLeft.transform.localPosition = new Vector3(tiles[0].transform.localPosition.x - tilew * 0.5f - bt_x * 0.5f, tiles[0].transform.localPosition.y + puzzle_px_h * 0.5f - ysize * 0.5f);
        BorderRight.transform.localPosition = new Vector3(BorderLeft.transform.localPosition.x + puzzle_px_w + bt_x, BorderLeft.transform.localPosition.y);
        BorderBot.transform.localPosition = new Vector3(tiles[0].transform.localPosition.x + texture.width * 0.5f - tilew * 0.5f - bt_x, tiles[0].transform.localPosition.y - ysize * 0.5f - bt_y * 0.5f);
        BorderTop.transform.localPosition = new Vector3(BorderBot.transform.localPosition.x, BorderBot.transform.localPosition.y + puzzle_px_h + bt_y);

        BorderLeft.gameObject.SetActive(true);
        BorderRight.gameObject.SetActive(true);
        BorderBot.gameObject.SetActive(true);
        BorderTop.gameObject.SetActive(true);
    }

    private bool IsMouseButtonDown(int button)
    {
        return Input.GetMouseButtonDown(button);
    }

    public void Update()
    {
        // Only the first left click after the reveal opens the level complete screen, because
        // AfterVictoryRelease clears the flag.
        if (victoryReleased && IsMouseButtonDown(0))
        {
            AfterVictoryRelease();
        }
    }
}
