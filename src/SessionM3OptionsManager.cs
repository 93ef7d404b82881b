/*
 * Lets the player view battle stats and level progress and edit match-3 settings across three
 * panels. Each Activate* entry copies the active profile's M3Config into the working copy
 * `options` and snapshots its mode in currentM3mode. It then fills the controls through the
 * WithoutNotify setters, so no change handlers fire while filling. The On*Changed handlers, wired
 * to the controls, edit only `options`. Deactivate writes `options` back to the profile, saves it
 * and applies the hint speed to the board. CloseViaUIButtonClick compares the snapshot with the
 * edited mode to decide whether the mode-changed window appears.
 */
using UnityEngine;
using TMPro;
using U = UnityEngine;
using static SessionPlayerProfile;
using System.Collections.Generic;

public class SessionM3OptionsManager : MonoBehaviour
{
    //--------------------------------------------------------------
    /// REFERENCES

    public Oracle oracle;
    public GameObject containerStatus;
    public GameObject containerGameMode;
    public GameObject containerOptions;
    public U.UI.Slider sliderHints;
    public TMP_Text labelAttack;
    public TMP_Text labelHP;
    public TMP_Text labelPowerRate;
    public U.UI.Toggle toggleGeneratePowerUps;
    public TMP_Dropdown dropdownGameMode;
    public TMP_Text labelLevel;
    public TMP_Text labelData;

    public U.UI.Slider sliderMorphSpeed;
    public U.UI.Toggle toggleDestroyCrates;
    public U.UI.Toggle toggleAutoMorph;
    public U.UI.Toggle toggleShowContextHelp;

    public U.UI.Toggle toggleGameMode1;
    public U.UI.Toggle toggleGameMode2;
    public U.UI.Toggle toggleGameMode3;
    public U.UI.Toggle toggleShowHoverHints;

    public GameObject[] stars;
    public GameObject[] starsEmpty;
    public GameObject[] starHints;

    //--------------------------------------------------------------
    /// MEMBERS

    public SessionPlayerProfile.M3Config options = new M3Config();

    /// <summary>
    /// Rebuilt from scratch on every ActivateOldSM1 call; its order is the dropdown's index order,
    /// which the code treats as the integer value of M3Mode.
    /// </summary>
    private List<string> gameModeCaptions = new List<string> { };

    /// this is to compare with current selection, if variation, 
    /// need to reload current level/session
    private M3Config.M3Mode currentM3mode;

    //--------------------------------------------------------------
    // set defaults for persistent options in M3
    public void Hajimete()
    {
        // copy m3 profile to this m3 mgr
        PlayerProfile p = SessionPlayerProfile.active;
        // Loads the saved settings into the working copy; the profile reference is used unchecked,
        // so an active profile must exist before this runs.
        p.m3Config.CopyTo(options);

    }

