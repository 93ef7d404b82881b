/*
 * Runs the hideout store screen. Hajimete resets every panel, lays out the item images, loads
 * owned items from the active profile, shows them and opens the buy panel while anything is still
 * unowned. BuyItem reveals the bought item's linked objects with a fade and particles, records it,
 * deducts its cost and saves the profile. Owned items are kept in playerItems, which drives button
 * states and the all-purchased check. QuitYes saves where the active icons sit before changing
 * scene, and PositionItems reapplies those saved positions on entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Effekseer;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StoreItems : MonoBehaviour
{
	public enum Item
	{
		GRAMA,
		ARBUSTOS,
		BALON,
		BED,
		ESTAMBRE,
		ENREDADERA,
		FISH,
		GNOMO,
		LAMPARA,
		BED2,
		FUENTE,
		PLANTA1,
		PLANTA2,
		PLANTA3,
		MILK,
		RABBIT,
		MESA,
		TIENDA,
		TREN,
		SOMBRILLA,
		CUADRO
	}
	[Serializable]
	public class ItemLinkedResources
	{
		public Item item;
		public GameObject[] resources;
	}

    /// <summary>
    /// Each entry must carry both a StoreButton and a Button component, because ShowBuyPanel reads
    /// and sets both on every entry.
    /// </summary>
    public GameObject[] buyButtons;
    /// <summary>
    /// Index 0 is the default background that ActivateIcons always turns on; the other backgrounds
    /// replace it when an item linked to them is owned.
    /// </summary>
    public Image[] backgrounds;
    public Image[] icons;
    public GameObject buyPanel;
    public GameObject showBuyPanelButton;
    public GameObject quitButton;
    public Text coinsText;
    public GameObject gotParticlesPrefab;
    public GameObject statusMessage;
    public GameObject quitConfirmWindow;
    public GameObject msgWelcome;
    public GameObject msgRepositioning;
    public GameObject imgBuyButtonArrow;
    public GameObject msgAllPurchased;
    public GameObject overlay;

    public ScrollRect scroll;
    public GameObject buttonNextItem;
    public GameObject buttonPreviousItem;

    public AudioSource purchaseSound;
    public AudioSource allPurchasedSound;

    public ItemLinkedResources[] itemResources; 
    //relaciona los items y sus resursos: player, sprites, background...

    private int coins;
    /// <summary>
    /// Kept so a new status message can kill the previous sequence before it finishes.
    /// </summary>
    private Sequence statusMessageSeq;

    private List<Item> playerItems = new List<Item>();  // ALMACENO LOS ITEMS DEL JUGADOR

    private const float scrollOffset = 0.0625f;  // USED BY THE NEXT AND PREVIOUS BUTTONS

    /// <summary>
    /// Order matters: PositionItems also restores saved positions, and icons must be laid out
    /// before ActivateIcons shows the owned ones; the overlay covers the screen while this runs.
    /// </summary>
    public void Hajimete()  //--------------------------------------------------------  Hajimete
    {
        SessionsAudioManager.PlayNewMusic("hideout");
	    overlay.SetActive(true);
	    DeactivateAll();
	    PositionItems();
	    LoadPlayerItems();
	    ActivateIcons();
	    UpdateCoins(GetPlayerCoins());
	    HideWelcomeMessage();
        if (playerItems.Count == 0)
        {
            ShowWelcomeMessage();
        }
	    overlay.SetActive(false);
        // playerItems holds each item at most once: it is filled by a single pass over the enum,
        // and owned items have no active buy button. So a count below the number of enum values
        // means something is still for sale.
        if (playerItems.Count < Enum.GetNames(typeof(Item)).Length)  // SI NO TIENE TODOS LOS ITEMS
        {
            ShowBuyPanel();
        }
    }

    private void DeactivateAll()  // -------------------------------------------------- DeactivateAll
    {
	    // When Hajimete calls this, playerItems still holds whatever the previous load left in it,
	    // so the show-panel button is decided again by the later HideBuyPanel and ShowBuyPanel
	    // calls.
	    HideBuyPanel();
	    DeactivateAllIcons();
	    DeactivateAllBackgrounds();
	    HideStatusMessage();
	    quitConfirmWindow.SetActive(false);
	    msgAllPurchased.SetActive(false);
	    msgRepositioning.SetActive(false);
    }

    private void DeactivateAllIcons()  // --------------------------------------------- DeactivateAllIcons
    {
	    foreach (var o in icons)
		    o.gameObject.SetActive(false);
    }

    private void DeactivateAllBackgrounds()  // --------------------------------------- DeactivateAllBackgrounds
    {
	    foreach (var o in backgrounds)
		    o.gameObject.SetActive(false);
    }

    private void ActivateIcons()  // -------------------------------------------------- ActivateIcons
    {
        // Reveal switches off every background before showing an owned one, so the default stays
        // only if no owned item links a background; with several, the last owned one in enum order
        // stays visible.
        backgrounds[0].gameObject.SetActive(true);  // ALWAYS ACTIVATE SUNNY DAY

        foreach (Item item in Enum.GetValues(typeof(Item)))
        {
            if (PlayerHasItem(item))
            {
                Reveal(item);
            }
        }
    }

    private bool PlayerHasItem(Item item)  // ------------------------------------------ PlayerHasItem  
    {
        return playerItems.Contains(item);
    }

    private int GetPlayerCoins()  // -------------------------------------------------- GetPlayerCoins  
    {
	    // With no active profile the player is treated as having zero coins.
	    return SessionPlayerProfile.active == null ? 0 : SessionPlayerProfile.active.coins;
    }

    private void LoadPlayerItems()  // ------------------------------------------------ LoadPlayerItems  
    {
        playerItems.Clear();
        if (SessionPlayerProfile.active != null)
        {
            foreach (Item item in Enum.GetValues(typeof(Item)))
            {
                if (SessionPlayerProfile.active.HasStoreItem(item))
                {
                    playerItems.Add(item);
                }
            }
        }
    }

    public void ShowBuyPanel()  // ---------------------------------------------------- ShowBuyPanel
    {
	    quitConfirmWindow.SetActive(false);
	    msgRepositioning.SetActive(false);

        foreach (var o in buyButtons)
        {
            StoreButton storeButton = o.GetComponent<StoreButton>();
            // The flag is true when the item is already owned, and an owned item's button is
            // hidden at the end of the loop.
            bool duplicated = PlayerHasItem(storeButton.item);
            storeButton.imageOK.SetActive(duplicated);  // Mostrar la marca que indica que ya se poseía

		    storeButton.costText.text = $"{storeButton.cost}";
		    bool enoughCoins = SessionPlayerProfile.active.coins >= storeButton.cost;
		    storeButton.costText.color = enoughCoins ? Color.white : Color.red;

		    bool dependenciesOk = true;
		    // Dependencies are checked only for unowned items; one missing dependency is enough to
		    // block the purchase.
		    if (!duplicated && storeButton.dependencies != null && storeButton.dependencies.Length > 0)
		    {
			    foreach (var item in storeButton.dependencies)
				    if (!PlayerHasItem(item))
				    {
					    dependenciesOk = false;
					    break;
				    }
		    }

		    o.GetComponent<StoreButton>().ShowCostText(!duplicated);

            // A purchase needs all three checks. For example, with a cost of 50 and 40 coins, the
            // price shows in red and the button cannot be pressed even when its dependencies are
            // owned.
            o.GetComponent<Button>().interactable = 
			    !duplicated && dependenciesOk && enoughCoins;

		    o.GetComponent<StoreButton>().enoughCoins = enoughCoins;
		    o.GetComponent<StoreButton>().hasDependencies = dependenciesOk;

		    o.SetActive(!duplicated);
	    }
	    buyPanel.SetActive(true);
	    showBuyPanelButton.SetActive(false);

        buttonNextItem.SetActive(true);
        buttonPreviousItem.SetActive(true);
    }

    public void HideBuyPanel()  // ---------------------------------------------------- HideBuyPanel
    {
        buyPanel.SetActive(false);
        if (playerItems.Count < Enum.GetNames(typeof(Item)).Length)  // SI NO TIENE TODOS LOS ITEMS
        {
            showBuyPanelButton.SetActive(true);
        }
	    buttonNextItem.SetActive(false);
	    buttonPreviousItem.SetActive(false);
        msgWelcome.SetActive(false);
        imgBuyButtonArrow.SetActive(false);
    }

    /// <summary>
    /// The steps run in order: show the item, record it, deduct the cost, save the profile, then
    /// close the panel. HideBuyPanel runs after PlayerGotItem so the show-panel button sees the
    /// updated count.
    /// </summary>
    public void BuyItem(GameObject button)  // ---------------------------------------- BuyItem
    {
        StoreButton storeButton = button.GetComponent<StoreButton>();
        // This must be worked out before PlayerGotItem adds the item to the profile, or
        // AnyRepositionablePurchased would always find it. As written, the repositioning hint
        // appears only for the first repositionable item bought.
        bool anyRepositionable = IsRepositionable(storeButton.item) && !AnyRepositionablePurchased();

        RevealFirstTime(storeButton.item);
        
        PlayerGotItem(storeButton.item);

        // A negative delta subtracts the cost from both the field and the profile.
        UpdateCoins(-storeButton.cost);

        if (SessionPlayerProfile.active != null)
        {
            SessionPlayerProfile.WriteActivePlayer();
        }
        HideBuyPanel();

        if (anyRepositionable)
        {
            ShowMessageRepositioning();
        }
	}

    private bool IsBackground(GameObject obj)  // --------------------------------- IsBackground
    {
        foreach (var bg in backgrounds)
        {
            // Compares object references, so only the exact GameObjects listed in backgrounds
            // count.
            if (bg.gameObject == obj)
            {
                return true;
            }
        }
        return false;
    }

    private GameObject[] GetResources(Item item)  // ---------------------------------- GetResources
    {
		// Uses the first entry for the item; a later duplicate entry is never read.
		foreach (var itemResource in itemResources)
			if (itemResource.item == item)
				return itemResource.resources;
		return null;
	}

    private void RevealFirstTime(Item item)  // --------------------------------------- RevealFirstTime
    {
        GameObject[] resources = GetResources(item);
		foreach (var resource in resources)
		{
            if (IsBackground(resource))
            {
                DeactivateAllBackgrounds();
                resource.SetActive(true);
                // Particles are shown for a background only when it is the item's only linked
                // object; otherwise the other objects spawn their own particles.
                if (resources.Length == 1)
				{
                    ShowGotParticles(resource.transform.position.x, resource.transform.position.y);
                }
			}
			else
			{
                // Alpha is set to zero before the object is enabled, so it fades in over 1.5
                // seconds instead of showing at full opacity first.
                resource.GetComponent<Image>().DOFade(0, 0); 
				resource.SetActive(true);
                resource.GetComponent<Image>().DOFade(1, 1.5f);

                float particlesOffsetX = 0;
                float particlesOffsetY = 0;
                ShowGotParticles(resource.transform.position.x + particlesOffsetX, resource.transform.position.y + particlesOffsetY);
            }
        }
        // The description appears at world position (0, 0), rising from one unit below.
        ShowStatusMessage(0, 0, StoreButton.GetDescription(item));
		StoreButton.ApplyStatusUpdate(item);
    }

    /// <summary>
    /// Same switching as RevealFirstTime but with no fade, particles or message, for items that
    /// were already owned when the screen opened.
    /// </summary>
    private void Reveal(Item item)  // ------------------------------------------------ Reveal
    {
        GameObject[] resources = GetResources(item);
		foreach (var resource in resources)
		{
            if (IsBackground(resource))
            {
                DeactivateAllBackgrounds();
            }
			resource.SetActive(true);
        }
    }

    private void PlayerGotItem(Item item)  // ----------------------------------------- PlayerGotItem
    {
        playerItems.Add(item);  // AÑADIR EL ITEM COMPRADO A LA LISTA DE ITEMS DEL PLAYER

        if (SessionPlayerProfile.active != null)
        {
            SessionPlayerProfile.active.SetGotStoreItem(item);

            // Volumes are taken from the profile settings only when a profile exists; otherwise
            // the sources keep their current volume.
            purchaseSound.volume = SessionPlayerProfile.active.globalConfig.SoundVolume;
            allPurchasedSound.volume = SessionPlayerProfile.active.globalConfig.SoundVolume;
        }

        // SI YA ESTÁ COMPLETO, MOSTRAR MENSAJE PARA INDICAR QUE YA SE HAN COMPRADO TODOS LOS ITEMS
        if (playerItems.Count >= Enum.GetNames(typeof(Item)).Length)  // SI YA TIENE TODOS LOS ITEMS
        {
            ShowAllPurchasedMessage();
            allPurchasedSound.Play();
        }
        else  // EN EL CASO NORMAL, REPRODUCIR UN SONIDO
        {
            purchaseSound.Play();
        }
    }

    private void PositionItems()  // -------------------------------------------------- PositionItems
    {
	    // Backgrounds take sibling indices 0 up to their count minus one, so they draw behind
	    // every icon.
	    int currentIndex = 0;
		for (int i = 0; i < backgrounds.Length; i++)
        {
            backgrounds[i].transform.SetSiblingIndex(currentIndex);
            currentIndex++;
        }

		for (int i = 0; i < icons.Length; i++)
		{
			int iLink = i;

			Image currentImage = icons[iLink];

			// The sprite name holds layout data separated by commas: the second field is the draw
			// order, and the third holds width, height, x and y separated by spaces. A field that
			// fails to parse becomes 0.
			string[] vars = currentImage.sprite.name.Split(',');
			int.TryParse(vars[1], out int order);
			string[] parts = vars[2].Split(' ');
			int.TryParse(parts[0], out int w);
			int.TryParse(parts[1], out int h);
			int.TryParse(parts[2], out int x);
			int.TryParse(parts[3], out int y);
            
            float artScale = 1;
            float artStartPosX = -800;   // to keep editor view
            float artStartPosY = -450;

            Image image = currentImage;
            // Converts a top-left rectangle in a 900-unit-high frame to a centred anchored
            // position. For example, x=100, w=200, y=50, h=100 gives X = 200 - 800 = -600 and Y =
            // (750 + 50) - 450 = 350.
            image.rectTransform.anchoredPosition = new Vector3(
                ((float)x + (float)w * 0.5f) * artScale + artStartPosX,
			    ((900f - y - h) + (float)h * 0.5f) * artScale + artStartPosY,
			    0);

            // currentIndex now equals the number of backgrounds, so a higher order gives a lower
            // index and draws further back. For example, with 10 icons and 2 backgrounds, order 3
            // gives index 9.
            image.transform.SetSiblingIndex(icons.Length - order + currentIndex);
        }
        // Saved positions and orders override the layout taken from the sprite names.
        ReadPositions();
	}

    private void ShowGotParticles(float x, float y)  // --------------------------------- ShowGotParticles
    {
        Instantiate(gotParticlesPrefab, new Vector3(x, y, 0), Quaternion.identity);
    }

    private void UpdateCoins()  // ----------------------------------------------------- UpdateCoins
    {
	    coinsText.text = $"{coins}";
    }

    private void UpdateCoins(int coinsDelta)  // --------------------------------------- UpdateCoins(int)
    {
	    coins += coinsDelta;
	    // Writes through to the active profile on every change, so a save right afterwards stores
	    // the new balance.
	    SessionPlayerProfile.active.coins = coins;
	    UpdateCoins();
    }
	
	public void OnButtonQuit()  // ---------------------------------------------------- OnButtonQuit
    {
        quitConfirmWindow.SetActive(true);
        overlay.SetActive(true);
    }
	
	public void QuitYes()  // --------------------------------------------------------  QuitYes
    {
	    // Positions are saved before leaving so that changes made by dragging persist.
	    StorePositions();
        if (SessionPlayerProfile.active != null)
        {
            // The target scene is read first, then reset to M3, so a later visit that sets no
            // target goes to M3.
            Scene scn = SessionPlayerProfile.active.afterHideoutScene;
            SessionPlayerProfile.active.afterHideoutScene = Scene.M3;

		    SceneManager.GotoScene(scn);
        }
        else
        {
		    SceneManager.GotoScene(Scene.M3);
        }
    }
	
	public void QuitNo()  // ---------------------------------------------------------  QuitNo
    {
        quitConfirmWindow.SetActive(false);
        overlay.SetActive(false);
    }

    public void HideStatusMessage()  // ----------------------------------------------  HideStatusMessage
    {
        // Killing the sequence also runs its OnKill callback, which hides the message.
        if (statusMessageSeq != null && statusMessageSeq.IsActive())
        {
            statusMessage.transform.DOKill();
            statusMessageSeq.Kill();
        }
        statusMessage.SetActive(false);
    }
    public void ShowStatusMessage(float x, float y, string message)  // --------------- ShowStatusMessage
    {
        HideStatusMessage();
        statusMessage.GetComponentInChildren<TMP_Text>(true).text = message;
        float t = 3;
        // The message starts one unit below its target and, after a 1-second delay, appears and
        // rises to it over 3 seconds.
        statusMessage.transform.position = new Vector2(x, y - 1);

        statusMessageSeq = DOTween.Sequence();
        statusMessageSeq.AppendInterval(1);
        statusMessageSeq.AppendCallback(() => { statusMessage.SetActive(true); });
        statusMessageSeq.Append(statusMessage.transform.DOMove(new Vector3(x, y, 0), t));
        // With DOTween's default auto-kill, this also runs when the sequence completes, so the
        // message hides once the rise ends.
        statusMessageSeq.OnKill(() =>
        {
            statusMessage.SetActive(false);
        });
    }

    private void HideWelcomeMessage()  // ---------------------------------------------  HideWelcomeMessage
    {
        msgWelcome.SetActive(false);
        imgBuyButtonArrow.SetActive(false);
    }

    private void ShowWelcomeMessage()  // ---------------------------------------------  ShowWelcomeMessage
    {
        msgWelcome.transform.position = new Vector2(0, 1);
        msgWelcome.transform.DOMove(new Vector3(0, 2, 0), 1).SetEase(Ease.OutQuad);
        msgWelcome.SetActive(true);

        imgBuyButtonArrow.GetComponent<Image>().color = Color.white;
        // A yoyo loop with no limit makes the arrow blink forever, fading out over half a second
        // and back in.
        imgBuyButtonArrow.GetComponent<Image>().DOFade(0, 0.5f).SetLoops(-1, LoopType.Yoyo);
        imgBuyButtonArrow.SetActive(true);
    }

    private void ShowAllPurchasedMessage()  // ---------------------------------------  ShowAllPurchasedMessage
    {
        StartCoroutine(ShowAllPurchasedMessageCoroutine());
    }
    IEnumerator ShowAllPurchasedMessageCoroutine()  // -------------------------------- ShowAllPurchasedMessageCoroutine
    {
        // 1.5 seconds matches the fade-in of the newly revealed item in RevealFirstTime.
        yield return new WaitForSeconds(1.5f);  // ESPERAR UN POCO PARA DEJARLE VER EL ÚLTIMO ITEM SOBRE LA BARRA

        msgAllPurchased.SetActive(true);
        // The child particle objects are switched on one by one because they may be inactive
        // themselves while the parent is enabled.
        ParticleSystem[] effects = msgAllPurchased.GetComponentsInChildren<ParticleSystem>();
        foreach (var effect in effects)
        {
            effect.gameObject.SetActive(true);
        }
        msgAllPurchased.GetComponentInChildren<EffekseerEmitter>().Play();
    }
    
    public void StorePositions()  // ---------------------------------------------------------  StorePositions
    {
        if (SessionPlayerProfile.active == null)
        {
            return;
        }
        // purchased items store position
	    SessionPlayerProfile.active.store_purchased_items.Clear();
	    // Only active icons, meaning owned ones, are saved; the list is rebuilt from scratch, so
	    // entries for inactive icons are dropped.
	    for (int i = 0; i < icons.Length; i++)
	    {
		    Image image = icons[i];
			if (image.gameObject.activeSelf)
			{
				string name = image.name;
				float x = image.transform.localPosition.x;
				float y = image.transform.localPosition.y;
				// The sibling index is stored as the draw order so ReadPositions can restore the
				// stacking.
				int orderinlayer = image.transform.GetSiblingIndex();
				SessionPlayerProfile.active.store_purchased_items.Add(
					new SessionPlayerProfile.StorePurchasedItems { name = name, x = x, y = y, orderinlayer = orderinlayer });
			}
		}
		SessionPlayerProfile.WriteActivePlayer();
	}

	public void ReadPositions()  // ---------------------------------------------------------  ReadPositions
	{
		// purchased items read position
		if (SessionPlayerProfile.active == null)
		{
			return;
		}
		// Entries are matched to icons by GameObject name. An entry whose name matches no icon is
		// skipped, and only the first icon with a matching name is moved.
		List<SessionPlayerProfile.StorePurchasedItems> items = SessionPlayerProfile.active.store_purchased_items;
		for (int i = 0; i < items.Count; i++)
		{
			SessionPlayerProfile.StorePurchasedItems item = items[i];
			string name = item.name;
			foreach (var icon in icons)
				if (icon.name.Equals(name))
				{
					icon.transform.localPosition = new Vector2(item.x, item.y);
					icon.transform.SetSiblingIndex(item.orderinlayer);
					break;
				}
		}
    }

    public void ScrollRight()  // ---------------------------------------------------------  ScrollRight
    {
        // Each press moves by one sixteenth of the scroll range and is clamped to stay within 0 to
        // 1.
        scroll.horizontalNormalizedPosition = Mathf.Clamp01(scroll.horizontalNormalizedPosition + scrollOffset);
    }
    public void ScrollLeft()  // ---------------------------------------------------------  ScrollLeft
	{
        scroll.horizontalNormalizedPosition = Mathf.Clamp01(scroll.horizontalNormalizedPosition - scrollOffset);
    }

    private void ShowMessageRepositioning()  // -------------------------------------------- ShowMessageRepositioning
    {
        msgRepositioning.SetActive(true);
    }

    /// <summary>
    /// An item counts as repositionable if any of its linked objects has either drag handler
    /// component.
    /// </summary>
    private bool IsRepositionable(Item item)  // ------------------------------------------- IsRepositionable
    {
        GameObject[] resources = GetResources(item);
		foreach (var resource in resources)
		{
            if (resource.GetComponent<DragHandlerHorizontal>() != null)
            {
                return true;
            }
            if (resource.GetComponent<DragHandlerFaller>() != null)
            {
                return true;
            }
        }
        return false;
    }

    private bool AnyRepositionablePurchased()  // ------------------------------------------ AnyRepositionablePurchased
    {
        // Checks the profile instead of playerItems, and returns false when there is no active
        // profile.
        if (SessionPlayerProfile.active != null)
        {
            foreach (Item item in Enum.GetValues(typeof(Item)))
            {
                if (SessionPlayerProfile.active.HasStoreItem(item) && IsRepositionable(item))
                {
                    return true;
                }
            }
        }
        return false;
    }
}
