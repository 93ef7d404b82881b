/*
 * Runs a single match-3 level from its start to its end and decides where the player goes next.
 * Hajimete resets windows, music, background, UI and the time or move limits whenever a level
 * begins. OnVictory, OnDefeat, OnQuit and OnSkip end the level, and the shared levelEnded flag
 * lets only the first of them act. On a win, UpdatePlayerData stores stars, coins and completion
 * on the active profile and calls UpdateNextLevel to pick the following scene, which GotoNextLevel
 * later enters. currentLevel is 1-based, while every per-level profile slot is indexed with
 * currentLevel - 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class Oracle : MonoBehaviour {

	/// <summary>
	/// Rewards used by GetCoinBonus and ProcessRemainingLimitCoins. For example, a timed win with
	/// 30 seconds left and one new star gives 50 + 1 * 100 + 30 * 2 = 210 bonus coins.
	/// </summary>
	const int  COINS_PER_LEVEL_COMPLETE =  50;
	const int  COINS_PER_NEW_STAR =  100;
	const int  COINS_PER_REMAINING_SECOND =  2;
	const int  COINS_PER_REMAINING_MOVE =  10;

	public SessionBoard board;
	public BoardLayoutEditor layoutEditor;
	public PowerDashboard powerDashboard;
	public SessionsTimer timer;
	public SessionsMoveCounter moveCounter;
	public SessionWindowVictory victoryWindow;
	public SessionWindowDefeat defeatWindow;
	public GameObject particlesVictoryMessage;
	public GameObject victoryMessage;
	public SessionsBackground background;
	public SessionLevelID levelID;
	public Image overlay;
	public GameObject[] fireworks;
	public VictoryStars2 stars;
	public GameObject quitWindow;
	public GameObject skipWindow;
	public GameObject resetWindow;
	public GameObject gotoHideoutWindow;
	public GameObject windowGamemodeChangedNotification;
	public MenuMoreOptions moreoptions;
	public LevelPicker levelPicker;
	public SessionM3OptionsManager options;
	public TMP_Text lblLevel;
	public TMP_Text lblCoins;
	public GameObject btnSkipLevel;
	public GameObject btnSkipLevelLoading;
	public Image btnSkipLevelLoadingFill;
	public Effekseer.EffekseerEmitter btnSkipLevelLoadedSFX;
	public GameObject btnMoreOptions;
	public GameObject btnHelpBook;
	public GameObject captionBar;
	public Tutorial tutorial;
	public string [] music;
	public AudioSource defeatSound;

	public enum DefeatType
	{
		Time,
		Moves,
		Battle
	}

	public PotentialMoveHL   potentialMoveHL;
	public PotentialCellHL   potentialCellHL;
	public PotentialPathHL   potentialPathHL;

	public WinTimedBegin   winTimedBegin;
	public WinLimitedMovesBegin   winLimitedMovesBegin;

	/// <summary>
	/// Prices for hideout items, rebuilt in Hajimete and read only through GetItemCost when the
	/// victory window checks whether the player can afford anything.
	/// </summary>
	Dictionary <StoreItems.Item, int>   itemCost = new Dictionary <StoreItems.Item, int>();
	
	/// <summary>
	/// 1-based level number; a value of 0 or less means no numbered level, so the level banner and
	/// background are hidden and IsShowingTimer and IsShowingMoveCounter report false.
	/// </summary>
	int   currentLevel;
	/// <summary>
	/// Set by the first end event (victory, defeat, quit or skip) so that later ones return early;
	/// cleared again by Hajimete and by the retry-with-extra paths.
	/// </summary>
	bool   levelEnded;
	bool   loadingSkip;
	/// <summary>
	/// Seconds accumulated by Update toward skipLevelDelayMax while loadingSkip is true; once it
	/// passes the maximum the skip button becomes usable.
	/// </summary>
	float   skipLevelDelayAccum;
	const float   skipLevelDelayMax = 45f;
	/// <summary>
	/// Both are filled by ProcessRemainingLimitCoins during GetCoinBonus and read later by
	/// ShowVictoryWindow to show the leftover-limit reward.
	/// </summary>
	int   remainingLimitCoins;
	int   remainingLimit;
	/// <summary>
	/// Counts stars gained for the first time in this win; reset at the start of UpdatePlayerData
	/// before it is counted.
	/// </summary>
	int   newStarsEarnedInLevel;

	public bool IsShowingTimer ()
	{
		return (currentLevel > 0 && timer.IsVisible());
	}

	public bool IsShowingMoveCounter ()
	{
		return (currentLevel > 0 && moveCounter.gameObject.activeSelf);
	}

	public int GetLevel ()
	{
		return (currentLevel);
	}

	public void SetLevel (int level)
	{
		currentLevel = level;
	}

	/// <summary>
	/// Does nothing when no profile is active; otherwise it marks tutorial mode, stores the lesson
	/// and reloads the M3 scene, which then reads the academy layout.
	/// </summary>
	public void PlayTutorialLevel (int level)
	{
		if (SessionPlayerProfile.active != null)
		{
			SessionPlayerProfile.active.inTutorialMode = true;
			SessionPlayerProfile.active.lastTutorial = level;
			SceneManager.GotoScene(Scene.M3);
		}
	}

	/// <summary>
	/// Picks the lesson that follows the one just played. Example: lastTutorial 2 with
	/// IsTutorialComplete(1) true moves to 3. If that lesson is not complete, the same lesson is
	/// replayed. Passing lesson 4 ends tutorial mode and returns to mode select.
	/// </summary>
	void PlayNextTutorialLevel ()
	{
		if (SessionPlayerProfile.active != null)
		{
			int   nextLevel = 1;
			// The player has just completed a level, so the current level
			// is much likely to be completed. Try the next one.
			int   currentLevel = SessionPlayerProfile.active.lastTutorial;
			if (currentLevel > 0)
			{
				nextLevel = currentLevel;
				if (SessionPlayerProfile.active.IsTutorialComplete(nextLevel - 1))
				{
					// Level completed. Try to play the next level.
					nextLevel++;
					if (nextLevel > 4)
					{
						nextLevel = 1;
						SessionPlayerProfile.active.inTutorialMode = false;
						SessionPlayerProfile.active.lastTutorial = nextLevel;
						SceneManager.GotoScene(Scene.ModeSelect);
						return;
					}
				}
			}
			else
			{
				// Start the first level. It won't be saved as lastTutorial
				// until the level is completed.
				nextLevel = 1;
			}
			
			PlayTutorialLevel(nextLevel);
		}
		else
		{
			// First, tutorial name should be requested.
			PlayTutorialLevel(0);
		}
	}

	/// <summary>
	/// Depends on UpdateNextLevel having run first: that call stored the destination in
	/// profile.scene, and this one either reloads the board in place when it is M3 or changes
	/// scene. The increment is capped at MAX_LEVELS.
	/// </summary>
	public void GotoNextLevel ()
	{
		Debug.Log($">> GotoNextLevel. Current level (starting at ONE): {currentLevel}");

		if (IsAcademyLevel())
		{
			Debug.Log("Academy level. Goto next tutorial.");
			PlayNextTutorialLevel();
			return;
		}

		Debug.Log(">> Goto scene: " + SessionPlayerProfile.active.scene);
		currentLevel++;
		if (currentLevel > OracleData.MAX_LEVELS)
			currentLevel = OracleData.MAX_LEVELS;

		if (SessionPlayerProfile.active.scene == Scene.M3)
			LoadCurrentLevel();
		else
			SceneManager.GotoScene(SessionPlayerProfile.active.scene);
	}

	/// <summary>
	/// Looks one level ahead: it bumps currentLevel, records lastM3level, asks GetNextScene where
	/// to go and saves any story or minigame request, then restores currentLevel so the rest of the
	/// victory flow still sees the level just won. Example: winning level 9 inspects level 10's
	/// entries.
	/// </summary>
	public void UpdateNextLevel ()
	{
		Debug.Log($">> UpdateNextLevel. Current level (starting at ONE): {currentLevel}");

		if (IsAcademyLevel())
		{
			Debug.Log("Academy level. Ignore.");
			return;
		}

		int   prevLevel = currentLevel;
		currentLevel++;
		SessionPlayerProfile.active.lastM3level = currentLevel;
		Scene nextScene = GetNextScene(currentLevel);
		switch (nextScene)
		{
		case Scene.Story:
			// Only reached past the last level, because GetNextScene returns Story for any level
			// above MAX_LEVELS; the level is clamped back and the ending group is requested
			// instead of a table entry.
			if (currentLevel > OracleData.MAX_LEVELS)
			{ // Special case signaling Ending
				currentLevel = OracleData.MAX_LEVELS;
				SessionPlayerProfile.active.lastM3level = currentLevel;
				StoryController.RequestedSceneGroup = StoryController.ENDING;
			}
			else
			{
				StoryController.RequestedSceneGroup = OracleData.storyRequiredLevel[currentLevel];
			}
			SessionPlayerProfile.active.lastSceneSubtypeRequested = StoryController.RequestedSceneGroup;
			break;
		case Scene.Half:
			HalfLoader.RequestedLevel = OracleData.minigameHalvesRequiredLevel[currentLevel];
			SessionPlayerProfile.active.lastSceneSubtypeRequested = HalfLoader.RequestedLevel;
			break;
		case Scene.BoxPuzzle:
			// Puzzle requests are stored 0-based, so the table value is lowered by one here, as
			// GotoMinigameLevel also does.
			PuzzleManager.RequestedLevel = OracleData.minigamePuzzleRequiredLevel[currentLevel] - 1;
			SessionPlayerProfile.active.lastSceneSubtypeRequested = PuzzleManager.RequestedLevel;
			break;
		case Scene.HO:
			SessionsHOLoader.RequestedLevel = OracleData.minigameHORequiredLevel[currentLevel];
			SessionPlayerProfile.active.lastSceneSubtypeRequested = SessionsHOLoader.RequestedLevel;
			break;
		}
		SessionPlayerProfile.active.scene = nextScene;
		currentLevel = prevLevel;
	}

	/// <summary>
	/// Requires an active profile. A level that was already completed always goes straight to M3,
	/// so interludes are never replayed. Otherwise only the first table that lists the level is
	/// checked, and M3 is returned when that requirement has already been met. A story only plays
	/// when its group is above lastStorySeen.
	/// </summary>
	public static Scene GetNextScene (int nextM3Level)
	{
		if (nextM3Level > OracleData.MAX_LEVELS)
			return (Scene.Story); // Special case signaling Ending

		bool   previouslyCompleted = SessionPlayerProfile.active.IsLevelCompleted(nextM3Level - 1);
		Debug.Log($">> Next Level: {nextM3Level}, previously completed: {previouslyCompleted}");

		if (previouslyCompleted == false)
		{
			if (OracleData.storyRequiredLevel.ContainsKey(nextM3Level))
			{
				if (OracleData.storyRequiredLevel[nextM3Level] > SessionPlayerProfile.active.lastStorySeen)
					return (Scene.Story);
			}
			else if (OracleData.minigameHalvesRequiredLevel.ContainsKey(nextM3Level))
			{
				int   requiredMinigame = OracleData.minigameHalvesRequiredLevel[nextM3Level];
				if (SessionPlayerProfile.active.IsMinigameCompleted(OracleData.MinigameType.Halves, requiredMinigame) == false)
					return (Scene.Half);
			}
			else if (OracleData.minigamePuzzleRequiredLevel.ContainsKey(nextM3Level))
			{
				int   requiredMinigame = OracleData.minigamePuzzleRequiredLevel[nextM3Level];
				if (SessionPlayerProfile.active.IsMinigameCompleted(OracleData.MinigameType.Puzzle, requiredMinigame) == false)
					return (Scene.BoxPuzzle);
			}
			else if (OracleData.minigameHORequiredLevel.ContainsKey(nextM3Level))
			{
				int   requiredMinigame = OracleData.minigameHORequiredLevel[nextM3Level];
				if (SessionPlayerProfile.active.IsMinigameCompleted(OracleData.MinigameType.HO, requiredMinigame) == false)
					return (Scene.HO);
			}
		}

		return (Scene.M3);
	}

	/// <summary>
	/// Only the upper bound is clamped; a level of 0 or less is passed through unchanged.
	/// </summary>
	public void GotoLevel (int level)
	{
		currentLevel = level;
		if (currentLevel > OracleData.MAX_LEVELS)
			currentLevel = OracleData.MAX_LEVELS;
		LoadCurrentLevel();
	}

	/// <summary>
	/// Outside the academy, the profile is saved with M3 as both the current and after-hideout
	/// scene, so the player comes back to this level.
	/// </summary>
	public void RetryLevel ()
	{
		LoadCurrentLevel();

		if (IsAcademyLevel() == false)
		{
			SessionPlayerProfile.active.scene = Scene.M3;
			SessionPlayerProfile.active.afterHideoutScene = Scene.M3;
			SessionPlayerProfile.WriteActivePlayer();
		}
	}

	/// <summary>
	/// The purchased moves are stored per level (0-based slot) and added to earlier purchases, so
	/// GetLimitedMovesMax includes them from now on. The coin cost is charged only when a profile
	/// exists. The swapper is turned back on and levelEnded is cleared so play and a later victory
	/// can happen again.
	/// </summary>
	public void RetryLevelWithExtraMoves (int extra)
	{
		if (SessionPlayerProfile.active != null)
		{
			int   prevExtra = SessionPlayerProfile.active.GetExtendMoves(currentLevel - 1);
			SessionPlayerProfile.active.SetExtendMoves(currentLevel - 1, prevExtra + extra);
			
			int   cost = SessionWindowDefeat.GetCostForMove(extra);
			board.analyzer.UpdateCoins(-cost);
		}

		moveCounter.Extend(extra);
		timer.Resume();

		levelEnded = false;
		HideDefeatWindow();

		board.swapper.gameObject.SetActive(true);
		board.analyzer.ResetPostGameWait();

		// Infinite levels contemplate extra moves with 0 candies left
		// No OnVictory will be emitted so we have to call it here.
		if (board.goals.Reached())
		{
			board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.GOAL_REACHED);
			OnVictory();
		}
	}

	public void RetryLevelWithExtraTime (int extra)
	{
		if (SessionPlayerProfile.active != null)
		{
			int   prevExtra = SessionPlayerProfile.active.GetExtendTime(currentLevel - 1);
			// extra is multiplied by 60 both here and for the running timer, so an extra of 2 adds
			// 120 to the stored extension and to the timer.
			SessionPlayerProfile.active.SetExtendTime(currentLevel - 1, prevExtra + extra * 60);
			
			int   cost = SessionWindowDefeat.GetCostForTime(extra);
			board.analyzer.UpdateCoins(-cost);
		}
		
		timer.Extend(extra * 60);
		timer.Resume();

		levelEnded = false;
		HideDefeatWindow();

		// Infinite levels contemplate extra time with 0 candies left
		// No OnVictory will be emitted so we have to call it here.
		if (board.goals.Reached())
		{
			board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.GOAL_REACHED);
			OnVictory();
		}
	}

	/// <summary>
	/// The reader is chosen from the layout currently on the board, because IsAcademyLevel inspects
	/// board.layout.
	/// </summary>
	void LoadCurrentLevel ()
	{
		if (!IsAcademyLevel())
		{
			layoutEditor.Read();
		}
		else
		{
			// Level not stored. Grab it from a key-value collection
			layoutEditor.ReadAcademyLevel();
		}
	}

	public void GotoHideout ()
	{
		SceneManager.GotoScene(Scene.Store);
	}

	/// <summary>
	/// As in UpdateNextLevel, the puzzle request is stored 0-based, so level 1 becomes 0.
	/// </summary>
	public void GotoMinigameLevel (OracleData.MinigameType minigameType, int level)
	{
		switch (minigameType)
		{
		case OracleData.MinigameType.Halves:
			HalfLoader.RequestedLevel = level;
			SessionPlayerProfile.active.lastSceneSubtypeRequested = HalfLoader.RequestedLevel;
			SceneManager.GotoScene(Scene.Half);
			break;
		case OracleData.MinigameType.HO:
			SessionsHOLoader.RequestedLevel = level;
			SessionPlayerProfile.active.lastSceneSubtypeRequested = SessionsHOLoader.RequestedLevel;
			SceneManager.GotoScene(Scene.HO);
			break;
		case OracleData.MinigameType.Puzzle:
			PuzzleManager.RequestedLevel = level - 1;
			SessionPlayerProfile.active.lastSceneSubtypeRequested = PuzzleManager.RequestedLevel;
			SceneManager.GotoScene(Scene.BoxPuzzle);
			break;
		}
	}

	public bool IsShowingLevelStartSequence ()
	{
		return (levelID.gameObject.activeSelf);
	}

	/// <summary>
	/// Level start sequence. Hide runs first to close every window left from the previous attempt.
	/// ActivateObjects then restarts the timer and move counter with the current limits. levelEnded
	/// is cleared so end events are accepted again.
	/// </summary>
	public void Hajimete ()
	{
		PlayLevelMusic();

		options.Hajimete();
		Hide();
		levelEnded = false;
		ActivateObjects(true);
		ActivateUI();
		ActivateBackground();

		if (!IsAcademyLevel())
		{
			if (currentLevel > 0)
			{
				levelID.Hajimete(currentLevel);
				UpdateUI();
			}
			else
			{
				levelID.gameObject.SetActive(false);
			}
		}
		else
		{
			levelID.HajimeteAcademy(GetAcademyLevel());
			UpdateUI();
		}

		if (IsAcademyLevel())
		{
			HajimeteAcademy();
			// loadingSkip is turned off so Update never drives the skip button, which ActivateUI
			// hides in academy levels.
			loadingSkip = false;
		}
		else
		{
			StartSkipLevel();

			potentialMoveHL.Cancel();
			potentialMoveHL.gameObject.SetActive(false);
			potentialCellHL.Cancel();
			potentialCellHL.gameObject.SetActive(false);
			potentialPathHL.Cancel();
			potentialPathHL.gameObject.SetActive(false);
		}

		// The table is cleared before refilling because Dictionary.Add throws on a key that
		// already exists, and Hajimete runs on every level start.
		itemCost.Clear();
		itemCost.Add(StoreItems.Item.GRAMA, COINS_PER_NEW_STAR);
		itemCost.Add(StoreItems.Item.ARBUSTOS, 2500);
		itemCost.Add(StoreItems.Item.BALON, 2500);
		itemCost.Add(StoreItems.Item.BED, 2500);
		itemCost.Add(StoreItems.Item.ESTAMBRE, 2500);
		itemCost.Add(StoreItems.Item.ENREDADERA, 2500);
		itemCost.Add(StoreItems.Item.FISH, 2500);
		itemCost.Add(StoreItems.Item.GNOMO, 2500);
		itemCost.Add(StoreItems.Item.LAMPARA, 2500);
		itemCost.Add(StoreItems.Item.BED2, 3300);
		itemCost.Add(StoreItems.Item.FUENTE, 3300);
		itemCost.Add(StoreItems.Item.PLANTA3, 4500);
		itemCost.Add(StoreItems.Item.PLANTA2, 3300);
		itemCost.Add(StoreItems.Item.PLANTA1, 3300);
		itemCost.Add(StoreItems.Item.MILK, 4500);
		itemCost.Add(StoreItems.Item.RABBIT, 4500);
		itemCost.Add(StoreItems.Item.MESA, 2500);
		itemCost.Add(StoreItems.Item.TIENDA, 2500);
		itemCost.Add(StoreItems.Item.TREN, 2500);
		itemCost.Add(StoreItems.Item.SOMBRILLA, 2500);
		itemCost.Add(StoreItems.Item.CUADRO, 2500);
	}

	/// <summary>
	/// Turns the highlight interval to zero and marks potential matches dirty so they are worked
	/// out again, then enables both objects if they were off.
	/// </summary>
	void ForceHintsYes ()
	{
		board.potentialMatchesHL.interval = 0;
		board.potentialMatchesHL.Deactivate ();
		board.potentialMatches.IsDirty = true;

		if (board.potentialMatches.gameObject.activeSelf == false)
			board.potentialMatches.gameObject.SetActive(true);
		if (board.potentialMatchesHL.gameObject.activeSelf == false)
			board.potentialMatchesHL.gameObject.SetActive(true);
	}

	void ForceHintsNo ()
	{
		board.potentialMatches.gameObject.SetActive(false);
		board.potentialMatchesHL.gameObject.SetActive(false);
	}

	/// <summary>
	/// Every helper is switched off first, and then only the one that fits the lesson is turned
	/// back on; lessons not listed in the switch get no helper at all.
	/// </summary>
	void HajimeteAcademy ()
	{
		ForceHintsNo();
		potentialMoveHL.Cancel();
		potentialMoveHL.gameObject.SetActive(false);
		potentialCellHL.Cancel();
		potentialCellHL.gameObject.SetActive(false);
		potentialPathHL.Cancel();
		potentialPathHL.gameObject.SetActive(false);
		switch (board.layout.catAcademyLesson)
		{
		case CatAcademy.Lesson.BASIC:
			ForceHintsYes();
			potentialMoveHL.gameObject.SetActive(true);
			potentialMoveHL.Activate();
			break;
		case CatAcademy.Lesson.CRATES:
			potentialCellHL.gameObject.SetActive(true);
			potentialCellHL.Hajimete();
			potentialCellHL.ActivateOnShape(ShapeType.Crate);
			break;
		case CatAcademy.Lesson.FISH_PATH:
			potentialPathHL.gameObject.SetActive(true);
			potentialPathHL.Hajimete();
			potentialPathHL.Activate();
			break;
		case CatAcademy.Lesson.CHARGERS:
			potentialCellHL.gameObject.SetActive(true);
			potentialCellHL.Hajimete();
			potentialCellHL.ActivateOnShape(ShapeType.Absorber);
			break;
		}
	}

	/// <summary>
	/// The first end event wins. The timer and board input stop before the victory sequence, so no
	/// further moves are counted.
	/// </summary>
	public void OnVictory ()
	{
		if (levelEnded)
		{
			return;
		}
		levelEnded = true;

		timer.Pause();
		ActivateObjects(false);
		if (!IsAcademyLevel())
		{
			ShowVictorySequence();
		}
		else
		{
			ShowVictorySequenceAcademy();
		}
	}

	/// <summary>
	/// A battle defeat also disables board input, switches to defeat music and refreshes the coin
	/// label. A time or move defeat only pauses the timer and opens the window, so the
	/// retry-with-extra paths can resume the same board.
	/// </summary>
	public void OnDefeat (DefeatType defeatType)
	{
		if (levelEnded)
		{
			return;
		}
		levelEnded = true;

		if (defeatType == DefeatType.Battle)
		{
			SessionsAudioManager.PlaySoundFree(defeatSound);
			SessionsAudioManager.PlayNewMusic("defeat-bg");
			timer.Pause();
			ActivateObjects(false);
			lblCoins.text = SessionPlayerProfile.active != null ? SessionPlayerProfile.active.coins.ToString() : "0";
			ShowDefeatWindow(defeatType);
		}
		else
		{
			SessionsAudioManager.PlaySoundFree(defeatSound);
			timer.Pause();
			ShowDefeatWindow(defeatType);
		}
	}

	public void OnQuit ()
	{
		if (levelEnded)
			return;
		levelEnded = true;

		// Passing true makes DOTween complete every running tween before killing it, so nothing is
		// left half-animated when the scene changes.
		DOTween.KillAll(true);
		if (!IsAcademyLevel())
		{
			SceneManager.GotoMainMenu();
		}
		else
		{
			// Academy is launched here from mode select
			// So we must return here if we quit. Not the main menu
			SceneManager.GotoScene(Scene.ModeSelect);
		}
	}

	/// <summary>
	/// Order matters: UpdateNextLevel must store the destination scene before GotoNextLevel reads
	/// it.
	/// </summary>
	public void OnSkip ()
	{
		if (levelEnded)
			return;
		levelEnded = true;

		UpdateNextLevel();
		GotoNextLevel();
	}

	public void OnReset ()
	{
		RetryLevel();
	}

	/// <summary>
	/// Pausing stops the timer and board input; resuming turns them back on without restarting the
	/// time or move limits, unlike ActivateObjects(true).
	/// </summary>
	public void PausePlay ()
	{
		timer.Pause();
		ActivateObjects(false);
	}

	public void ResumePlay ()
	{
		board.swapper.gameObject.SetActive(true);
		board.cellHover.gameObject.SetActive(true);
		powerDashboard.gameObject.SetActive(true);
		timer.Resume();
	}

	/// <summary>
	/// Drops the hint on show and has the potential matches worked out again.
	/// </summary>
	public void ResetHints ()
	{
		board.potentialMatchesHL.Deactivate();
		board.potentialMatches.IsDirty = true;
	}

	/// <summary>
	/// Reloads the saved match-3 settings into the options manager, which then applies the hint
	/// speed to the board.
	/// </summary>
	public void UpdateConfigureOptions ()
	{
		options.Hajimete();
		options.Deactivate();
	}

	public void OnGotoHideout ()
	{
		SceneManager.GotoScene(Scene.Store);
	}

	public void OnQuitRequest ()
	{
		board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.WINDOW_SHOW);
		ShowQuitConfirmationWindow();
	}

	public void OnSkipRequest ()
	{
		board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.WINDOW_SHOW);
		ShowSkipConfirmationWindow();
	}

	public void OnResetRequest ()
	{
		board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.WINDOW_SHOW);
		ShowResetConfirmationWindow();
	}

	public void OnMoreOptionsRequest ()
	{
		board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.WINDOW_SHOW);
		ShowMoreOptionsWindow();
	}

	public void OnOptionsRequest ()
	{
		board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.WINDOW_SHOW);
		ShowOptionsWindow();
	}

	public void OnStatusRequest ()
	{
		board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.WINDOW_SHOW);
		ShowStatusWindow();
	}

	public void OnGameModeRequest ()
	{
		board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.WINDOW_SHOW);
		ShowGameModeWindow();
	}

	public void OnLevelSelectionRequest ()
	{
		board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.WINDOW_SHOW);
		ShowLevelSelectionWindow();
	}

	public void OnMinigameSelectionRequest ()
	{
		board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.WINDOW_SHOW);
		ShowMinigameSelectionWindow();
	}

	public void OnGotoHideoutRequest ()
	{
		board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.WINDOW_SHOW);
		ShowGotoHideoutConfirmationWindow();
	}

	/// <summary>
	/// Each confirmation window pauses the timer while it is open, and its Hide counterpart resumes
	/// the timer and removes the overlay.
	/// </summary>
	void ShowQuitConfirmationWindow ()
	{
		timer.Pause();
		ActivateOverlay();
		quitWindow.SetActive(true);
	}

	public void HideQuitConfirmationWindow ()
	{
		timer.Resume();
		quitWindow.SetActive(false);
		DeactivateOverlay();
	}

	void ShowSkipConfirmationWindow ()
	{
		timer.Pause();
		ActivateOverlay();
		skipWindow.SetActive(true);
	}

	public void HideSkipConfirmationWindow ()
	{
		timer.Resume();
		skipWindow.SetActive(false);
		DeactivateOverlay();
	}

	void ShowResetConfirmationWindow ()
	{
		timer.Pause();
		ActivateOverlay();
		resetWindow.SetActive(true);
	}

	public void HideResetConfirmationWindow ()
	{
		timer.Resume();
		resetWindow.SetActive(false);
		DeactivateOverlay();
	}

	void ShowGotoHideoutConfirmationWindow ()
	{
		timer.Pause();
		ActivateOverlay();
		gotoHideoutWindow.SetActive(true);
	}

	public void HideGotoHideoutConfirmationWindow ()
	{
		timer.Resume();
		gotoHideoutWindow.SetActive(false);
		DeactivateOverlay();
	}

	public void ShowModeChangedWindow ()
	{
		timer.Pause();
		ActivateOverlay();
		windowGamemodeChangedNotification.SetActive(true);
	}

	public void HideModeChangedWindow ()
	{
		timer.Resume();
		windowGamemodeChangedNotification.SetActive(false);
		DeactivateOverlay();
	}

	/// <summary>
	/// The mode change takes effect by restarting the level through OnReset once the notice is
	/// closed.
	/// </summary>
	public void HideModeChangedWindowAndReset ()
	{
		timer.Pause();
		HideModeChangedWindow();
		OnReset();
	}

	void ShowMoreOptionsWindow ()
	{
		timer.Pause();
		moreoptions.Activate();
	}

	public void HideMoreOptionsWindow ()
	{
		timer.Resume();
		moreoptions.Deactivate();
	}

	void ShowOptionsWindow ()
	{
		timer.Pause();
		options.ActivateOptions();
	}

	public void HideOptionsWindow ()
	{
		options.Deactivate();
	}

	void ShowStatusWindow ()
	{
		options.ActivateStatus();
	}

	public void HideStatusWindow ()
	{
		options.Deactivate();
	}

	void ShowGameModeWindow ()
	{
		options.ActivateGameMode();
	}

	public void HideGameModeWindow ()
	{
		options.Deactivate();
	}

	void ShowLevelSelectionWindow ()
	{
		levelPicker.ActivateLevels();
	}

	public void HideLevelSelectionWindow ()
	{
		levelPicker.Deactivate();
	}

	void ShowMinigameSelectionWindow ()
	{
		levelPicker.ActivateMinigames();
	}

	public void HideMinigameSelectionWindow ()
	{
		levelPicker.Deactivate();
	}

	/// <summary>
	/// Returns every end-of-level and confirmation element to its closed state before a new
	/// attempt.
	/// </summary>
	void Hide ()
	{
		timer.Pause();
		HideVictoryWindow();
		HideDefeatWindow();
		DeactivateOverlay();
		foreach (GameObject firework in fireworks)
			firework.gameObject.SetActive(false);
		stars.Deactivate();
		particlesVictoryMessage.SetActive(false);
		victoryMessage.SetActive(false);
		HideQuitConfirmationWindow();
		HideSkipConfirmationWindow();
		HideResetConfirmationWindow();
		HideMoreOptionsWindow();
		HideOptionsWindow();
		winTimedBegin.Deactivate();
		winLimitedMovesBegin.Deactivate();
	}

	/// <summary>
	/// For numbered levels, UpdatePlayerData runs before anything is shown, so the star check and
	/// the window figures already reflect this win. The profile is written at the end. With no
	/// profile the basic window is used, and academy lessons get the tutorial summary.
	/// </summary>
	void ShowVictorySequence ()
	{
		SessionsAudioManager.PlayNewMusic("victory");

		if (!IsAcademyLevel())
		{
			UpdatePlayerData();
		}

		ActivateOverlayFadeIn();
		ActivateFireworks();
		if (!IsAcademyLevel())
		{
			ActivateStars();
		}
		particlesVictoryMessage.SetActive(true);

		victoryMessage.GetComponent<TMP_Text>().text = MiscStrings.Get("well_done");
		if (SessionPlayerProfile.active != null)
		{
			if (!IsAcademyLevel())
			{
				// Reads the star data that UpdatePlayerData has just updated, so earning the last
				// missing star now switches the message.
				if (OracleData.HasAllStars(currentLevel - 1))
				{
					victoryMessage.GetComponent<TMP_Text>().text = MiscStrings.Get("you_awesome");
				}
			}
		}

		victoryMessage.SetActive(true);
		victoryMessage.GetComponent<FadeController>().FadeLoop(0, 1, 0.3f, 1f);
		if (SessionPlayerProfile.active == null)
		{
			victoryWindow.SetBasic(currentLevel, board.swapper.swapCount, board.analyzer.candyCount, board.swapper.powerUpCount, board.analyzer.coins, GetCoinBonus());
		}
		else
		{
			if (!IsAcademyLevel())
			{
				switch (SessionPlayerProfile.active.m3Config.mode)
				{
					case SessionPlayerProfile.M3Config.M3Mode.Normal:
						victoryWindow.SetBasic(currentLevel, board.swapper.swapCount, board.analyzer.candyCount, board.swapper.powerUpCount, board.analyzer.coins, GetCoinBonus());
						break;
					case SessionPlayerProfile.M3Config.M3Mode.Timed:
						victoryWindow.SetTimed(currentLevel, board.swapper.swapCount, board.analyzer.candyCount, board.swapper.powerUpCount, timer.GetSeconds(), GetTimeLimit(), board.analyzer.coins, GetCoinBonus());
						break;
					case SessionPlayerProfile.M3Config.M3Mode.LimitedMoves:
						victoryWindow.SetLimitedMoves(currentLevel, board.swapper.swapCount, board.analyzer.candyCount, board.swapper.powerUpCount, GetLimitedMovesMax(), board.analyzer.coins, GetCoinBonus());
						break;
				}
			}
			else
			{
				victoryWindow.SetTutorial(GetAcademyLevel(), board.swapper.swapCount, board.analyzer.candyCount);
			}
		}

		ShowVictoryWindow();

		SessionPlayerProfile.WriteActivePlayer();
	}

	/// <summary>
	/// Uses the dictionary indexer, so every item looked up must have been added in Hajimete.
	/// </summary>
	int GetItemCost (StoreItems.Item item)
	{
		return  itemCost[item];
	}

	/// <summary>
	/// Returns int.MaxValue when there is no profile or every item is owned, so the coins &gt; min
	/// test in ShowVictoryWindow is then false.
	/// </summary>
	int GetMinHideoutPurchase ()
	{
		int   min = int.MaxValue;
		if (SessionPlayerProfile.active != null)
		{
			foreach (StoreItems.Item item in Enum.GetValues(typeof(StoreItems.Item)))
			{
				if (SessionPlayerProfile.active.HasStoreItem(item) == false)
				{
					int   auxItemCost = GetItemCost(item);
					if (auxItemCost < min)
					{
						min = auxItemCost;
					}
				}
			}
		}
		return (min);
	}

	void ShowVictoryWindow ()
	{
		Debug.Log("Victory, in academy level?" + IsAcademyLevel().ToString());
		victoryWindow.gameObject.SetActive(true);
		int   minHideout = GetMinHideoutPurchase();
		// Requires the hideout button to be visible and strictly more coins than the cheapest
		// unowned item; exactly equal coins do not count.
		bool   purchasesAvailable = (SessionPlayerProfile.active != null)
									&&((victoryWindow.buttonHideout.activeSelf)
									 &&(SessionPlayerProfile.active.coins > minHideout));
		victoryWindow.purchasesAvailable.SetActive(purchasesAvailable);
		float   slideUpDelay = 1.5f;
		victoryWindow.SlideUp(slideUpDelay, !IsAcademyLevel());

		victoryWindow.extraCoins.gameObject.SetActive(false);
		// remainingLimit was set by the GetCoinBonus calls made earlier in the victory sequence;
		// the extra-coins panel appears half a second after the window starts sliding up.
		if (remainingLimit > 0)
		{
			var   extraType = VictoryExtraCoins.ExtraType.Moves;
			if (SessionPlayerProfile.active.m3Config.mode == SessionPlayerProfile.M3Config.M3Mode.LimitedMoves)
				extraType = VictoryExtraCoins.ExtraType.Moves;
			else
				extraType = VictoryExtraCoins.ExtraType.Time;
			victoryWindow.ShowExtraCoins(slideUpDelay + 0.5f, extraType, remainingLimit, remainingLimitCoins);
		}
		victoryWindow.StartBonusCoinsCounter(slideUpDelay);
	}

	void HideVictoryWindow ()
	{
		victoryWindow.gameObject.SetActive(false);
	}

	void ShowDefeatWindow (DefeatType defeatType)
	{
		ActivateOverlay();
		defeatWindow.gameObject.SetActive(true);
		// Each defeat type selects a fixed page index in the defeat window: time 2, moves 1,
		// battle 0.
		switch (defeatType)
		{
			case DefeatType.Time:
				defeatWindow.Activate(2);
				break;
			case DefeatType.Moves:
				defeatWindow.Activate(1);
				break;
			case DefeatType.Battle:
				defeatWindow.Activate(0);
				break;
		}
	}

	void HideDefeatWindow ()
	{
		defeatWindow.gameObject.SetActive(false);
		DeactivateOverlay();
	}

	void ShowVictorySequenceAcademy ()
	{
		ForceHintsNo();
		potentialMoveHL.Cancel();
		potentialMoveHL.gameObject.SetActive(false);
		potentialCellHL.Cancel();
		potentialCellHL.gameObject.SetActive(false);
		potentialPathHL.Cancel();
		potentialPathHL.gameObject.SetActive(false);

		// Marks the lesson in its 0-based slot; PlayNextTutorialLevel reads the same slot through
		// IsTutorialComplete(nextLevel - 1) to advance.
		SessionPlayerProfile.active.SetTutorialComplete(SessionPlayerProfile.active.lastTutorial - 1);

		ShowVictorySequence();
	}

	public bool HasToShowTutorial ()
	{
		return (board.layout.tutorial != Tutorial.TutorialType.NONE);
	}

	/// <summary>
	/// Runs the steps that ActivateObjects skips while a tutorial is pending: the goal highlight
	/// and the timed or limited-moves intro window. The welcome help shows only once, on level 1,
	/// before level 1 was ever completed and while contextHelp is false.
	/// </summary>
	public void NotifyTutorialDone ()
	{
		HighlightGoals();

		// Timer should show before winning, otherwise endgame timer extension
		// is not possible
		if (timer.IsVisible())
		{
			winTimedBegin.Activate(GetTimeLimit());
		}
		else if (moveCounter.IsVisible())
		{
			winLimitedMovesBegin.Activate(GetLimitedMovesMax());
		}

		// Context-aware help overlay - Only one shot.
		if (SessionPlayerProfile.active != null)
		{
			if (!IsAcademyLevel())
			{
				if (SessionPlayerProfile.active.m3Config.contextHelp == false)
				{
					if (SessionPlayerProfile.active.IsLevelCompleted(0) == false)
					{
						if (GetLevel() == 1)
						{
							board.contextHelper.ShowWelcomeMessage();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// With activate true, it enables input and restarts the timer and move counter with the
	/// current limits; with false it only disables input. The limit UI is shown only in its own
	/// mode and never in academy lessons. If a tutorial is pending, the intro windows and goal
	/// highlight wait for NotifyTutorialDone.
	/// </summary>
	void ActivateObjects (bool activate)
	{
		board.swapper.gameObject.SetActive(activate);
		board.cellHover.gameObject.SetActive(activate);
		powerDashboard.gameObject.SetActive(activate);
		if (activate)
		{
			timer.Hajimete(GetTimeLimit());
			moveCounter.Hajimete(GetLimitedMovesMax());

			if (!HasToShowTutorial())
			{
				HighlightGoals();
			}
		}

		if (options.options.mode == SessionPlayerProfile.M3Config.M3Mode.Timed && !IsAcademyLevel())
		{
			if (activate)
			{
				timer.gameObject.SetActive(true);
				timer.Show(true);

				if (!HasToShowTutorial())
				{
					winTimedBegin.Activate(GetTimeLimit());
				}
			}
		}
		else
		{
			timer.Hide();
		}

		if (options.options.mode == SessionPlayerProfile.M3Config.M3Mode.LimitedMoves && !IsAcademyLevel())
		{
			if (activate)
			{
				moveCounter.gameObject.SetActive(true);
				moveCounter.Show();

				if (!HasToShowTutorial())
				{
					winLimitedMovesBegin.Activate(GetLimitedMovesMax());
				}
			}
		}
		else
		{
			moveCounter.Hide();
		}
	}

	/// <summary>
	/// Shows just the widget that fits the selected mode; in normal mode both stay hidden.
	/// </summary>
	public void UpdateGameModeUI ()
	{
		timer.Hide();
		moveCounter.Hide();

		if (options.options.mode == SessionPlayerProfile.M3Config.M3Mode.Timed)
		{
			timer.gameObject.SetActive(true);
			timer.Show(false);
		}
		else if (options.options.mode == SessionPlayerProfile.M3Config.M3Mode.LimitedMoves)
		{
			moveCounter.gameObject.SetActive(true);
			moveCounter.Show();
		}
	}

	/// <summary>
	/// Academy lessons always use the tutorial background, and numbered levels look up
	/// backgroundMap, which must then contain the level.
	/// </summary>
	void ActivateBackground ()
	{
		if (IsAcademyLevel())
		{
			background.Activate(SessionsBackground.BACKGROUND_TUTORIAL);
		}
		else if (currentLevel > 0)
		{
			background.Activate(OracleData.backgroundMap[currentLevel]);
		}
		else
		{
			background.DeactivateAll();
		}
	}

	/// <summary>
	/// Differs from ActivateOverlayFadeIn only in the second FadeIn argument, 0 here and 0.5 there.
	/// </summary>
	public void ActivateOverlay ()
	{
		overlay.gameObject.GetComponent<FadeController>().FadeIn(0.7f, 0f);
		overlay.gameObject.SetActive(true);
	}

	void ActivateOverlayFadeIn ()
	{
		overlay.gameObject.GetComponent<FadeController>().FadeIn(0.7f, 0.5f);
		overlay.gameObject.SetActive(true);
	}

	public void DeactivateOverlay ()
	{
		overlay.gameObject.SetActive(false);
	}

	void ActivateFireworks ()
	{
		board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.FIREWORKS);
		foreach (GameObject firework in fireworks)
			firework.gameObject.SetActive(true);
	}

	/// <summary>
	/// Builds a bit mask of owned stars for this level: bit i is set when star i is held, with star
	/// 0 being the completion star and the rest the level's optional stars. Example: starsPerLevel
	/// 2 gives n = 3, and owning stars 0 and 2 gives a mask of 0b101 = 5.
	/// </summary>
	void ActivateStars ()
	{
		byte  activeStars = 0;
		int  n = OracleData.starsPerLevel[currentLevel - 1] + 1;
		for (int i = 0; i < n; i++)
		{
			if (SessionPlayerProfile.active != null && SessionPlayerProfile.active.HasStar(currentLevel - 1, i))
			{
				UtilitySessions.SetBit(ref activeStars, i);
			}
		}
		Debug.Log($"currentLevel {currentLevel}, n {n}, activeStars {activeStars}, board.layout.Star.Count {board.layout.Star.Count}");
		stars.Activate(n, activeStars, board.layout.Star);
	}

	/// <summary>
	/// Also refreshes remainingLimit and remainingLimitCoins on each call, because
	/// ProcessRemainingLimitCoins reads the active profile's mode and the current timer and swap
	/// count.
	/// </summary>
	public int GetCoinBonus ()
	{
		if (IsAcademyLevel())
			return (0);
		int   bonus = COINS_PER_LEVEL_COMPLETE
						+ newStarsEarnedInLevel * COINS_PER_NEW_STAR;

		ProcessRemainingLimitCoins();
		bonus += remainingLimitCoins;
		
		return (bonus);
	}

	/// <summary>
	/// Example for limited moves: a maximum of 20 with 14 swaps used leaves 6 moves, which pay 6 *
	/// 10 = 60 coins. Normal mode leaves both fields at 0.
	/// </summary>
	void ProcessRemainingLimitCoins ()
	{
		remainingLimitCoins = 0;
		remainingLimit = 0;
		if (SessionPlayerProfile.active == null)
			return;
		var   mode = SessionPlayerProfile.active.m3Config.mode;
		switch (mode)
		{
		case SessionPlayerProfile.M3Config.M3Mode.Normal:
			break;
		case SessionPlayerProfile.M3Config.M3Mode.Timed:
			int   remainingSeconds = GetTimeLimit() - timer.GetSeconds();
			remainingLimitCoins = remainingSeconds * COINS_PER_REMAINING_SECOND;
			remainingLimit = remainingSeconds;
			break;
		case SessionPlayerProfile.M3Config.M3Mode.LimitedMoves:
			int   remainingMoves = GetLimitedMovesMax() - board.swapper.swapCount;
			remainingLimitCoins = remainingMoves * COINS_PER_REMAINING_MOVE;
			remainingLimit = remainingMoves;
			break;
		}
	}

	/// <summary>
	/// The base limit is looked up by the 1-based level, while the purchased extension uses the
	/// 0-based profile slot. A level with no entry gets int.MaxValue, meaning no limit.
	/// </summary>
	public int GetTimeLimit ()
	{
		if (!OracleData.timeMap.ContainsKey(currentLevel))
		{
			// No time limit. Maximum time limit.
			if (!IsAcademyLevel())
				Debug.LogWarning("No time limit set for level " + currentLevel);
			return (int.MaxValue);
		}
		return (OracleData.timeMap[currentLevel]
				+ (SessionPlayerProfile.active != null
					? SessionPlayerProfile.active.GetExtendTime(currentLevel - 1)
					: 0));
	}

	/// <summary>
	/// Same lookup as GetTimeLimit, using the moves table and the purchased move extensions.
	/// </summary>
	public int GetLimitedMovesMax ()
	{
		if (!OracleData.movesMap.ContainsKey(currentLevel))
		{
			// No moves limit. Maximum limit.
			if (!IsAcademyLevel())
				Debug.LogWarning("No moves limit set for level " + currentLevel);
			return (int.MaxValue);
		}
		return (OracleData.movesMap[currentLevel]
				+ (SessionPlayerProfile.active != null
					? SessionPlayerProfile.active.GetExtendMoves(currentLevel - 1)
					: 0));
	}

	public void UpdateUI ()
	{
		if (!IsAcademyLevel())
			lblLevel.text = currentLevel.ToString();
		else
			lblLevel.text = string.Format(MiscStrings.Get("format-tut-top-level-id"), GetAcademyLevel());
		lblCoins.text = SessionPlayerProfile.active != null ? SessionPlayerProfile.active.coins.ToString() : 0.ToString();
	}

	/// <summary>
	/// Does nothing without a profile. Star 0 is the completion star. Optional stars are numbered
	/// from 1 in layout.Star order and awarded when their cell is among the captured ones. Only
	/// stars that were not owned before count toward newStarsEarnedInLevel, which GetCoinBonus then
	/// pays for. Coins, completion for the current mode, the next destination, and the time and
	/// moves used are then stored in the level's 0-based slot.
	/// </summary>
	public void UpdatePlayerData ()
	{
		newStarsEarnedInLevel = 0;

		if (SessionPlayerProfile.active == null)
			return;
		
		if (SessionPlayerProfile.active.HasStar(currentLevel - 1, 0) == false)
		{
			// Increments progressbar star counter
			SessionPlayerProfile.active.SetGotStar(currentLevel - 1, 0);
			newStarsEarnedInLevel++;
		}

		board.analyzer.EvaluateOtherStars();
		board.starDisplay.UpdateStarCount(true);

		// Optional stars
		List <(int, int)>   capturedStars = board.analyzer.GetAllCapturedStars();
		int   n = 0;
		foreach ((int row, int col, _, _) in board.layout.Star)
		{
			// Incremented before the check so that the first optional star is 1, leaving index 0
			// for the completion star.
			n++;
			if (capturedStars.Contains((row, col)))
			{
				if (SessionPlayerProfile.active.HasStar(currentLevel - 1, n) == false)
				{
					SessionPlayerProfile.active.SetGotStar(currentLevel - 1, n);
					newStarsEarnedInLevel++;
				}
			}
		}

		// GetCoinBonus is called after star counting so that newStarsEarnedInLevel already
		// includes this win.
		SessionPlayerProfile.active.coins += (board.analyzer.coins + GetCoinBonus());

		switch (SessionPlayerProfile.active.m3Config.mode)
		{
		case SessionPlayerProfile.M3Config.M3Mode.Normal:
			SessionPlayerProfile.active.setNormalCompleted(currentLevel - 1);
			break;
		case SessionPlayerProfile.M3Config.M3Mode.Timed:
			SessionPlayerProfile.active.setTimedCompleted(currentLevel - 1);
			break;
		case SessionPlayerProfile.M3Config.M3Mode.LimitedMoves:
			SessionPlayerProfile.active.setLimitedMovesCompleted(currentLevel - 1);
			break;
		}

		UpdateNextLevel();
		SessionPlayerProfile.active.afterHideoutScene = SessionPlayerProfile.active.scene;

		var   timeSeconds = timer.GetSeconds();
		var   movesUsed = board.swapper.swapCount;
		SessionPlayerProfile.active._data_time[currentLevel - 1] = timeSeconds;
		SessionPlayerProfile.active._data_moves[currentLevel - 1] = movesUsed;
	}

	/// <summary>
	/// The button is shown but disabled and drawn at 0.2 alpha. The loading fill starts at 0, and
	/// the effect is placed on the button ready for Update to play it when the cooldown ends.
	/// </summary>
	void StartSkipLevel ()
	{
		btnSkipLevel.SetActive(true);
		btnSkipLevel.GetComponent<Button>().interactable = false;
		btnSkipLevel.GetComponent<Image>().color = new Color(1, 1, 1, 0.2f);

		btnSkipLevelLoading.SetActive(true);
		btnSkipLevelLoadingFill.fillAmount = 0;

		skipLevelDelayAccum = 0f;
		loadingSkip = true;

		btnSkipLevelLoadedSFX.gameObject.SetActive(false);
		btnSkipLevelLoadedSFX.gameObject.transform.position
			= btnSkipLevel.transform.position;
	}

	bool IsBattle ()
	{
		return board.layout.boss != SessionBoss.Type.NONE;
	}

	public bool IsAcademyLevel ()
	{
		return board.layout.catAcademyLesson != CatAcademy.Lesson.NONE;
	}

	public int GetAcademyLevel ()
	{
		return (int)board.layout.catAcademyLesson;
	}

	/// <summary>
	/// Battle levels always use the battle track. Otherwise the track is chosen by the level's
	/// background index, using the last entry when the index is out of range, and is played only if
	/// an AudioSource with that name exists in the scene; if not, music[0] is tried.
	/// </summary>
	void PlayLevelMusic ()
	{
		if (IsBattle())
		{
			SessionsAudioManager.PlayNewMusic("battle");
			return;
		}

		if (music.Length == 0)
		{
			Debug.LogWarning("No music set. Level " + currentLevel);
			return;
		}

		string   level_music = music[0];
		if (OracleData.backgroundMap.ContainsKey(currentLevel))
		{
			int   backgroundIndex = OracleData.backgroundMap[currentLevel];
			if (backgroundIndex < music.Length)
				level_music = music[backgroundIndex];
			else
				level_music = music[music.Length - 1];
		}
		bool   foundTrack = false;
		bool   foundDefaultTrack = false;
		// The loop stops as soon as the level track is found. When that track is missing, the loop
		// has seen every source, so foundDefaultTrack is then reliable.
		foreach (AudioSource source in GameObject.FindObjectsOfType<AudioSource>())
		{
			if (source.name.Equals(music[0]))
			{
				foundDefaultTrack = true;
			}

			if (source.name.Equals(level_music))
			{
				foundTrack = true;
				break;
			}
		}
		if (foundTrack)
		{
			SessionsAudioManager.PlayNewMusic(level_music);
		}
		else
		{
			if (foundDefaultTrack)
			{
				SessionsAudioManager.PlayNewMusic(music[0]);
			}
			else
			{
				Debug.LogError("No music found for level " + currentLevel + ". Even the default track is missing.");
			}
		}
	}

	// Called from button in introduction
	public void HideIntroductionWindow ()
	{
		tutorial.DeactivateIntroduction();
		DeactivateOverlay();
		tutorial.ShowAfterIntroduction();
	}

	// Called from button in tutorial window
	public void OnWinTimedClose ()
	{
		winTimedBegin.Deactivate();
		if (IsShowingTimer())
		{
			if (!timer.IsExpired())
			{
				timer.Resume();
			}
		}
	}

	// Called from button in tutorial window
	public void OnWinLimitedMovesClose ()
	{
		winLimitedMovesBegin.Deactivate();
	}

	/// <summary>
	/// Academy lessons hide the skip, options and help buttons and move the caption bar to its
	/// alternate position.
	/// </summary>
	void ActivateUI ()
	{
		if (!IsAcademyLevel())
		{
			btnMoreOptions.SetActive(true);
			btnHelpBook.SetActive(true);
			captionBar.transform.localPosition = new Vector3(650, 383, 0);
		}
		else
		{
			btnSkipLevel.SetActive(false);
			btnSkipLevelLoadedSFX.gameObject.SetActive(false);
			btnMoreOptions.SetActive(false);
			btnHelpBook.SetActive(false);
			captionBar.transform.localPosition = new Vector3(930, 383, 0);
		}
	}

	void HighlightGoals ()
	{
		StartCoroutine(DoHighlightGoals());
	}

	/// <summary>
	/// Waits two seconds after the request before highlighting all missing goals.
	/// </summary>
	IEnumerator DoHighlightGoals ()
	{
		yield return (new WaitForSeconds(2));
		board.analyzer.missingGoalHL.HighlightAll(false);
	}

	/// <summary>
	/// Drives the skip-button cooldown. Example: after 22.5 seconds the fill is 22.5 / 45 = 0.5.
	/// Once the total passes 45, the button becomes clickable at full alpha and the effect plays
	/// once, since loadingSkip is then cleared. Pressing S adds 100 seconds, so the button unlocks
	/// on that same frame.
	/// </summary>
	void Update ()
	{
		if (loadingSkip)
		{
			skipLevelDelayAccum += Time.deltaTime;
			// Debug: Instant load with 's'
			if (Input.GetKeyDown(KeyCode.S))
			{
				skipLevelDelayAccum += 100f;
			}
			if (skipLevelDelayAccum > skipLevelDelayMax)
			{
				btnSkipLevelLoadingFill.fillAmount = 1;
				btnSkipLevelLoading.SetActive(false);
				btnSkipLevel.GetComponent<Button>().interactable = true;
				btnSkipLevel.GetComponent<Image>().color = new Color(1, 1, 1, 1);
				loadingSkip = false;

				btnSkipLevelLoadedSFX.gameObject.SetActive(true);
				btnSkipLevelLoadedSFX.gameObject.transform.position
					= btnSkipLevel.transform.position;

				btnSkipLevelLoadedSFX.Play();
			}
			else
			{
				btnSkipLevelLoadingFill.fillAmount = skipLevelDelayAccum / skipLevelDelayMax;
			}
		}
	}

}