    public void ActivateOldSM1()
    {
        // Clearing before adding keeps repeated calls from piling up duplicate captions in the
        // dropdown.
        gameModeCaptions.Clear();
        gameModeCaptions.Add(MiscStrings.Get("game-mode-normal"));
        gameModeCaptions.Add(MiscStrings.Get("game-mode-timed"));
        gameModeCaptions.Add(MiscStrings.Get("game-mode-limited"));
        dropdownGameMode.ClearOptions();
        // Caption order here fixes the index used below: the dropdown value is (int)options.mode
        // and OnGameModeChanged casts the index back, so the list has to follow M3Mode's order.
        dropdownGameMode.AddOptions(gameModeCaptions);

        // copy m3 profile to this m3 mgr
        PlayerProfile p = SessionPlayerProfile.active;
        p.m3Config.CopyTo(options);

        // options window
        dropdownGameMode.value = (int)options.mode;
        toggleGeneratePowerUps.SetIsOnWithoutNotify(options.generatePowerUps);
        sliderHints.SetValueWithoutNotify(options.hintSpeed);

        // status window

        labelAttack.text = (SessionPlayerProfile.active != null) ? SessionPlayerProfile.active.battle_attack.ToString() : "0";
        labelHP.text = (SessionPlayerProfile.active != null) ? SessionPlayerProfile.active.battle_energy.ToString() : "0";
        // The power rate shown is the sum of every battleAuxRate entry, so rates 3, 5 and 2
        // display 10; without an active profile the label reads 0.
        int auxRatesTotal = 0;
        if (SessionPlayerProfile.active != null)
        {
            for (int i = 0; i < SessionPlayerProfile.active.battleAuxRate.Length; i++)
            {
                auxRatesTotal += SessionPlayerProfile.active.battleAuxRate[i];
            }
        } // if
        labelPowerRate.text = (SessionPlayerProfile.active != null) ? auxRatesTotal.ToString() : "0";

        // store current mode, to compare changes on close window
        this.currentM3mode = options.mode;
        // settings
        labelLevel.text = oracle.GetLevel().ToString();
        // These three counts fill placeholders {0}, {1} and {2} of the localized level-data
        // string, in this order.
        int swaps = this.oracle.board.swapper.swapCount;
        int blocks = this.oracle.board.analyzer.candyCount;
        int coins = this.oracle.board.analyzer.coins;
        labelData.text = string.Format(MiscStrings.Get("options-level-data"), swaps, blocks, coins);

        // deactivate all hints
        foreach (GameObject hint in this.starHints)
        {
            // All star hint panels start hidden; below, each star icon is only given a reference
            // to its panel.
            hint.SetActive(false);
        }
        // update star icons
        for (int i = 0, l = this.stars.Length; i < l; i++)
        {
            // Both icons of a slot are hidden first, so a level below 1 leaves the slot blank and
            // otherwise exactly one of filled or empty is shown.
            stars[i].SetActive(false);
            this.starsEmpty[i].SetActive(false);
            if (this.oracle.GetLevel() >= 1)
            {
                // Levels count from 1 while stars are looked up by zero-based level, so level 3
                // queries index 2; with no active profile every star shows empty.
                if (SessionPlayerProfile.active != null && SessionPlayerProfile.active.HasStar(this.oracle.GetLevel() - 1, i))
                {
                    stars[i].SetActive(true);
                }
                else
                {
                    this.starsEmpty[i].SetActive(true);
                }
                // set tooltip content & image for star icon
                if (i == 0)
                {
                    // director reserved hint
                    stars[i].GetComponent<StarHoverUI>().hint = this.starHints[0];
                    // Slot 0 always takes hint panel 0; other slots take panel 2 when their layout
                    // entry Star[i-1] has Item3 equal to 3 and panel 1 otherwise, with the filled
                    // and empty icon sharing one panel.
                    this.starsEmpty[i].GetComponent<StarHoverUI>().hint = this.starHints[0];
                }
                else if (this.oracle.board.layout.Star[i-1].Item3 != 3)
                {
                    // prop type hint
                    stars[i].GetComponent<StarHoverUI>().hint = this.starHints[1];
                    this.starsEmpty[i].GetComponent<StarHoverUI>().hint = this.starHints[1];
                }
                else
                {
                    // color limit hint
                    stars[i].GetComponent<StarHoverUI>().hint = this.starHints[2];
                    this.starsEmpty[i].GetComponent<StarHoverUI>().hint = this.starHints[2];
                }
            }
        }

        // morph options window
        sliderMorphSpeed.SetValueWithoutNotify(options.morphSpeed);
        toggleDestroyCrates.SetIsOnWithoutNotify(options.powerfulPowerUps);
        toggleAutoMorph.SetIsOnWithoutNotify(options.morphPowerUps == 1);
        toggleShowContextHelp.SetIsOnWithoutNotify(options.enableContextHelp);
        // Morph speed can only be dragged while auto-morph is on, meaning morphPowerUps equals 1;
        // OnPowerUpsAutoMorphChanged keeps this in step afterwards.
        sliderMorphSpeed.interactable = (options.morphPowerUps == 1);

        toggleGameMode1.GetComponentInChildren<TMP_Text>().text = MiscStrings.Get("game-mode-normal");
        toggleGameMode2.GetComponentInChildren<TMP_Text>().text = MiscStrings.Get("game-mode-timed");
        toggleGameMode3.GetComponentInChildren<TMP_Text>().text = MiscStrings.Get("game-mode-limited");

        // Only the current mode's toggle is switched on; the other two keep their previous state,
        // and a mode outside these three cases changes none.
        switch (options.mode)
        {
            case M3Config.M3Mode.Normal:
                toggleGameMode1.SetIsOnWithoutNotify(true);
                break;

            case M3Config.M3Mode.Timed:
                toggleGameMode2.SetIsOnWithoutNotify(true);
                break;

            case M3Config.M3Mode.LimitedMoves:
                toggleGameMode3.SetIsOnWithoutNotify(true);
                break;
        }

        toggleShowHoverHints.SetIsOnWithoutNotify(options.powerupsHoverHints);
    }

