/*
 * Builds the bar of context-help icons: one hover entry per help type, shown only when the board
 * holds the matching object, plus show and hide controls whose state is saved in the player's
 * profile. BuildLayout hides everything, sorts the inspector entries into enum order and creates
 * each hover entry once. It then picks each hint, decides from board queries which entries to show
 * and finally opens or closes the bar as the profile says. ShowBar and OnShowContextHelper toggle
 * the bar later, and ShowWelcomeMessage adds a blinking arrow.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SO;
using DG.Tweening;

public class ContextHelper : MonoBehaviour {
	public SessionBoard board;

	public GameObject basePrefab;

	public GameObject toggleShow;
	public GameObject buttonShow;
	public GameObject buttonHide;
	public GameObject hintMessage;
	public GameObject welcomeMessage;
	public GameObject imgArrow;

	public enum ContextHelpType {
		CAT_AVATAR,
		FISH,
		CRATE,
		GRASS,
		LEAVES,
		MAGNET,
		REPELLER,
		ABSORBABLE,
		WATER,
		KEY,
		DOOR,
		MOON,
		ROYAL_JUMPER,
		ROYAL_JUMPER_TARGET,
		STAR,
		REPAIR_ROBOT,
		REPAIR_ROBOT_TARGET,
		STRIPE,
		BOSS_BOMB,
		ELECTRIC_FLOW,
		LOCKED,
		BREAKABLE_WALL,
		BUTTON,
		BUTTON_DORMANT,
		GLOBE_FISH_3,
		GLOBE_FISH_4,
		TELEPORT_SOURCE,
		TELEPORT_DESTINATION,
		GLOBE_FISH_1,
		REPAIR_ROBOT_ON_STRIPE
	}

	[System.Serializable]
	public class ContextEntry {
		[SerializeField] public ContextHelpType type;
		[SerializeField] public Image icon;
		[SerializeField] public GameObject hintMessage;
		/// <summary>
		/// Optional hint used while the board is in battle; when it is null, hintMessage is used.
		/// </summary>
		[SerializeField] public GameObject hintMessageExt;
		[SerializeField] public ShapeType	linkedShape;
		[SerializeField] public BackgroundTileType	linkedBackground;

		[HideInInspector] public GameObject	hoverEntry;
	}

	public ContextEntry[] entries;

	/// <summary>
	/// entries sorted into ContextHelpType order and filled once; the repair robot entry is looked
	/// up by its type below.
	/// </summary>
	List<ContextEntry> orderedEntries = new List<ContextEntry>();
	
	void Start() {
	}

	public void BuildLayout() {
		HideAll();

		// Sorting runs only on the first call. A type with several entries keeps only the first,
		// and a type with none is skipped, so the list can be shorter than the enum.
		if(orderedEntries.Count == 0) {
			ContextHelpType[] types = (ContextHelpType[])System.Enum.GetValues(typeof(ContextHelpType));
			foreach(ContextHelpType cht in types) {
				foreach(ContextEntry ce in entries) {
					if(ce.type == cht) {
						orderedEntries.Add(ce);
						break;
					}
				}
			}
		}		
				
		foreach(ContextEntry ce in orderedEntries) {
			if(ce.hoverEntry == null) {
				// Each hint is pinned to a point 2 units above the bar's position.
				ce.hoverEntry = Instantiate(basePrefab, transform);
				ce.hoverEntry.GetComponent<Image>().sprite = ce.icon.sprite;
				ce.hoverEntry.GetComponent<ContextHelpEntryHover>().forceMessagePosition = true;
				ce.hoverEntry.GetComponent<ContextHelpEntryHover>().forceMessagePositionX = this.gameObject.transform.position.x;
				ce.hoverEntry.GetComponent<ContextHelpEntryHover>().forceMessagePositionY = this.gameObject.transform.position.y+2;
				ce.hoverEntry.GetComponent<ContextHelpEntryHover>().oracle = board.analyzer.oracle;
			}

			// The hint is chosen again on every call, so entering or leaving battle swaps it at
			// the next rebuild.
			if (board.IsInBattle() && ce.hintMessageExt != null)
			{
				ce.hoverEntry.GetComponent<ContextHelpEntryHover>().hint = ce.hintMessageExt;
			}
			else {
				ce.hoverEntry.GetComponent<ContextHelpEntryHover>().hint = ce.hintMessage;
			}
			
			// Every entry starts hidden and is shown only by one of the checks below, based on
			// what the board holds now.
			ce.hoverEntry.SetActive(false);

			// These four types use their own board queries instead of the linked shape or
			// background.
			if (ce.type == ContextHelpType.LEAVES && board.GetAnyLeaf() != null) {
				ce.hoverEntry.SetActive(true);
			}
			else if (ce.type == ContextHelpType.STAR && board.GetAnyStar() != null) {
				ce.hoverEntry.SetActive(true);
			}
			else if (ce.type == ContextHelpType.LOCKED && (board.GetAnyRegularNonFallable() != null)) {
				ce.hoverEntry.SetActive(true);
			}
			else if (ce.type == ContextHelpType.BREAKABLE_WALL && board.layout.WallBreakable.Count > 0) {
				ce.hoverEntry.SetActive(true);
			}
			else if (ce.type == ContextHelpType.REPAIR_ROBOT_ON_STRIPE) { //check for active repair robot on stripe
				if (board.layout.RoyalTurnip.Count > 0 && board.layout.StripeSource.Count > 0)
				{
					List<GameObject> go = board.GetAllShapes(ShapeType.RoyalTurnip);
					bool hasActiveRobot = false;
					foreach (GameObject g in go)
					{
						int r = g.GetComponent<Shape>().Row;
						int c = g.GetComponent<Shape>().Column;

						if (board.IsStripe(r, c))
						{
							hasActiveRobot = true;
							break;
						}
					}

					ContextEntry robotEntry = orderedEntries.Find(e => e.type == ContextHelpType.REPAIR_ROBOT);
					if (hasActiveRobot)
					{
						ce.hoverEntry.SetActive(true);
						if (robotEntry != null && robotEntry.hoverEntry != null)
						{
							robotEntry.hoverEntry.SetActive(false);
						}
					}
					else if (robotEntry != null && robotEntry.hoverEntry != null)
					{
						robotEntry.hoverEntry.SetActive(true);
					}
				}
			}
			else if (ce.type != ContextHelpType.REPAIR_ROBOT || board.layout.RoyalTurnip.Count <= 0 || board.layout.StripeSource.Count <= 0) {
				// A linked value of 0 skips that test, so an entry that sets only linkedShape
				// depends on shapes alone.
				bool existsBackground = ce.linkedBackground != 0 && board.GetAnyBackground(ce.linkedBackground) != null;
				bool existsShape = ce.linkedShape != 0 && board.GetAnyShape(ce.linkedShape) != null;

				if (existsBackground || existsShape) {
					ce.hoverEntry.SetActive(true);
				}
			}			
		} // end foreach

		// With no profile, or on an academy level, the bar stays hidden from the HideAll above.
		if (SessionPlayerProfile.active != null && !board.analyzer.oracle.IsAcademyLevel()) {
			ShowBar(SessionPlayerProfile.active.m3Config.contextHelp, SessionPlayerProfile.active.m3Config.enableContextHelp);
		}
	}

	/// <summary>
	/// Applies the toggle's new value and saves it as the player's choice, so later BuildLayout
	/// calls restore it.
	/// </summary>
	public void OnShowContextHelper(bool value) {
		ShowBar(value, SessionPlayerProfile.active.m3Config.enableContextHelp);
		if (SessionPlayerProfile.active != null) {
			SessionPlayerProfile.active.m3Config.contextHelp = value;
			SessionPlayerProfile.WriteActivePlayer();
		}
	}

	public void HideAll() {
		gameObject.SetActive(false);

		toggleShow.SetActive(false);
		buttonShow.SetActive(false);
		buttonHide.SetActive(false);
		hintMessage.SetActive(false);
		welcomeMessage.SetActive(false);
		imgArrow.SetActive(false);
	}

	public void ShowBar(bool show, bool contextHelpEnabled) {
		// When enableContextHelp is off, everything is hidden whatever show says.
		if(!contextHelpEnabled) {
			HideAll();
			return;
		}

		// Shown, the bar replaces the show button and the hide button appears a frame later.
		// Hidden, only the show button stays. Hints, the welcome message and the arrow close
		// either way.
		if(show) {
			gameObject.SetActive(true);
			buttonShow.SetActive(false);

			StartCoroutine(ActivateHideButton());
		} else {
			gameObject.SetActive(false);
			buttonShow.SetActive(true);
			buttonHide.SetActive(false);
		}

		hintMessage.SetActive(false);
		welcomeMessage.SetActive(false);
		imgArrow.SetActive(false);
	}

	public IEnumerator ActivateHideButton() {
		// Waiting to the end of the frame lets the bar be measured after it has been enabled.
		yield return new WaitForEndOfFrame();
		// Puts the hide button just right of the bar, at half of both widths plus 5; widths of 300
		// and 40 give an offset of 175.
		buttonHide.GetComponent<RectTransform>().localPosition = GetComponent<RectTransform>().localPosition + new Vector3((GetComponent<RectTransform>().sizeDelta.x + buttonHide.GetComponent<RectTransform>().sizeDelta.x) * 0.5f + 5, 0f, 0f);
		buttonHide.SetActive(true);
	}

	public void ShowWelcomeMessage() {
		
		welcomeMessage.SetActive(true);

		imgArrow.GetComponent<Image>().color = Color.white;
		// DOKill stops any earlier blink so repeated calls do not pile up tweens; the instant fade
		// resets alpha to 1 before the endless 0.5 s yoyo between opaque and clear.
		imgArrow.GetComponent<Image>().DOKill();
		imgArrow.GetComponent<Image>().DOFade(1, 0);
		imgArrow.GetComponent<Image>().DOFade(0, 0.5f).SetLoops(-1, LoopType.Yoyo);
		imgArrow.SetActive(true);
	}
}
