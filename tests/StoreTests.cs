/*
 * Drives the hideout that StoreScene builds along the same paths the game takes. A profile is made
 * with Profile, the scene is entered with Enter or through HalfLoader, and clicks, hovers and
 * drags go through the EventSystem and Input helpers. EngineLoop advances frames, and Wait lets
 * timed effects pass. Each test checks both the live objects (active flags, texts, positions) and
 * the profile read back with Saved. Each one also ends by asserting EngineLoop.Exceptions is
 * empty, so an error thrown inside a frame callback fails the test too.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static MinigameScene;
using static StoreScene;
using Item = StoreItems.Item;

// Entering the hideout, buying, arranging and leaving it, and the end screen.
public class StoreTests
{
    // Entering (the scene's load) shows the owned items where they were left and opens the
    // buy panel with each remaining item's price and state.
    [Fact]
    public void EnteringTheHideoutShowsOwnedItemsAndWhatCanBeBought()
    {
        // The second argument becomes the coin count, as the "120" on the coins label shows. GRAMA
        // and BED are owned before entering, so their linked objects must appear on load.
        var player = Profile("STORE", 120);
        player.SetGotStoreItem(Item.GRAMA);
        player.SetGotStoreItem(Item.BED);
        // The saved entry is matched to the icon named "Bed", the GameObject name that Icon gives
        // it, so renaming the icon breaks the restore. Its x and y come back as the local position
        // (5, 6, 0).
        player.store_purchased_items.Add(new SessionPlayerProfile.StorePurchasedItems { name = "Bed", x = 5, y = 6, orderinlayer = 2 });
        var store = Enter();

        // GRAMA's linked resource is the Night background (index 1), so owning it hides Sunny and
        // shows Night.
        Assert.False(store.backgrounds[0].gameObject.activeSelf);
        Assert.True(store.backgrounds[1].gameObject.activeSelf);
        Assert.True(store.icons[0].gameObject.activeSelf);
        Assert.Equal(new Vector3(5, 6, 0), store.icons[0].transform.localPosition);
        // TREN is not owned, so its icon stays hidden; its anchored position is still asserted to
        // this fixed value.
        Assert.False(store.icons[2].gameObject.activeSelf);
        Assert.Equal(new Vector2(-795, 445), store.icons[2].rectTransform.anchoredPosition);
        Assert.Equal("120", store.coinsText.text);
        // The welcome message stays hidden here; the BUYER test, whose profile owns nothing, sees
        // it shown.
        Assert.False(store.msgWelcome.activeSelf);

        Assert.True(store.buyPanel.activeSelf);
        // An owned item's buy button is hidden. BED2 is interactable because its dependency BED is
        // owned and its cost of 100 fits in 120 coins. TREN, at 500, is locked and its cost text
        // turns red.
        Assert.False(BuyButtonOf(store, Item.BED).gameObject.activeSelf);
        var bed2 = BuyButtonOf(store, Item.BED2);
        Assert.True(bed2.gameObject.activeSelf && bed2.GetComponent<Button>().interactable);
        var tren = BuyButtonOf(store, Item.TREN);
        Assert.False(tren.GetComponent<Button>().interactable);
        Assert.Equal("500", tren.costText.text);
        Assert.Equal(Color.red, tren.costText.color);
        Assert.Empty(EngineLoop.Exceptions);
    }

    /// <summary>
    /// Reads the TMP text under descriptionText, the child that BuyButton adds for the hover
    /// description.
    /// </summary>
    static string Description(StoreButton b) => b.descriptionText.GetComponentInChildren<TMPro.TMP_Text>().text;

    // Buying reveals the item, raises its battle stat, takes the coins and saves; hovering
    // a locked item tells why.
    [Fact]
    public void BuyingAnItemRaisesItsStatTakesTheCoinsAndSaves()
    {
        // With 150 coins and nothing owned, BED2 is locked by its missing dependency BED. Hovering
        // it appends the dependency string to its description.
        var player = Profile("BUYER", 150);
        var store = Enter();
        Assert.True(store.msgWelcome.activeSelf);
        var bed2 = BuyButtonOf(store, Item.BED2);
        Assert.False(bed2.GetComponent<Button>().interactable);
        EventSystem.Enter(bed2.gameObject);
        Assert.Equal(MiscStrings.Get("d-item-hp-2") + MiscStrings.Get("d-item-dependency"), Description(bed2));

        // Buying BED (cost 100) leaves 150 - 100 = 50 coins and raises battle_attack by 2. The
        // profile is written, so Saved reads the same values back.
        int attack = player.battle_attack;
        EventSystem.Click(BuyButtonOf(store, Item.BED).gameObject);
        Assert.True(store.icons[0].gameObject.activeSelf);
        Assert.Equal(attack + 2, player.battle_attack);
        Assert.Equal("50", store.coinsText.text);
        var saved = Saved("BUYER");
        Assert.Equal(50, saved.coins);
        Assert.True(saved.HasStoreItem(Item.BED));
        // After a purchase the buy panel closes, the button that reopens it shows, and the
        // repositioning hint appears. The status message is checked only after 1.1 s have passed.
        Assert.False(store.buyPanel.activeSelf);
        Assert.True(store.showBuyPanelButton.activeSelf);
        Assert.True(store.msgRepositioning.activeSelf);
        Wait(1.1f);
        Assert.True(store.statusMessage.activeSelf);
        Assert.Equal(MiscStrings.Get("d-item-attack-2"), store.statusMessage.GetComponentInChildren<TMPro.TMP_Text>().text);

        // On a second hover BED2's dependency is met, but 50 coins are below its 100 cost, so the
        // no-coins string is appended instead.
        EventSystem.Click(store.showBuyPanelButton);
        EventSystem.Exit(bed2.gameObject);
        EventSystem.Enter(bed2.gameObject);
        Assert.Equal(MiscStrings.Get("d-item-hp-2") + MiscStrings.Get("d-item-no-coins"), Description(bed2));
        EventSystem.Exit(bed2.gameObject);
        // Once the pointer has left and 1.1 s have passed, the description is hidden.
        Wait(1.1f);
        Assert.False(bed2.descriptionText.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The last item for sale raises every helper rate and brings the all-purchased message, and
    // the buy panel's button does not come back.
    [Fact]
    public void BuyingTheLastItemShowsTheAllPurchasedMessage()
    {
        // Every item but TREN is owned, and 500 coins exactly pay its cost, so this is the last
        // purchase left.
        var player = Profile("ALL", 500);
        foreach (Item item in System.Enum.GetValues(typeof(Item)))
            if (item != Item.TREN) player.SetGotStoreItem(item);
        var store = Enter();
        // Only the first helper rate is read, and it is expected to rise by exactly 1.
        int rate = player.battleAuxRate[0];
        EventSystem.Click(BuyButtonOf(store, Item.TREN).gameObject);
        Assert.Equal(rate + 1, player.battleAuxRate[0]);
        Assert.True(store.allPurchasedSound.isPlaying);
        // After the final purchase the show-buy-panel button stays hidden. The all-purchased
        // message is checked after 1.6 s.
        Assert.False(store.showBuyPanelButton.activeSelf);
        Wait(1.6f);
        Assert.True(store.msgAllPurchased.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }

    /// <summary>
    /// Finds Yes or No by name under the quit window, where Build parents them.
    /// </summary>
    static GameObject QuitWindow(StoreItems s, string button) => s.quitConfirmWindow.transform.Find(button).gameObject;

    /// <summary>
    /// Converts to screen space through the main camera, so drag offsets and results are in the
    /// same pixels that Input moves the mouse in.
    /// </summary>
    static Vector3 Screen(Transform t) => Camera.main.WorldToScreenPoint(t.position);

    /// <summary>
    /// Presses at from, moves to to, runs one frame with the button held, then releases.
    /// </summary>
    static void Drag(GameObject go, Vector3 from, Vector3 to)
    {
        Input.MoveMouse(from);
        EventSystem.Down(go);
        Input.MoveMouse(to);
        EngineLoop.Step();
        EventSystem.Up(go);
    }

    // Owned items are moved by dragging (the horizontal one along x only, the faller falls
    // back to its floor), the scroll stays in range, and leaving saves the positions and returns
    // to the scene the hideout was entered from.
    [Fact]
    public void ArrangedItemsAreSavedOnLeavingForThePreviousScene()
    {
        // Zero coins, with BED and TREN owned. The test starts in Half with afterHideoutScene set
        // to Half, so leaving the hideout should return there.
        var player = Profile("ARRANGE", 0);
        player.SetGotStoreItem(Item.BED);
        player.SetGotStoreItem(Item.TREN);
        SceneManager.GotoScene(Scene.Half);
        player.afterHideoutScene = Scene.Half;
        // OnLoad is registered before GotoHideout so that the build runs when Store loads. The
        // state is already Store right after the call, and two frames let the load and the first
        // frame pass.
        var hideout = OnLoad();
        new GameObject("HalfLoader").AddComponent<HalfLoader>().GotoHideout();
        Assert.Equal(Scene.Store, SceneManager.state);
        EngineLoop.Run(2);
        var store = hideout.Items;

        // TREN carries DragHandlerHorizontal, so a drag of (30, 60) moves it 30 in x and keeps its
        // y, within 1 pixel.
        var tren = store.icons[2].transform;
        Vector3 grab = Screen(tren);
        Drag(tren.gameObject, grab, grab + new Vector3(30, 60, 0));
        Assert.Equal(grab.x + 30, Screen(tren).x, 1);
        Assert.Equal(grab.y, Screen(tren).y, 1);
        // BED carries DragHandlerFaller: after 0.6 s its y is back where it started, while x keeps
        // the +30.
        var bed = store.icons[0].transform;
        grab = Screen(bed);
        Drag(bed.gameObject, grab, grab + new Vector3(30, 60, 0));
        Wait(0.6f);
        Assert.Equal(grab.x + 30, Screen(bed).x, 1);
        Assert.Equal(grab.y, Screen(bed).y, 1);

        // One Next click puts the scroll at 0.0625. Two Previous clicks from there end at 0, not
        // below, so the position stays in range.
        EventSystem.Click(store.buttonNextItem);
        Assert.Equal(0.0625f, store.scroll.horizontalNormalizedPosition);
        EventSystem.Click(store.buttonPreviousItem);
        EventSystem.Click(store.buttonPreviousItem);
        Assert.Equal(0f, store.scroll.horizontalNormalizedPosition);

        // No closes the confirm window and keeps the hideout open; Yes leaves for Half, the scene
        // set before entering.
        EventSystem.Click(store.quitButton);
        EventSystem.Click(QuitWindow(store, "No"));
        Assert.False(store.quitConfirmWindow.activeSelf);
        EventSystem.Click(store.quitButton);
        EventSystem.Click(QuitWindow(store, "Yes"));
        Assert.Equal(Scene.Half, SceneManager.state);
        // After leaving, the saved afterHideoutScene is M3, Tren's saved x equals its dragged
        // local x, and there are two entries, one for each owned item.
        var saved = Saved("ARRANGE");
        Assert.Equal(Scene.M3, saved.afterHideoutScene);
        var item = saved.store_purchased_items.Find(i => i.name == "Tren");
        Assert.Equal(tren.localPosition.x, item.x);
        Assert.Equal(2, saved.store_purchased_items.Count);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The end screen shows the completion figures with their badges; leaving it saves
    // M3 level 1 as the place to resume and goes to the main menu.
    [Fact]
    public void EndScreenShowsCompletionAndResumesAtTheFirstLevel()
    {
        // Marking all MAX_LEVELS normal levels completed gives 100% on the first label. One puzzle
        // minigame gives 6%, and stars give 0%. lastM3level is set to 40 so that the reset to 1 on
        // leaving is visible.
        var player = Profile("END");
        for (int i = 0; i < OracleData.MAX_LEVELS; i++) player.setNormalCompleted(i);
        player.SetMinigameCompleted(OracleData.MinigameType.Puzzle, 1);
        player.lastM3level = 40;
        // The end screen is built inactive and wired, then activated. The state is set to
        // ThanksForPlaying before one Step lets it start.
        var end = Obj("ThanksForPlaying", null, false).AddComponent<ThanksForPlaying>();
        end.LabelCompletion1 = Tmp("Levels");
        end.LabelCompletion2 = Tmp("Minigames");
        end.LabelCompletion3 = Tmp("Stars");
        end.music = Obj("ending").AddComponent<AudioSource>();
        end.music.clip = AudioClip.Create("ending", 1, 1, 44100, false);
        end.badges = new[] { Obj("b1"), Obj("b2"), Obj("b3") };
        end.gameObject.SetActive(true);
        SceneManager.state = Scene.ThanksForPlaying;
        EngineLoop.Step();

        Assert.Equal("100%", end.LabelCompletion1.text);
        Assert.Equal("6%", end.LabelCompletion2.text);
        Assert.Equal("0%", end.LabelCompletion3.text);
        // With these figures only the first badge shows.
        Assert.True(end.badges[0].activeSelf);
        Assert.False(end.badges[1].activeSelf || end.badges[2].activeSelf);
        Assert.True(end.music.isPlaying);

        // OnMainMenu saves scene M3 with lastM3level 1 and moves to MainMenu.
        end.OnMainMenu();
        var saved = Saved("END");
        Assert.Equal(Scene.M3, saved.scene);
        Assert.Equal(1, saved.lastM3level);
        Assert.Equal(Scene.MainMenu, SceneManager.state);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