    /// <summary>
    /// Refreshes only the status panel (battle stats, level data, star icons) without reloading
    /// `options` from the profile, though it still snapshots the current mode for the close check.
    /// </summary>
    public void ActivateStatusWindow()
    {
        labelAttack.text = (SessionPlayerProfile.active != null) ? SessionPlayerProfile.active.battle_attack.ToString() : "0";
        labelHP.text = (SessionPlayerProfile.active != null) ? SessionPlayerProfile.active.battle_energy.ToString() : "0";
        int auxRatesTotal = 0;
        if (SessionPlayerProfile.active != null)
        {
            for (int i = 0; i < SessionPlayerProfile.active.battleAuxRate.Length; i++)
            {
                auxRatesTotal += SessionPlayerProfile.active.battleAuxRate[i];
            }
        } // if
        labelPowerRate.text = (SessionPlayerProfile.active != null) ? auxRatesTotal.ToString() : "0";
        
        // store current mode, to compare changes on close window
        this.currentM3mode = options.mode;
        // settings
        labelLevel.text = oracle.GetLevel().ToString();
        int swaps =         this.oracle.board.swapper.swapCount;
        int blocks =        this.oracle.board.analyzer.candyCount;
        int coins =         this.oracle.board.analyzer.coins;
        labelData.text = string.Format(MiscStrings.Get("options-level-data"), swaps, blocks, coins);

        // deactivate all hints
        foreach (GameObject hint in this.starHints)
        {
            hint.SetActive(false);
        }
        // deactivate all stars
        foreach (GameObject star in this.stars)
        {
            // Every filled and empty icon is hidden, including slots past the loop's limit, so
            // slots the level has no star for stay blank.
            star.SetActive(false);
        }
        foreach (GameObject star in this.starsEmpty)
        {
            star.SetActive(false);
        }
        // update star icons
        int limit = this.oracle.board.layout.Star.Count;
        // One slot more than the layout has stars: slot 0 is kept for the reserved star and slot i
        // reads layout entry Star[i-1], so with 2 layout stars slots 0, 1 and 2 are filled and
        // slot 2 reads Star[1]. The stars arrays need at least this many entries.
        limit += 1;
        for (int i = 0, l = limit; i < l; i++)
        {
            // A level below 1 ends the loop on its first pass, leaving every icon hidden.
            if (this.oracle.GetLevel() < 1)
            { 
                break; 
            }
            
            if (SessionPlayerProfile.active != null && SessionPlayerProfile.active.HasStar(this.oracle.GetLevel() - 1, i))
            {
                stars[i].SetActive(true);
            }
            else
            {
                this.starsEmpty[i].SetActive(true);
            }
            // set tooltip content & image for star icon
            if (i == 0)
            {
                // director reserved hint
                stars[0].GetComponent<StarHoverUI>().hint = this.starHints[0];
                this.starsEmpty[0].GetComponent<StarHoverUI>().hint = this.starHints[0];
            }
            else if (this.oracle.board.layout.Star[i-1].Item3 != 3)
            {
                // prop type hint
                stars[i].GetComponent<StarHoverUI>().hint = this.starHints[1];
                this.starsEmpty[i].GetComponent<StarHoverUI>().hint = this.starHints[1];
            }
            else
            {
                // color limit hint
                stars[i].GetComponent<StarHoverUI>().hint = this.starHints[2];
                this.starsEmpty[i].GetComponent<StarHoverUI>().hint = this.starHints[2];
            }
        }
    }
    /// <summary>
    /// Reloads `options` from the saved profile, dropping edits not yet written back by Deactivate,
    /// then fills only the options and morph controls.
    /// </summary>
    private void ActivateOptionsWindow()
    {
        // copy m3 profile to this m3 mgr
        PlayerProfile p = SessionPlayerProfile.active;
        p.m3Config.CopyTo(options);
        
        // store current mode, to compare changes on close window
        this.currentM3mode = options.mode;

        // options window
        toggleGeneratePowerUps.SetIsOnWithoutNotify(options.generatePowerUps);
        sliderHints.SetValueWithoutNotify(options.hintSpeed);
        // morph options window
        sliderMorphSpeed.SetValueWithoutNotify(options.morphSpeed);
        toggleDestroyCrates.SetIsOnWithoutNotify(options.powerfulPowerUps);
        toggleAutoMorph.SetIsOnWithoutNotify(options.morphPowerUps == 1);
        toggleShowContextHelp.SetIsOnWithoutNotify(options.enableContextHelp);
        sliderMorphSpeed.interactable = (options.morphPowerUps == 1);
        // hover hint
        toggleShowHoverHints.SetIsOnWithoutNotify(options.powerupsHoverHints);
    }
    /// <summary>
    /// Reloads `options` and sets only the three mode toggles, using the same switch as
    /// ActivateOldSM1.
    /// </summary>
    private void ActivateGameModeWindow()
    {
        // copy m3 profile to this m3 mgr
        PlayerProfile p = SessionPlayerProfile.active;
        p.m3Config.CopyTo(options);

        // store current mode, to compare changes on close window
        this.currentM3mode = options.mode;

        // toggle that shows game mode
        toggleGameMode1.GetComponentInChildren<TMP_Text>().text = MiscStrings.Get("game-mode-normal");
        toggleGameMode2.GetComponentInChildren<TMP_Text>().text = MiscStrings.Get("game-mode-timed");
        toggleGameMode3.GetComponentInChildren<TMP_Text>().text = MiscStrings.Get("game-mode-limited");

        switch (options.mode)
        {
            case M3Config.M3Mode.Normal:
                toggleGameMode1.SetIsOnWithoutNotify(true);
                break;
            
            case M3Config.M3Mode.Timed:
                toggleGameMode2.SetIsOnWithoutNotify(true);
                break;

            case M3Config.M3Mode.LimitedMoves:
                toggleGameMode3.SetIsOnWithoutNotify(true);
                break;
        }
    }

