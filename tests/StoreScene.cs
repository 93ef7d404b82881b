// Test helper: builds the Store scene (the hideout) when the stand-in loads it, as the inspector wires it:
// its camera, the StoreItems screen started by the scene's SuperInitializer, and the buttons calling its handlers.
using System;
using UnityEngine;
using UnityEngine.UI;
using static MinigameScene;

public class StoreScene
{
    public StoreItems Items;

    /// <summary>Builds the hideout when the Store scene loads; Items is filled then.</summary>
    public static StoreScene OnLoad()
    {
        var scene = new StoreScene();
        FlowScene.When("Store", () => scene.Items = Build());
        return scene;
    }

    /// <summary>Goes to the hideout as the game does and lets the load and the first frame pass.</summary>
    public static StoreItems Enter()
    {
        var scene = OnLoad();
        SceneManager.GotoScene(Scene.Store);
        EngineLoop.Run(2);
        return scene.Items;
    }

    static Image Icon(string name, string sprite, Component parent)
    {
        var icon = UI<Image>(name, parent);
        icon.sprite = Blank(1, 1);
        icon.sprite.name = sprite;
        return icon;
    }

    static GameObject BuyButton(StoreItems.Item item, int cost, params StoreItems.Item[] dependencies)
    {
        var go = UI<Button>("Buy" + item).gameObject;
        var b = go.AddComponent<StoreButton>();
        b.item = item;
        b.cost = cost;
        b.dependencies = dependencies;
        b.imageOK = Obj("OK", b);
        b.costText = Text("Cost", b);
        b.descriptionText = Obj("Description", b);
        Tmp("Text", b.descriptionText.transform);
        return go;
    }

    static GameObject UiButton(string name, Component parent, UnityEngine.Events.UnityAction click)
    {
        var b = UI<Button>(name, parent);
        b.onClick.AddListener(click);
        return b.gameObject;
    }

    /// <summary>
    /// The hideout: GRAMA brings the night background, BED (a faller) and TREN (horizontal) can be
    /// moved, BED2 needs BED; every other item is listed with no linked objects. The quit window
    /// holds Yes and No.
    /// </summary>
    static StoreItems Build()
    {
        MainCamera();
        var canvas = UI<Canvas>("Canvas");
        var s = Obj("StoreItems", null, false).AddComponent<StoreItems>();
        s.backgrounds = new[] { UI<Image>("Sunny", canvas), UI<Image>("Night", canvas) };
        s.icons = new[] { Icon("Bed", "bed,2,200 100 100 50", canvas), Icon("Bed2", "bed2,1,10 10 0 0", canvas), Icon("Tren", "tren,3,10 10 0 0", canvas) };
        s.icons[0].gameObject.AddComponent<DragHandlerFaller>();
        s.icons[2].gameObject.AddComponent<DragHandlerHorizontal>();
        var items = (StoreItems.Item[])Enum.GetValues(typeof(StoreItems.Item));
        s.itemResources = Array.ConvertAll(items, i => new StoreItems.ItemLinkedResources { item = i, resources = new GameObject[0] });
        s.itemResources[(int)StoreItems.Item.GRAMA].resources = new[] { s.backgrounds[1].gameObject };
        s.itemResources[(int)StoreItems.Item.BED].resources = new[] { s.icons[0].gameObject };
        s.itemResources[(int)StoreItems.Item.BED2].resources = new[] { s.icons[1].gameObject };
        s.itemResources[(int)StoreItems.Item.TREN].resources = new[] { s.icons[2].gameObject };
        s.buyButtons = new[] { BuyButton(StoreItems.Item.GRAMA, 50), BuyButton(StoreItems.Item.BED, 100),
            BuyButton(StoreItems.Item.BED2, 100, StoreItems.Item.BED), BuyButton(StoreItems.Item.TREN, 500) };
        foreach (var b in s.buyButtons) b.GetComponent<Button>().onClick.AddListener(() => s.BuyItem(b));
        s.buyPanel = Obj("BuyPanel");
        s.showBuyPanelButton = UiButton("ShowBuyPanel", null, s.ShowBuyPanel);
        s.quitButton = UiButton("Quit", null, s.OnButtonQuit);
        s.coinsText = Text("Coins");
        s.gotParticlesPrefab = Obj("GotParticles", null, false);
        s.statusMessage = Obj("StatusMessage");
        Tmp("Text", s.statusMessage.transform);
        s.quitConfirmWindow = Obj("QuitConfirm");
        UiButton("Yes", s.quitConfirmWindow.transform, s.QuitYes);
        UiButton("No", s.quitConfirmWindow.transform, s.QuitNo);
        s.msgWelcome = Obj("Welcome");
        s.msgRepositioning = Obj("Repositioning");
        s.imgBuyButtonArrow = UI<Image>("Arrow").gameObject;
        s.msgAllPurchased = Obj("AllPurchased");
        Obj("Effect", s.msgAllPurchased.transform).AddComponent<Effekseer.EffekseerEmitter>();
        s.overlay = Obj("Overlay");
        s.scroll = UI<ScrollRect>("Scroll");
        s.buttonNextItem = UiButton("Next", null, s.ScrollRight);
        s.buttonPreviousItem = UiButton("Previous", null, s.ScrollLeft);
        s.purchaseSound = Sound("Purchase");
        s.allPurchasedSound = Sound("AllPurchasedSound");
        FlowScene.Initializer(s.gameObject, s.Hajimete);
        s.gameObject.SetActive(true);
        return s;
    }

    static AudioSource Sound(string name)
    {
        var source = Obj(name).AddComponent<AudioSource>();
        source.clip = AudioClip.Create(name, 44100, 1, 44100, false);
        return source;
    }

    public static StoreButton BuyButtonOf(StoreItems s, StoreItems.Item item)
        => Array.Find(s.buyButtons, b => b.GetComponent<StoreButton>().item == item).GetComponent<StoreButton>();
}
