/*
 * Runs a queued character dialogue: callers add messages, then Show plays them one at a time
 * through a typewriter, swapping the speaker portrait and title for each. A message with a
 * question opens the answer picker, and the loot box if it carries loot, once its text has
 * finished typing. The click handler then inserts the matching reply right after the question,
 * applies any reward and score, and moves on. Once Show has run, CurrentMessage points one past
 * the message on screen; Skip, ClickedAnswerCoroutine and the reply insertion all rely on this.
 * When the queue runs out, the popup hides itself and invokes OnDone.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using DG.Tweening;
public class PopupText : MonoBehaviour
{
    /// <summary>
    /// Speaker portraits, indexed by the numeric value of DialogCharacter. Each one's GameObject
    /// name doubles as the title shown for that speaker.
    /// </summary>
    public GameObject[] CharacterObjects;
    public TMP_Text TitleLabel;
    public GameObject TextMeshTypeWriter;
    public GameObject ButtonContinue;
    public GameObject ButtonSkip;
    public Answers AnswersPicker;
    public LootBox Loot;

    private TypewriterText typewriter;
    /// <summary>
    /// Filled once in Awake from CharacterObjects, so its keys are exactly 0 to
    /// CharacterObjects.Length - 1.
    /// </summary>
    private readonly Dictionary<int, string> CharacterNames = new Dictionary<int, string>();
    private readonly List<DialogMessage> DialogLines = new List<DialogMessage>();
    /// <summary>
    /// Index of the next message to show. After ShowNextMessage runs, the message on screen is at
    /// CurrentMessage - 1.
    /// </summary>
    private int CurrentMessage;
    /// <summary>
    /// Outcome and choice of the latest answer, handed to AnswersPicker.Deactivate when the picker
    /// is hidden. ClickedAnswerCoroutine sets both before it hides the picker.
    /// </summary>
    private bool LastAnswerOK = true;
    private int LastAnswerIndex;
    public TMP_Text LastRewardText;
    private SoundManager soundManager;

    /// <summary>
    /// All portraits start hidden so SetCharacter can treat the first active one as the current
    /// speaker. The SoundManager is looked up once here, and PlaySound depends on one being in the
    /// scene.
    /// </summary>
    private void Awake()
    {
        typewriter = TextMeshTypeWriter.GetComponent<TypewriterText>();
        for (int i = 0; i < CharacterObjects.Length; i++)
        {
            var o = CharacterObjects[i];
            CharacterNames[i] = o.name;
            o.SetActive(false);
        }

        LastRewardText.gameObject.SetActive(false);

        soundManager = (SoundManager)FindObjectOfType(typeof(SoundManager));
    }

    /// <summary>
    /// Clears all messages.
    /// </summary>
    public void ClearMessages()
    {
        DialogLines.Clear();
    }

    /// <summary>
    /// Returns the most recently queued message, which is not necessarily the one on screen, or
    /// null when nothing is queued.
    /// </summary>
    public DialogMessage getLastMessage()
    {
        if (DialogLines.Count == 0)
        {
            return null;
        }
        return DialogLines[DialogLines.Count - 1];
    }

    /// <summary>
    /// Adds a message to the popup. 
    /// It is displayed only when Show() is called.
    /// </summary>
    public void AddMessage(string msg)
    {
        DialogLines.Add(new DialogMessage(msg));
    }

    public void AddMessage(DialogCharacter character, string msg)
    {
        AddMessage(character, msg, null, LootAction.NONE);
    }

    public void AddMessage(DialogCharacter character, string msg, DialogQuestion question, LootAction loot)
    {
        DialogLines.Add(new DialogMessage(character, msg, question, loot));
    }

    /// <summary>
    /// Shows the first message and blocks any subsequent messages.
    /// </summary>
    public void Show()
    {
        // Restarting at 0 replays the whole queue from the top. An empty queue goes straight to
        // Finish, so the popup closes at once.
        gameObject.SetActive(true);
        CurrentMessage = 0;
        ShowNextMessage();
    }

    private string GetDialogCharacterName(DialogCharacter character)
    {
        // Throws for NONE or any value without a portrait, so callers must rule out NONE first, as
        // SetTitle does.
        return CharacterNames[(int)character];
    }

    private void SetCharacter(DialogCharacter character)
    {
        // Only the first active portrait counts as the current one. If it already matches, nothing
        // is toggled, so consecutive lines by the same speaker keep the portrait steady. NONE
        // hides the previous portrait and shows no new one.
        int prevCharacterIndex = -1;
        for (int i = 0; i < CharacterObjects.Length; i++)
        {
            if (CharacterObjects[i].activeSelf)
            {
                prevCharacterIndex = i;
                break;
            }
        }
        if (prevCharacterIndex == (int)character)
        {
            return;
        }

        if (prevCharacterIndex > -1)
        {
            CharacterObjects[prevCharacterIndex].SetActive(false);
        }
        if (character != DialogCharacter.NONE)
        {
            CharacterObjects[(int)character].SetActive(true);
        }
    }

    private void SetTitle(DialogCharacter character)
    {
        // The label and its parent object are shown or hidden together, and only when the label's
        // state actually changes.
        if (character != DialogCharacter.NONE)
        {
            TitleLabel.SetText(GetDialogCharacterName(character));
            if (!TitleLabel.gameObject.activeSelf)
            {
                TitleLabel.gameObject.SetActive(true);
                TitleLabel.gameObject.transform.parent.gameObject.SetActive(true);
            }
            return;
        }

        if (TitleLabel.gameObject.activeSelf)
        {
            TitleLabel.gameObject.SetActive(false);
            TitleLabel.gameObject.transform.parent.gameObject.SetActive(false);
        }
    }

    // hid the answer picker.
    // it does not change CurrentMessage index.
    private void HideAnswerPicker()
    {
        if (AnswersPicker.IsActive())
        {
            AnswersPicker.Deactivate(LastAnswerOK, LastAnswerIndex);
        }
    }

    // show the answer picker.
    // it does not change CurrentMessage index.
    private void ShowAnswerPicker(DialogQuestion question)
    {
        AnswersPicker.Answer1TextMesh.text = question.Answer1;
        AnswersPicker.Answer2TextMesh.text = question.Answer2;
        AnswersPicker.Answer3TextMesh.text = question.Answer3;
        AnswersPicker.Activate();
        PlaySound("ShowAnswerPicker");
    }

    // hide the loot box.
    // it does not change CurrentMessage index.
    private void HideLootBox()
    {
        if (Loot.IsActive())
        {
            Loot.Deactivate();
        }
    }

    // show the loot box.
    // it does not change CurrentMessage index.
    private void ShowLootBox(LootAction loot)
    {
        Loot.Activate(loot);
    }


    /// <summary>
    /// Shows the next message in the popup, or closes the popup after the last message.
    /// </summary>
    public void ShowNextMessage()
    {
        ShowNextMessage(true);
    }

    public void ShowNextMessage(bool WithTypewriterEffect)
    {
        // Any reward line from the previous answer is cleared before each message, so
        // ShowLastRewardText must run after this call for its text to stay visible.
        HideLastRewardText();
        
        if (CurrentMessage < DialogLines.Count)
        {
            var msg = DialogLines[CurrentMessage];
            SetCharacter(msg.Character);
            SetTitle(msg.Character);

            // Applied after SetTitle, so it overrides the speaker name while the speaker's
            // portrait stays shown.
            if (msg.Text.StartsWith("("))
            {
                // this message is an hint for the player...
                // don't show any character name, since it is in brackets.
                TitleLabel.SetText("...");
            }

            // Closes any picker or loot box left from a question and hides Continue until typing
            // finishes.
            HideLootBox();
            HideAnswerPicker();
            ButtonContinue.SetActive(false);
            // OnDone is replaced for every message, so only the current message's completion
            // action runs. Plain lines reveal Continue; questions open the answer picker (plus the
            // loot box if the message has loot) and hide Skip.
            if (!msg.HasQuestion())
            {
                ButtonSkip.SetActive(true);
                typewriter.OnDone = delegate()
                {
                    ButtonContinue.SetActive(true);
                };
            }
            else
            {
                ButtonSkip.SetActive(false);
                typewriter.OnDone = delegate ()
                {
                    ShowAnswerPicker(msg.Question);
                    if (msg.HasLoot())
                    {
                        ShowLootBox(msg.Loot);
                    }
                };
            }

            if (msg.HasSound())
            {
                PlaySound(msg.sound);
            }

            typewriter.ShowText(msg.Text);

            // Without the effect, the text is completed at once, right after ShowText starts it.
            if (!WithTypewriterEffect)
            {
                typewriter.ForceComplete();
            }

            // Advanced only after the message is shown, which is why ClickedAnswerCoroutine and
            // Skip read the displayed message at CurrentMessage - 1.
            CurrentMessage++;
        }
        else
        {
            Finish();
        }
    }

    /// <summary>
    /// Hides the popup before calling OnDone, so a handler that queues new messages and calls Show
    /// again reactivates it.
    /// </summary>
    private void Finish()
    {
        gameObject.SetActive(false);
        if (OnDone != null)
        {
            OnDone();
        }
    }

    /// <summary>
    ///  OnDone is an action that is invoked once the popup is done.
    /// </summary>
    public delegate void OnDoneAction();
    /// <summary>
    /// Starts as an empty delegate, so Finish has something to call even when no handler is
    /// registered. Assigning a handler replaces this one rather than adding to it.
    /// </summary>
    public OnDoneAction OnDone = delegate () { };

    /// <summary>
    /// Inserting at CurrentMessage places the reply directly after the question on screen, so the
    /// next ShowNextMessage shows it. The reply has no question, so the dialogue continues past the
    /// question instead of asking it again.
    /// </summary>
    private void LoadMessageForWrongAnswer(DialogMessage msg)
    {
        DialogLines.Insert(
               CurrentMessage,
               new DialogMessage(msg.Character, msg.Question.ReplyAfterWrongAnswer));
    }
    private void LoadMessageForCorrectAnswer(DialogMessage msg)
    {
        DialogLines.Insert(
               CurrentMessage,
               new DialogMessage(msg.Character, msg.Question.ReplyAfterCorrectAnswer));
    }

    private void AwardLoot(LootAction loot)
    {
        SessionPlayerProfile.active.AwardLoot(loot);
    }
    public void ClickedAnswer(int PickedAnswerIndex)
    {
        StartCoroutine(ClickedAnswerCoroutine(PickedAnswerIndex));
    }
    public IEnumerator ClickedAnswerCoroutine(int PickedAnswerIndex)
    {
        // The question is the message currently on screen, one before CurrentMessage.
        int LastMessageIndex = CurrentMessage - 1;
        DialogMessage msg = DialogLines[LastMessageIndex];
        LastAnswerIndex = PickedAnswerIndex;
        // Wrong answer: the flag is set before HideAnswerPicker so the picker is closed with this
        // result. A one-second pause comes before the reply is shown.
        if (!msg.Question.IsCorrectAnswer(PickedAnswerIndex))
        {
            // Wrong Answer
            LastAnswerOK = false;
            LoadMessageForWrongAnswer(msg);
            PlaySound("WrongAnswer");
            HideAnswerPicker();
            HideLootBox();
            yield return new WaitForSeconds(1.0f);
            ShowNextMessage();
        }
        else
        {
            // Correct Answer
            LastAnswerOK = true;
            // Loot is awarded before the reward line is built, so the active profile's stats already
            // include the improvement that ShowLastRewardText subtracts back out.
            if (msg.Loot != LootAction.NONE)
            {
                AwardLoot(msg.Loot);
            }
            LoadMessageForCorrectAnswer(msg);
            PlaySound("CorrectAnswer");
            SessionPlayerProfile.active.score += 1000;
            SessionPlayerProfile.WriteActivePlayer();
            HideAnswerPicker();
            HideLootBox();
            yield return new WaitForSeconds(1.0f);
            ShowNextMessage();
            // Must come after ShowNextMessage, because that call clears the reward text.
            if (msg.Loot != LootAction.NONE)
            {
                ShowLastRewardText(msg.Loot);
            }
        }
    }

    /// <summary>
    /// Matching is exact and case-sensitive; any other name, including a capitalised one, gives
    /// NONE.
    /// </summary>
    public DialogCharacter GetDialogCharacter(string name)
    {
        switch (name)
        {
            case "madison":
                return DialogCharacter.MADISON;
            case "arkadiusz":
                return DialogCharacter.ARKADIUSZ;
            case "avril":
                return DialogCharacter.AVRIL;
            case "jake":
                return DialogCharacter.JAKE;
            case "lewis":
                return DialogCharacter.LEWIS;
            case "medussa":
                return DialogCharacter.MEDUSSA;
            case "thelma":
                return DialogCharacter.THELMA;
        }
        return DialogCharacter.NONE;
    }

    /// <summary>
    /// Forces the completion of the current message.
    /// If the current message is already complete, move to the next message.
    /// </summary>
    public void ForceComplete()
    {
        // A visible Continue means the current plain line has finished typing, so a tap advances
        // to the next message; otherwise the tap finishes the typing.
        if (ButtonContinue.activeSelf)
        {
            ShowNextMessage();
        }
        else
        {
            typewriter.ForceComplete();
        }
    }

    /// <summary>
    /// Skips ahead to the next question, or closes the popup if none is left.
    /// Besides closing the popup, any registered delegates are still called.
    /// </summary>
    public void Skip()
    {
        // Does nothing while an answer is pending or its result is showing, or while the message
        // on screen is a question. Otherwise it jumps to the next queued question and shows it
        // without the typewriter. If no question is left, the remaining lines are dropped and the
        // popup closes. Example: queue [a, b, Q, c] with a on screen (CurrentMessage 1) jumps to Q
        // at index 2; with c on screen, it finishes.
        if (AnswersPicker.IsActive() || 
            Loot.IsActive() ||
            AnswersPicker.ImageCorrect.activeSelf ||
            AnswersPicker.ImageWrong.activeSelf)
        {
            return;
        }
        if (CurrentMessage - 1 >= 0 && CurrentMessage - 1 < DialogLines.Count)
        {
            if (DialogLines[CurrentMessage - 1].HasQuestion())
            {
                return;
            }
        }
        for (int i = CurrentMessage; i < DialogLines.Count; i++)
        {
            if (DialogLines[i].HasQuestion())
            {
                CurrentMessage = i;
                ShowNextMessage(false);
                return;
            }
        }
        Finish();
    }

    public void GotoMainMenu()
    {
        SceneManager.GotoMainMenu();
    }

    private void HideLastRewardText()
    {
        // Only acts while the text is visible: it empties the text, hides it and stops tweens on
        // its transform.
        if (LastRewardText.gameObject.activeSelf)
        {
            LastRewardText.text = "";
            LastRewardText.gameObject.SetActive(false);
            LastRewardText.gameObject.transform.DOKill();
        }
    }
    private void ShowLastRewardText(LootAction loot)
    {
        // The line reads "caption: before >> after", with after tinted green through TextMesh Pro
        // rich text. before is the current stat minus its last improvement; for example, HP 120
        // with an improvement of 20 shows 100 >> 120. Loot without a case here keeps an empty
        // caption and shows 0 >> 10.
        string target = "";
        int before = 0;
        int after = 10;
        switch (loot)
        {
            case LootAction.HP:
                target = MiscStrings.Get("powerup-hp-caption");
                before = SessionPlayerProfile.active.battle_energy - SessionPlayerProfile.PlayerProfile.M3BattleHP_Improvement;
                after = SessionPlayerProfile.active.battle_energy;
                break;
            case LootAction.ATTACK:
                target = MiscStrings.Get("powerup-attack-caption");
                before = SessionPlayerProfile.active.battle_attack - SessionPlayerProfile.PlayerProfile.M3BattleAttack_Improvement;
                after = SessionPlayerProfile.active.battle_attack;
                break;
            case LootAction.POWERUP:
                target = MiscStrings.Get("powerup-loading-speed-caption");
                before = SessionPlayerProfile.active.battle_power_rate - SessionPlayerProfile.PlayerProfile.M3PowerUpLoadingSpeed_Improvement;
                after = SessionPlayerProfile.active.battle_power_rate;
                break;
        }
        LastRewardText.text = string.Format("<b>{0}</b>: {1} >> <#00FF29>{2}</color>", target, before, after);
        LastRewardText.DOKill();

        // Alpha is set to zero instantly, then the line fades in over half a second. The DOKill
        // above first stops any earlier fade.
        LastRewardText.DOFade(0, 0);
        LastRewardText.gameObject.SetActive(true);
        LastRewardText.DOFade(1.0f, 0.5f);
    }
    private void PlaySound(string name)
    {
        soundManager.PlaySound(name);
    }
}