    // activation from button handler
    public void ActivateOptions()
    {
        ActivateOptionsWindow();
        containerOptions.SetActive(true);
    }
    public void ActivateGameMode()
    {
        ActivateGameModeWindow();
        containerGameMode.SetActive(true);
    }
    public void ActivateStatus()
    {
        ActivateStatusWindow();
        containerStatus.SetActive(true);
    }
    
    // hide all windows
    public void Deactivate()
    {
        // Settings are written and saved on every hide, whichever panel was open and even if
        // nothing changed.
        ApplyConfigureOptions();
        containerStatus.SetActive(false);
        containerGameMode.SetActive(false);
        containerOptions.SetActive(false);
    }

    // this is when player closes the board game modes menu via ui button click
    public void CloseViaUIButtonClick()
    {
        // True when a mode toggle or the dropdown changed options.mode since the last Activate*
        // call took its snapshot.
        bool gameModeChanged = !(options.mode == currentM3mode);
        Deactivate();
        // The board timer is resumed only while it is shown and still has time left.
        if(oracle.IsShowingTimer() && !oracle.timer.IsExpired())
        {
            oracle.timer.Resume();
        }
        if (gameModeChanged)
        {
            oracle.ShowModeChangedWindow();
        }
    }

    private void ApplyConfigureOptions()
    {
        PlayerProfile p = SessionPlayerProfile.active;
        options.CopyTo(p.m3Config);
        SessionPlayerProfile.WriteActivePlayer();
        
        // value for hint speed indicates hint disabled
        if (options.hintSpeed == 0)
        {
            // A hint speed of 0 turns off both the match finder and its highlighter.
            this.oracle.board.potentialMatches.gameObject.SetActive(false);
            this.oracle.board.potentialMatchesHL.gameObject.SetActive(false);
        }
        else // enable hint
        {
            // Higher speeds give a shorter interval: speed 5 sets 15, speed 15 sets 5. The current
            // highlight is deactivated and potentialMatches marked dirty before both objects are
            // made active again.
            this.oracle.board.potentialMatchesHL.interval = 20 - options.hintSpeed;
            this.oracle.board.potentialMatchesHL.Deactivate();
            this.oracle.board.potentialMatches.IsDirty = true;
            if (!this.oracle.board.potentialMatches.gameObject.activeSelf)
            {
                this.oracle.board.potentialMatches.gameObject.SetActive(true);
            }
            if (!this.oracle.board.potentialMatchesHL.gameObject.activeSelf)
            {
                this.oracle.board.potentialMatchesHL.gameObject.SetActive(true);
            }
        }
    }

