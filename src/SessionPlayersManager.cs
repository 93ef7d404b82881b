/*
 * Drives the title screen's player panels: a toggle list of saved profiles, plus create,
 * duplicate-name and delete-confirmation panels, each shown by hiding the others. All profile data
 * comes from the static SessionPlayerProfile, which its own Hajimete must have set up before any
 * method here runs. Selecting an entry stores that entry's GameObject, and Play and Delete act on
 * its label. Every way of starting a game ends in PlayAsActiveUser, which reloads the active
 * profile and jumps to its saved scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using Stopwatch=System.Diagnostics.Stopwatch;

//Handle: Settings & Players panels (in title)
public class SessionPlayersManager : MonoBehaviour
{
    #region FIELDS
    //PLAYER
    public GameObject PlayersPanel;
    public GameObject PlayersCreate;
    public GameObject PlayersDuplicated;
    public GameObject PlayersDelete;
    public TMP_Text DuplicatedText;
    public TMP_Text ConfirmDeletionText;

    public GameObject PlayerEntryContainer;
    public GameObject PlayerEntryPrefab;
    public ToggleGroup PlayerEntryToggleGroup;
    
    public TMP_InputField NewPlayerInputField;
    /// <summary>
    /// The entry whose toggle is on, refreshed by PlayerButtonSelected; its Text label is the
    /// player id.
    /// </summary>
    GameObject SelectedPlayerButton;
    
    public Button ButtonPlay;
    public Button ButtonDelete;
    public Button ButtonChangePlayer;

    #endregion FIELDS
    
    /// <summary>
    /// Play and Delete stay disabled until an entry is selected. If the master names a profile that
    /// cannot be read, the first sorted profile is loaded and then made active, so the master and
    /// screen settings follow it.
    /// </summary>
    public void Hajimete() {
        ButtonPlay.interactable = false;
        ButtonDelete.interactable = false;
        
        if (SessionPlayerProfile.GetPlayerCount() > 0) {
            if (!SessionPlayerProfile.SetActivePlayer(SessionPlayerProfile.GetActivePlayer()))
            {
                SessionPlayerProfile.LoadAnyPlayer();
                SessionPlayerProfile.SetActivePlayer(SessionPlayerProfile.active.id);
            }
            
            ButtonChangePlayer.gameObject.SetActive(true); 
            ButtonChangePlayer.GetComponentInParent<SessionChangePlayer>().UpdatePlayerName();
        } else {
            ButtonChangePlayer.gameObject.SetActive(false);
        }        
    }  
    #region PLAYER MANAGEMENT
    
    public void PlayAsCurrentlySelected()
    {
        if (SelectedPlayerButton == null)
        {
            return;
        }

        SessionPlayerProfile.SetActivePlayer(GetSelectedUserName());
        PlayAsActiveUser();
    }

    /// <summary>
    /// Acts on the selected entry's label; the actual deletion waits for ConfirmDeletionYes.
    /// </summary>
    public void DeleteCurrentlySelected()
    {
        PlayersPanel.SetActive(false);
        
        string userName = GetSelectedUserName();

        ConfirmDeletionText.text= MiscStrings.Get("players-confirm-deletion").Replace("|USER|",userName);
        PlayersDelete.SetActive(true);
    }

    public void CreateNewPlayer() {
        PlayersPanel.SetActive(false);
        PlayersCreate.SetActive(true);
    }

    /// <summary>
    /// An empty name keeps the create panel open. A taken name switches to the duplicate panel
    /// instead of overwriting the existing file.
    /// </summary>
    public void CreateNewPlayerYes() {
        string newPlayerName = NewPlayerInputField.text;
        
        if (newPlayerName.Equals ("")) {
            return;
        }
        PlayersCreate.SetActive(false);

        if (PlayerExists(newPlayerName)) {
            ShowDuplicated (newPlayerName);
            return;
        }

        // Fullscreen is taken from the active profile if there is one, otherwise from the current
        // screen state.
        bool lastPlayerFullscreen = Screen.fullScreen;
        if (SessionPlayerProfile.active != null) {
            lastPlayerFullscreen = SessionPlayerProfile.active.globalConfig.Fullscreen;
        }

        SessionPlayerProfile.PlayerProfile newPlayerProfile = new SessionPlayerProfile.PlayerProfile { 
            id = newPlayerName,
        };

        // inherit some config from last selected player.
        newPlayerProfile.globalConfig.Fullscreen = lastPlayerFullscreen;

        // Volumes and window size come from OptionsManager when no player is active.
        // Otherwise they are taken from the active player's profile.
        if (SessionPlayerProfile.active == null) {
            newPlayerProfile.globalConfig.MusicVolume = OptionsManager.lastGlobalConfig.MusicVolume;
            newPlayerProfile.globalConfig.SoundVolume = OptionsManager.lastGlobalConfig.SoundVolume; 
            newPlayerProfile.globalConfig.WindowWidth = OptionsManager.lastGlobalConfig.WindowWidth;
            newPlayerProfile.globalConfig.WindowHeight = OptionsManager.lastGlobalConfig.WindowHeight;
        } else {
            newPlayerProfile.globalConfig.MusicVolume = SessionPlayerProfile.active.globalConfig.MusicVolume;
            newPlayerProfile.globalConfig.SoundVolume = SessionPlayerProfile.active.globalConfig.SoundVolume;
            newPlayerProfile.globalConfig.WindowWidth = SessionPlayerProfile.active.globalConfig.WindowWidth;
            newPlayerProfile.globalConfig.WindowHeight = SessionPlayerProfile.active.globalConfig.WindowHeight;
        }
        SessionPlayerProfile.WritePlayer(newPlayerProfile);
        // Refreshes the cached id list so PlayerExists and the player list see the new profile.
        SessionPlayerProfile.LoadAll();

        SessionPlayerProfile.SetActivePlayer(newPlayerName);
        ButtonChangePlayer.GetComponentInParent<SessionChangePlayer>().UpdatePlayerName();        
        PlayAsActiveUser();
    }
        
    public void CreateNewPlayerNo() {
        PlayersCreate.SetActive(false);
        PlayersPanel.SetActive(true);
    }
        
    public void ShowDuplicated(string PlayerName) {
        DuplicatedText.text = MiscStrings.Get("players-duplicated-user").Replace("|USER|",PlayerName);
        PlayersCreate.SetActive(false);
        PlayersDuplicated.SetActive(true);            
    }

    public void PlayAsDuplicatedYes() {
        PlayersDuplicated.SetActive(false);
        // Looks up the list entry whose label equals the typed name. If no such entry is shown,
        // PlayAsCurrentlySelected returns without doing anything.
        SelectedPlayerButton = GetEntry(NewPlayerInputField.text);
        PlayAsCurrentlySelected();
    }
    public void PlayAsDuplicatedNo() {
        PlayersDuplicated.SetActive(false);            
        PlayersCreate.SetActive(true);
    }
        
    public void ConfirmDeletionYes() {
        
        // ShowPlayers below rescans the folder, so if the active player was deleted, the first
        // remaining profile replaces it.
        SessionPlayerProfile.DeletePlayer(GetSelectedUserName());

        PlayersDelete.SetActive(false);
        ShowPlayers();
    }
        
    public void ConfirmDeletionNo() {
        PlayersPanel.SetActive(true);
        PlayersDelete.SetActive(false);
    }
    #endregion PLAYER MANAGEMENT
    
    #region PLAYERS LIST
    /// <summary>
    /// The listener makes every on or off change rescan the selection. SetParent keeps the world
    /// transform, so local scale is reset to 1 afterwards to undo any parent scaling.
    /// </summary>
    void CreatePlayerEntry(string name, GameObject parent) {
        GameObject playerEntry=GameObject.Instantiate (PlayerEntryPrefab);
        playerEntry.GetComponentInChildren<Toggle> ().group = PlayerEntryToggleGroup;
        playerEntry.GetComponentInChildren<Toggle> ().onValueChanged.AddListener (PlayerButtonSelected);
        playerEntry.GetComponentInChildren<Text> ().text = name;
        playerEntry.transform.SetParent (parent.transform);
        playerEntry.GetComponent<RectTransform> ().localScale=new Vector3 (1, 1, 1);        
    }

    
    void ShowPlayers()
    {
        GameObject player = null;
        bool valid = false;

        // Destroy takes effect only at the end of the frame, so old entries are deactivated first.
        // GetEntry and GetSelectedPlayer skip inactive children, so they ignore the old entries
        // during the rebuild.
        foreach (Transform child in PlayerEntryContainer.transform) {
            child.gameObject.SetActive(false);
            Destroy (child.gameObject);
        }

        SessionPlayerProfile.LoadAll();
        
        foreach (string playerName in SessionPlayerProfile.all) {            
            CreatePlayerEntry(playerName, PlayerEntryContainer);
        }
        
        if (SessionPlayerProfile.GetPlayerCount() > 0) {

            // Same fallback as Hajimete: a master id that cannot be read is replaced by the first
            // sorted profile.
            if (!SessionPlayerProfile.SetActivePlayer(SessionPlayerProfile.GetActivePlayer()))
            {
                SessionPlayerProfile.LoadAnyPlayer();
                SessionPlayerProfile.SetActivePlayer(SessionPlayerProfile.active.id);
            }
            
            ButtonChangePlayer.GetComponentInParent<SessionChangePlayer>().UpdatePlayerName();
            ButtonChangePlayer.gameObject.SetActive(true);
            player = GetEntry(SessionPlayerProfile.active.id);
        } else {
            ButtonChangePlayer.gameObject.SetActive(false);
        }
        
        // Play and Delete are enabled only when the active player has a visible entry.
        valid = (player != null) && player.activeSelf;
        
        ButtonPlay.interactable = ButtonDelete.interactable = valid;

        if (valid) {
            // Expects the Toggle on the entry's root. Turning it on fires PlayerButtonSelected,
            // which records this entry as the selection.
            player.GetComponent<Toggle>().isOn = true;
        }

        PlayersPanel.SetActive(true);
    }

    public void ClosePlayers() {
        PlayersPanel.SetActive(false);        
    }

    public void ShowPlayerManagement()
    {

        // With no profiles the list would be empty, so the create panel opens directly.
        if (SessionPlayerProfile.GetPlayerCount() == 0)
        {
            CreateNewPlayer();
        }
        else
        {
            ShowPlayers();
        }
    }
    
    GameObject GetSelectedPlayer()
    {
        foreach (Transform child in PlayerEntryContainer.transform) {
            if (child.gameObject.activeSelf && child.GetComponent<Toggle> ().isOn) {
                return child.gameObject;
            }
        }
        
        return null;
    }
    
    GameObject GetEntry(string name)
    {
        foreach (Transform child in PlayerEntryContainer.transform) {
            if (child.gameObject.activeSelf && child.GetComponentInChildren<Text>().text.Equals (name)) {
                return child.gameObject;
            }
        }

        return null;
    }

    string GetSelectedUserName()
    {
        if (SelectedPlayerButton == null)
        {
            return "<NO-PLAYER>";
        }
        return SelectedPlayerButton.GetComponentInChildren<Text>().text;
    }
    
    public void PlayerButtonSelected(bool selected)
    {
        // The flag is ignored: a toggle group fires for the toggle turning off as well as the one
        // turning on, so the list is rescanned for whichever toggle is on.
        SelectedPlayerButton = GetSelectedPlayer ();
        bool activeButton = SelectedPlayerButton != null; 

        ButtonPlay.gameObject.GetComponent<Button>().interactable = activeButton;        
        ButtonDelete.gameObject.GetComponent<Button>().interactable = activeButton;
    }      

    public bool PlayerExists(string PlayerName) {
        return SessionPlayerProfile.PlayerExists(PlayerName);
    }

    //"PlayAs" button
    public void PlayAsActiveUser() {

        Debug.Log ("Set active user: " + SessionPlayerProfile.active.id);
        // Re-reading the profile from disk discards unsaved in-memory changes and reapplies its
        // window and music settings.
        SessionPlayerProfile.SetActivePlayer(SessionPlayerProfile.active.id);

        // any stored scene in player profile ?
        if (SessionPlayerProfile.active.scene == Scene.Logo)
        {
            // A saved scene of Scene.Logo means none was stored, so the story starts from its
            // first scene.
            StoryController.SetFirstScene();
            SceneManager.GotoScene(SessionPlayerProfile.DEFAULT_SCENE);
        }
        else
        {
            Debug.Log(string.Format("Saved player scene: {0}. Subtype: {1}", SessionPlayerProfile.active.scene, SessionPlayerProfile.active.lastSceneSubtypeRequested));
            // The saved subtype, -1 for none, is handed to the loader of the saved scene before
            // switching. Other scenes open without a request.
            switch (SessionPlayerProfile.active.scene)
            {
                case Scene.Story:
                    StoryController.RequestedSceneGroup = SessionPlayerProfile.active.lastSceneSubtypeRequested;
                    break;
                case Scene.Half:
                    HalfLoader.RequestedLevel = SessionPlayerProfile.active.lastSceneSubtypeRequested;
                    break;
                case Scene.BoxPuzzle:
                    PuzzleManager.RequestedLevel = SessionPlayerProfile.active.lastSceneSubtypeRequested;
                    break;
                case Scene.HO:
                    SessionsHOLoader.RequestedLevel = SessionPlayerProfile.active.lastSceneSubtypeRequested;
                    break;
            }
            
            SceneManager.GotoScene(SessionPlayerProfile.active.scene);
        }
    }
    #endregion PLAYERS LIST
    
    public bool IsPlayerActive()
    {
        return SessionPlayerProfile.GetPlayerCount() > 0 && SessionPlayerProfile.active != null;
    }

    public string GetDefaultPlayerName()
    {
        // Tries the localized prefix followed by 1 to 100 and returns the first unused name; for
        // example, prefix P with P1 and P2 taken gives P3. Returns empty if all hundred exist.
        string defaultPlayerName = MiscStrings.Get("player");
        for (int i = 1; i <= 100; i++)
        {
            string playerTemplate = string.Format("{0}{1}", defaultPlayerName, i);
            if (!PlayerExists(playerTemplate))
            {
                return playerTemplate;
            }
        }
        return "";
    }
}
