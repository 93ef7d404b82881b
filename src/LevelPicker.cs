/*
 * Builds and shows the pickers for story levels and for the three minigame types. BuildLayout
 * creates the entry objects once, keeping them in lists, and refreshes every entry on each call
 * before hiding both panels. The Activate methods then open one panel and choose which container
 * is visible. Levels are numbered from 1, and each group's count comes from OracleData.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelPicker : MonoBehaviour
{
    public GameObject PanelLevels;
    public GameObject PanelMinigames;
    public GameObject LevelPickerPrefab;
    public GameObject MinigamePickerPrefab;
    public GameObject ContainerLevels;
    public GameObject ContainerMinigames;
    public GameObject SubContainerMinigamesHO;
    public GameObject SubContainerMinigamesHalves;
    public GameObject SubContainerMinigamesPuzzles;
    public Oracle oracle;

    /// <summary>
    /// Filled on the first build and reused afterwards, so entries are never instantiated twice.
    /// </summary>
    private List<LevelPickerEntry> Entries = new List<LevelPickerEntry>();
    private List<MinigamePickerEntry> EntriesHO = new List<MinigamePickerEntry>();
    private List<MinigamePickerEntry> EntriesHalves = new List<MinigamePickerEntry>();
    private List<MinigamePickerEntry> EntriesPuzzles = new List<MinigamePickerEntry>();

    /// <summary>
    /// Must run before the panels are opened, since the Activate methods and ForceUnlock only act
    /// on entries already in the lists.
    /// </summary>
    public void BuildLayout()
    {
        BuildLevels();
        BuildMinigames();

        PanelLevels.SetActive(false);
        PanelMinigames.SetActive(false);
    }

    private void BuildLevels()
    {
        // Entries are created only while the list is empty; later calls just refresh visited,
        // completion and star state through the entry methods.
        if (Entries.Count == 0)
        {
            for (int i = 0; i < OracleData.MAX_LEVELS; i++)
            {
                LevelPickerEntry instance = Instantiate(LevelPickerPrefab, ContainerLevels.transform).GetComponent<LevelPickerEntry>();
                instance.SetLevel(oracle, i + 1);
                Entries.Add(instance);
            }
        }

        foreach (LevelPickerEntry entry in Entries)
        {
            entry.UpdateLevelVisited();
            entry.UpdateCompletion();
            entry.UpdateStars();
        }
    }

    /// <summary>
    /// Same build-once pattern for the HO, Halves and Puzzle groups, each with its own count and
    /// sub-container; minigame entries only refresh their visited state.
    /// </summary>
    private void BuildMinigames()
	{
        int max = OracleData.MAX_MINIGAME_HO_LEVELS;
        if (EntriesHO.Count == 0)
        {
            for (int i = 0; i < max; i++)
            {
                MinigamePickerEntry instance = Instantiate(MinigamePickerPrefab, SubContainerMinigamesHO.transform).GetComponent<MinigamePickerEntry>();
                // Level numbers passed to entries are 1-based: loop index 0 becomes level 1.
                instance.SetLevel(oracle, OracleData.MinigameType.HO, i + 1);
                EntriesHO.Add(instance);
            }
        }

        foreach (MinigamePickerEntry entry in EntriesHO)
        {
            entry.UpdateLevelVisited();
        }

        max = OracleData.MAX_MINIGAME_HALVES_LEVELS;
        if (EntriesHalves.Count == 0)
        {
            for (int i = 0; i < max; i++)
            {
                MinigamePickerEntry instance = Instantiate(MinigamePickerPrefab, SubContainerMinigamesHalves.transform).GetComponent<MinigamePickerEntry>();
                instance.SetLevel(oracle, OracleData.MinigameType.Halves, i + 1);
                EntriesHalves.Add(instance);
            }
        }

        foreach (MinigamePickerEntry entry in EntriesHalves)
        {
            entry.UpdateLevelVisited();
        }

        max = OracleData.MAX_MINIGAME_PUZZLE_LEVELS;
        if (EntriesPuzzles.Count == 0)
        {
            for (int i = 0; i < max; i++)
            {
                MinigamePickerEntry instance = Instantiate(MinigamePickerPrefab, SubContainerMinigamesPuzzles.transform).GetComponent<MinigamePickerEntry>();
                instance.SetLevel(oracle, OracleData.MinigameType.Puzzle, i + 1);
                EntriesPuzzles.Add(instance);
            }
        }

        foreach (MinigamePickerEntry entry in EntriesPuzzles)
        {
            entry.UpdateLevelVisited();
        }
    }

	public void ActivateLevels()
    {
        // Plays the window sound through oracle.board before showing the panel.
        oracle.board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.WINDOW_SHOW);
        PanelLevels.SetActive(true);
        ShowLevels();

        // Holding Z while the panel opens force-unlocks every story level entry.
        if (Input.GetKey(KeyCode.Z)) ForceUnlockLevels();
    }

    public void ActivateMinigames()
    {
        oracle.board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.WINDOW_SHOW);
        PanelMinigames.SetActive(true);
        ShowMinigames();

        // Holding Z here force-unlocks entries in all three minigame groups.
        if (Input.GetKey(KeyCode.Z)) ForceUnlockMinigames();
    }

    /// <summary>
    /// Closes both panels and has the oracle drop its overlay.
    /// </summary>
    public void Deactivate()
    {
        PanelLevels.SetActive(false);
        PanelMinigames.SetActive(false);
        oracle.DeactivateOverlay();
    }

    public void ForceUnlockLevels()
    {
        foreach (LevelPickerEntry entry in Entries)
        {
            entry.ForceUnlock();
        }
    }

    public void ForceUnlockMinigames()
	{
        foreach (MinigamePickerEntry entry in EntriesHO)
        {
            entry.ForceUnlock();
        }

        foreach (MinigamePickerEntry entry in EntriesHalves)
        {
            entry.ForceUnlock();
        }

        foreach (MinigamePickerEntry entry in EntriesPuzzles)
        {
            entry.ForceUnlock();
        }
    }

    /// <summary>
    /// ShowLevels and ShowMinigames keep exactly one of the two containers visible inside the open
    /// panel.
    /// </summary>
    public void ShowLevels()
    {
        ContainerMinigames.SetActive(false);
        ContainerLevels.SetActive(true);
    }

    public void ShowMinigames()
    {
        ContainerLevels.SetActive(false);
        ContainerMinigames.SetActive(true);
    }
}