    //----------------------------------------------------------
    // UI CONTROLS
    // these are set from runtime

    public void OnHintSpeedChanged(float value)
    {
        // Anything below 0.1 counts as 0, which Deactivate treats as hints off; other values are
        // truncated, so 7.9 stores 7.
        options.hintSpeed = (value < 0.1f) ? 0 : (int)value;
    }
    
    public void OnGeneratePowerUpsChanged(bool value)
    {
        options.generatePowerUps = value;
    }

    public void OnPowerUpsDestroyCratesChanged(bool value)
    {
        options.powerfulPowerUps = value;
    }

    public void OnPowerUpsShowHints(bool value)
    {
        options.powerupsHoverHints = value;
    }

    public void OnPowerUpsAutoMorphChanged(bool value)
    {
        // The auto-morph flag is stored as 1 or 0, the same encoding the Activate* methods test
        // with == 1.
        options.morphPowerUps = (value)? 1 : 0;
        // enable/disable slider
        sliderMorphSpeed.interactable = value;
    }

    public void OnMorphSpeedChanged(float value)
    {
        // A near-zero slider value falls back to M3Config.morphSpeedMin instead of 0; other values
        // truncate like the hint speed.
        options.morphSpeed = (value < 0.1f) ? M3Config.morphSpeedMin : (int)value;
    }
    public void OnShowContextHelpChanged(bool value)
    {
        // Unlike the other handlers, this one takes effect on the board at once, passing the
        // stored contextHelp bar and the new flag.
        options.enableContextHelp = value;
        // also set the active context menu
        this.oracle.board.contextHelper.ShowBar(options.contextHelp, options.enableContextHelp);
    }

    public void OnToggleGameModeChanged(int value)
    {
        // Both mode handlers cast the incoming int straight to M3Mode, so the number a toggle
        // event sends must be the mode's integer value.
        options.mode = (M3Config.M3Mode)value;
    }

    public void OnGameModeChanged(int value)
    {
        options.mode = (M3Config.M3Mode)value;
    }

}
