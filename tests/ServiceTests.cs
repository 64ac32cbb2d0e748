/*
 * Tests the app's service-facing parts by building small scenes in an engine host and driving them
 * with taps, drags and frames. The parts covered are the more-stories server sync, purchases
 * behind the parental gate, share-to-unlock, settings sliders and their persistence, sound
 * listeners, accessibility elements, layout scalers, encryption and save files. Most tests share
 * one pattern: components are added to inactive objects, configured with C, then activated. Pop-up
 * messages raised anywhere during a test are collected in popUps. Each test ends by asserting that
 * the host recorded no exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Reflection.Emit;
using System.Security.Cryptography;
using Audio;
using CoreUtils.Utilities;
using Evmerex.CheckPointSystem;
using Evmerex.Share;
using Facebook.Unity;
using IAP;
using MenuSystem;
using Player;
using StoryHost;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Xunit;
using static StoryHost.SceneBuilder;
using SB = StoryHost.SceneBuilder;

namespace StoryTests;

/// <summary>
/// xUnit builds a new instance for every test, so the constructor's listener and the popUps list
/// start fresh each time.
/// </summary>
public class ServiceTests : EngineTest
{
    /// <summary>
    /// Holds each pop-up message in the order raised. Tests compare the whole sequence, so any
    /// extra, missing or reordered message fails them.
    /// </summary>
    readonly List<string> popUps = new List<string>();

    public ServiceTests()
    {
        // The listener is registered before any scene is built, so pop-ups raised during setup are
        // recorded too. Only the message is kept; icon, type and buttons are dropped.
        EventManager.popUpEvent.AddListener((message, icon, type, buttons) => popUps.Add(message));
    }

    /// <summary>
    /// A component on an inactive object, its fields set as the scene holds them, then enabled.
    /// </summary>
    static T C<T>(GameObject go, params (string field, object value)[] fields) where T : Component
    {
        // The object must still be inactive here. On an active object the component's start-up
        // code would run before the fields below are assigned.
        T component = go.AddComponent<T>();
        foreach (var (field, value) in fields)
        {
            // Assigns each field by name, so a misspelt name only fails when the test runs.
            SceneBuilder.Set(component, field, value);
        }
        // Activation comes after every field is set, so start-up code sees the configured values
        // instead of defaults.
        go.SetActive(true);
        return component;
    }

    static T C<T>(string name, Transform parent, params (string field, object value)[] fields) where T : Component
    {
        // Creates the node inactive (false) so the ordering in the other overload still holds.
        return C<T>(Node(name, parent, false), fields);
    }

    /// <summary>
    /// Port 0 makes the OS choose an unused port, which is read back and released. The URL keeps
    /// its trailing slash because callers append file names to it. Nothing listens on the port
    /// afterwards, which MoreStoriesWithoutServer relies on to get a failed connection.
    /// </summary>
    static string FreeUrl()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return "http://127.0.0.1:" + port + "/";
    }

    static Transform MenuScene(params Menu[] menus)
    {
        Globals();
        Transform root = Node("Scene").transform;
        // The main menu gets index 0 and is the only menu activated here. The menus passed in keep
        // whatever state their caller gave them.
        Menu main = SB.Menu("Main Menu", 0, root);
        main.gameObject.SetActive(true);
        foreach (Menu m in menus) m.transform.SetParent(root);
        // Main is prepended so it stays first in the list given to Screens, ahead of the extra
        // menus.
        Screens(root, menus.Prepend(main).ToArray());
        return root;
    }

    static bool GateShown => ParentalGateManager.instance.parentalGate.gameObject.activeSelf;

    static void PassGate()
    {
        Assert.True(GateShown);
        // Picks the first button whose IsAnswer is true. This gate, unlike the wrong-answer tap in
        // Purchases, must let the guarded action proceed.
        EngineHost.Tap(ParentalGateManager.instance.GetComponentsInChildren<ParentalGateButton>().First(b => b.IsAnswer).gameObject);
    }

    /// <summary>
    /// Reads the title text that the detail view writes into the global overlay's Header child.
    /// </summary>
    static string Header => Overlay.GlobalOverlay.transform.Find("Header").GetComponent<TextMeshProUGUI>().text;

    static MoreStoriesServerSync MoreStoriesScene(string url)
    {
        // The list and detail menus get indices 2 and 3. They are created without a parent and
        // moved under the scene root by MenuScene.
        Menu list = SB.Menu("More Stories", 2, null);
        Menu detail = SB.Menu("Story", 3, null);
        Transform root = MenuScene(list, detail);
        MoreStoriesServerSync sync = Add<MoreStoriesServerSync>("MoreStoriesButton", root);
        sync.serverConfig = JsonUtility.FromJson<IAPServerConfig>("{\"url\":\"" + url + "moregames.json\"}");
        // The list starts with no layout children, so its only content is the entries built from
        // synced data.
        sync.list = C<ListScale>("List", list.transform, ("children", new LayoutChildren[0]));
        sync.loader = Add<MenuLoader>("Loader", root);
        sync.loader.menuToLoad = list;
        sync.otherStoriesMenu = detail;
        // Entry is the prefab each loaded game is copied from. Its fixed 100x50 size gives the
        // list something to lay out.
        MoreStoriesLoader entry = sync.prefab = Add<MoreStoriesLoader>("Entry");
        entry.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 50);
        entry.icon = Add<Image>("Icon", entry.transform);
        entry.titleText = SB.Text("Title", entry.transform);
        entry.element = new MoreStoriesElement();
        sync.image = Add<Image>("Cover", detail.transform);
        sync.descriptionText = SB.Text("Description", detail.transform);
        sync.panel = Node("Panel", detail.transform).GetComponent<RectTransform>();
        // The Get button stays inactive until C has set its image, normal sprite, label, label
        // colour and gate opener, then activates it.
        GameObject get = Node("Get", detail.transform, false);
        sync.button = C<GetMoreGamesButton>(get, ("image", get.AddComponent<Image>()), ("norm", Blank("norm")),
            ("text", SB.Text("Label", get.transform)), ("buttonTextColor", Color.black), ("gateOpener", Add<MoreGamesPostParentalGateOpener>("Opener", root)));
        SB.Button(get, sync.button.OnPointerClick);
        sync.navigator = Add<MoreStoriesNavigator>("Navigator", detail.transform);
        sync.navigator.leftArrow = Node("LeftArrow", detail.transform);
        sync.navigator.rightArrow = Node("RightArrow", detail.transform);
        SB.Button(sync.gameObject, sync.OnClick);
        // One frame lets the components' start-up run, which begins the server sync that tests
        // then wait on.
        EngineHost.Frame();
        return sync;
    }

    static string[] Entries(MoreStoriesServerSync sync)
    {
        // Titles come back in child order, so tests can assert the list order as well as its
        // contents.
        return sync.list.GetComponentsInChildren<MoreStoriesLoader>().Select(e => e.titleText.text).ToArray();
    }

    [Fact]
    public void MoreStories()
    {
        string url = FreeUrl();
        // The server listens on the port that FreeUrl picked, so the scene's config URL reaches
        // it.
        MoreGamesServer.Start(new Uri(url).Port);
        try
        {
            MoreStoriesServerSync sync = MoreStoriesScene(url);
            // Waits, within a limit of 5, for the sync flag, then checks that the fetched list was
            // saved locally under "MoreGames".
            Assert.True(EngineHost.RunUntil(() => sync.serverConfig.isSynced, 5));
            Assert.Equal(3, SaveLoadManager.LoadGame<MoreGames>("MoreGames").data.Length);
            EngineHost.Tap(sync.gameObject);
            EngineHost.Frame();
            Assert.True(sync.loader.menuToLoad.gameObject.activeSelf);
            Assert.Equal(new[] { "The Lighthouse Keeper", "The Clockwork Garden", "The Winter Fox" }, Entries(sync));
            MoreStoriesLoader first = sync.list.GetComponentsInChildren<MoreStoriesLoader>()[0];
            Assert.Equal("lighthouse", first.icon.sprite.name);

            // Opening the first entry shows the detail menu. Its left arrow is hidden because
            // there is no earlier entry.
            first.OnClick();
            GameObject get = sync.button.gameObject;
            Assert.True(sync.otherStoriesMenu.gameObject.activeSelf);
            Assert.Equal("The Lighthouse Keeper", Header);
            Assert.StartsWith("A storm", sync.descriptionText.text);
            Assert.False(sync.navigator.leftArrow.activeSelf);
            // Tapping Get only raises the gate, so no URL opens until PassGate answers it.
            EngineHost.Tap(get);
            Assert.Empty(EngineHost.OpenedUrls);
            PassGate();
            Assert.Equal(new[] { "https://example.com/store/android/lighthouse" }, EngineHost.OpenedUrls);

            // Navigate(1) moves one entry forward, and Get then opens that entry's own store link.
            sync.navigator.Navigate(1);
            Assert.Equal("The Clockwork Garden", Header);
            EngineHost.Tap(get);
            PassGate();
            Assert.Equal("https://example.com/store/android/garden", EngineHost.OpenedUrls.Last());

            // The third entry is not yet released. Get is dimmed to alpha 0.5 on both image and
            // label, the right arrow is hidden at the end of the list, and a tap neither shows the
            // gate nor opens a third URL.
            sync.navigator.Navigate(1);
            Assert.StartsWith("Coming soon", sync.descriptionText.text);
            Assert.False(sync.navigator.rightArrow.activeSelf);
            Assert.Equal(0.5f, get.GetComponent<Image>().color.a);
            Assert.Equal(0.5f, sync.button.text.color.a);
            EngineHost.Tap(get);
            Assert.False(GateShown);
            Assert.Equal(2, EngineHost.OpenedUrls.Count);
            Assert.Empty(EngineHost.Exceptions);
        }
        finally
        {
            // Stopping in finally releases the port even when an assertion fails mid-test.
            MoreGamesServer.Stop();
        }
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void MoreStoriesWithoutServer(bool cached)
    {
        // The cached case saves one entry before the scene exists, so the sync can fall back to it
        // when the fetch fails.
        if (cached) SaveLoadManager.SaveGame(new MoreGames { data = new[] { new MoreGameData { name = "Cached Tale" } } }, "MoreGames");
        MoreStoriesServerSync sync = MoreStoriesScene(FreeUrl());
        // The sync flag must still become true after a failed request, or this wait would run out.
        Assert.True(EngineHost.RunUntil(() => sync.serverConfig.isSynced, 5));
        EngineHost.Tap(sync.gameObject);
        EngineHost.Frame();
        // With a cache the list shows the saved entry and its menu opens. Without one the list is
        // empty, the menu stays closed and exactly one connection pop-up appears.
        Assert.Equal(cached ? new[] { "Cached Tale" } : new string[0], Entries(sync));
        Assert.Equal(cached, sync.loader.menuToLoad.gameObject.activeSelf);
        Assert.Equal(cached ? new string[0] : new[] { "Could not connect to the server. Please try again later" }, popUps);
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>
    /// The store with two books on sale, BonusBook first.
    /// </summary>
    static IAPBook[] Store()
    {
        Transform root = MenuScene();
        Add<SelectionManager>("Selection", root);
        GameObject iap = Node("IAP", root, false);
        // Each book's store ids come from its short id, e.g. "bonus_book" gives
        // "com.tales.bonus_book" and "ios.tales.bonus_book". Both books are non-consumable.
        IAPBook[] books = new[] { ("BonusBook", "bonus_book"), ("FoxBook", "fox_book") }.Select(b => C<IAPBook>(b.Item1, iap.transform,
            ("unity_ID", b.Item2), ("androidId", "com.tales." + b.Item2), ("iosId", "ios.tales." + b.Item2), ("bookName", b.Item1),
            ("productType", ProductType.NonConsumable))).ToArray();
        IAPProductManager products = iap.AddComponent<IAPProductManager>();
        products.books = books;
        iap.AddComponent<IAPManager>().productManager = products;
        // The books were activated by C, but they stay inactive under the still-inactive IAP
        // object until this line. They therefore start together with the product manager and
        // IAPManager wired to them.
        iap.SetActive(true);
        EngineHost.Frame();
        return books;
    }

    static GameObject BuyButton(IAPBook book)
    {
        // The button is not parented under the scene root; it only needs a product and a click
        // handler.
        BuyBookButton buy = Add<BuyBookButton>("Buy" + book.bookName);
        buy.product = book;
        return SB.Button(buy.gameObject, buy.OnPointerClick).gameObject;
    }

    static void Buy(IAPBook book)
    {
        // The outcome after the gate depends on UnityPurchasing.NextPurchaseSucceeds, which
        // callers set beforehand when they want a success.
        EngineHost.Tap(BuyButton(book));
        PassGate();
    }

    static string Bought()
    {
        IAPSave save = SaveLoadManager.LoadGame<IAPSave>(IAPManager.saveFileName);
        // The saved books string is encrypted with the save file name as key. An absent save reads
        // as "", which tests use for "nothing owned".
        return save == null ? "" : CryptoUtility.Decrypt(save.books, IAPManager.saveFileName);
    }

    [Fact]
    public void Purchases()
    {
        IAPBook[] books = Store();
        List<PurchaseFailureReason> failures = new List<PurchaseFailureReason>();
        IAPManager.purchaseEvent.AddListener((product, reason) => failures.Add(reason));
        EngineHost.Tap(BuyButton(books[0]));
        // A wrong gate answer closes the gate without raising any purchase event.
        EngineHost.Tap(ParentalGateManager.instance.GetComponentsInChildren<ParentalGateButton>().First(b => !b.IsAnswer).gameObject);
        Assert.False(GateShown);
        Assert.Empty(failures);

        // NextPurchaseSucceeds has not been set yet, so this purchase is reported as cancelled by
        // the user and grants nothing.
        Buy(books[1]);
        Assert.Equal(new[] { PurchaseFailureReason.UserCancelled }, failures);
        Assert.Equal("", Bought());
        Assert.False(IAPManager.instance.productManager.HasAccess("FoxBook"));

        UnityPurchasing.NextPurchaseSucceeds = true;
        Buy(books[1]);
        // A successful purchase raises no purchase event, so the list still holds only the earlier
        // cancellation.
        Assert.Single(failures);
        // The plain book name never appears in the saved text. Bought shows it only after
        // decrypting.
        Assert.DoesNotContain("FoxBook", SaveLoadManager.LoadGame<IAPSave>(IAPManager.saveFileName).books);
        Assert.Equal("FoxBook", Bought());
        Assert.True(IAPManager.instance.productManager.HasAccess("FoxBook"));
        // The cancellation produced no pop-up, so the success message is the only one.
        Assert.Equal(new[] { "Purchase successful! Thank you" }, popUps);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Theory]
    [InlineData(RuntimePlatform.IPhonePlayer)]
    [InlineData(RuntimePlatform.Android)]
    public void RestorePurchase(RuntimePlatform platform)
    {
        EngineHost.Platform = platform;
        IAPBook book = Store()[0];
        RestorePurchaseButton restore = Add<RestorePurchaseButton>("Restore");
        SB.Button(restore.gameObject, restore.OnClick);
        // Restoring before anything is bought fails. After the purchase below, the same button
        // reports success. Both platforms must produce the same five messages in the same order.
        EngineHost.Tap(restore.gameObject);
        UnityPurchasing.NextPurchaseSucceeds = true;
        Buy(book);
        EngineHost.Tap(restore.gameObject);
        Assert.Equal(new[] { "Restoring purchase. Please wait.", "Restore purchase failed!", "Purchase successful! Thank you",
            "Restoring purchase. Please wait.", "Restore purchase successful!" }, popUps);
        Assert.Equal("BonusBook", Bought());
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void ReceiptNotMadeByTheStoreIsRefused()
    {
        IAPBook book = Store()[0];
        Product bought = null;
        IAPManager.purchaseEvent.AddListener((product, reason) => bought = product);
        // With no success set, this purchase fails and its event hands over the product object
        // used below.
        Buy(book);
        // The receipt property has no public setter, so reflection installs a receipt whose store
        // field is not one the manager accepts.
        typeof(Product).GetProperty("receipt").SetValue(bought, "StandInStore|bonus_book|1");
        // Reports the purchase as a duplicate transaction. With this receipt, the assertions
        // require that nothing is saved and no access is granted.
        IAPManager.instance.OnPurchaseFailed(bought, PurchaseFailureReason.DuplicateTransaction);
        Assert.Equal("", Bought());
        Assert.False(IAPManager.instance.productManager.HasAccess("BonusBook"));
    }

    static GameObject Sharer(SharePlatform platform)
    {
        // The sharer has no parent, so it works without the menu scene. Its platform field decides
        // whether Facebook or Twitter is used.
        ShareUnlock share = C<ShareUnlock>(platform + "Share", null, ("text", "Read the tale"),
            ("googleUrl", "https://example.com/store/android/tale"), ("platform", platform));
        return SB.Button(share.gameObject, share.OnClick).gameObject;
    }

    [Theory]
    [InlineData(SharePlatform.Facebook)]
    [InlineData(SharePlatform.Twitter)]
    public void Sharing(SharePlatform platform)
    {
        NPBinding.Twitter.ServiceAvailable = true;
        Store();
        C<SocialNetworkManager>("Social", null, ("twitter_consumerKey", "consumer"), ("twitter_secretKey", "secret"));
        // Activating the social manager initialises Facebook and copies the Twitter consumer key
        // into the plugin settings.
        Assert.True(FB.IsInitialized);
        Assert.Equal("consumer", NPSettings.SocialNetworkSettings.TwitterSettings.ConsumerKey);

        Add<ShareFunction>("ShareFunction");
        bool closed = false;
        EventManager.StartListening("OnShareFinish", () => closed = true);
        // A share request for all platforms is held behind the parental gate. OnShareFinish fires
        // only after the gate is passed.
        EventManager.shareEvent.Invoke("Read the tale", Blank("cover"), "https://example.com/tale", SharePlatform.All);
        Assert.False(closed);
        PassGate();
        Assert.True(closed);

        // Login and share are both set to succeed on both networks, so the selected platform goes
        // through in one tap.
        FB.NextLoginSucceeds = FB.NextShareSucceeds = true;
        NPBinding.Twitter.NextLoginSucceeds = NPBinding.Twitter.NextTweetSucceeds = true;
        EngineHost.Tap(Sharer(platform));
        // Nothing unlocks on the tap itself, only after the gate.
        Assert.Equal("", Bought());
        PassGate();
        Assert.True(platform == SharePlatform.Facebook ? FB.IsLoggedIn : NPBinding.Twitter.IsLoggedIn());
        // A completed share unlocks BonusBook, the first book in Store, and reports it as a
        // purchase after the share message.
        Assert.Equal(new[] { "Share successful!", "Purchase successful! Thank you" }, popUps);
        Assert.Equal("BonusBook", Bought());
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void CancelledLoginOrShareUnlocksNothing()
    {
        // With the parental lock off, every tap reaches the network code directly, with no gate.
        Settings.parentalLock = false;
        Store();
        GameObject twitter = Sharer(SharePlatform.Twitter);
        GameObject facebook = Sharer(SharePlatform.Facebook);
        // The taps walk each failure in turn: Twitter app missing, Twitter login failing, Twitter
        // share failing, Facebook login failing, Facebook share failing. The Twitter login message
        // has no final period while Facebook's has one, and the assertion compares them exactly.
        EngineHost.Tap(twitter);
        NPBinding.Twitter.ServiceAvailable = true;
        EngineHost.Tap(twitter);
        NPBinding.Twitter.LoggedIn = true;
        EngineHost.Tap(twitter);
        EngineHost.Tap(facebook);
        FB.IsLoggedIn = true;
        EngineHost.Tap(facebook);
        Assert.Equal(new[] {
            "You must have Twitter app installed in order to share.", "Login failed. Please try again later",
            "Share failed. Please try again later.", "Login failed. Please try again later.",
            "Share failed. Please try again later." }, popUps);
        Assert.False(GateShown);
        Assert.Equal("", Bought());
        Assert.Empty(EngineHost.Exceptions);
    }

    [Theory]
    [InlineData(1, 1, 108, 108, 108)]
    [InlineData(1, 0, 324, 0, 324)]
    [InlineData(0, 1, 0, 324, 324)]
    public void SocialButtonsFollowServerConfig(int facebook, int twitter, int facebookX, int twitterX, int buyX)
    {
        Globals();
        IAPServerConfig.configData = new IAPServerConfig.ConfigData { faceBook = facebook, twitter = twitter };
        // Builds one button per unlock method 0, 1 and 2, matching the facebook, twitter and buy
        // parameters. A button that ends inactive is reported as x = 0.
        int[] placed = Enumerable.Range(0, 3).Select(method =>
        {
            GameObject button = Node("Button" + method, null, false);
            C<SocialNetworkButtonServerConfigListener>(button, ("positioner", button.AddComponent<AnchorPosition>()),
                ("originalPos", new Vector2(0.1f, 0.1f)), ("otherPos", new Vector2(0.3f, 0.3f)), ("unlockMethod", method));
            return button.activeSelf ? Mathf.RoundToInt(button.GetComponent<RectTransform>().anchoredPosition.x) : 0;
        }).ToArray();
        // 108 and 324 stand in the same 1:3 ratio as originalPos 0.1 and otherPos 0.3. When both
        // networks are on, every button stays at its original spot. When only one is on, it and
        // the buy button move to the other spot and the disabled one is hidden.
        Assert.Equal(new[] { facebookX, twitterX, buyX }, placed);
        Assert.Empty(EngineHost.Exceptions);
    }

    static AudioSource Playing(BackgroundAudioManager manager)
    {
        // Returns null when no source in the manager is playing; the wait in SettingsChanges polls
        // for that.
        return manager.GetComponentsInChildren<AudioSource>().FirstOrDefault(s => s.isPlaying);
    }

    static Slider SettingsSlider(SliderType type)
    {
        // The slider is created inactive so that SettingsSlider starts with it already present and
        // reads its initial value from settings.
        Slider slider = Add<Slider>(type + "Slider", null, false);
        C<SettingsSlider>(slider.gameObject, ("sliderType", type));
        return slider;
    }

    [Fact]
    public void SettingsChanges()
    {
        Host host = StartStory();
        GameObject jingle = Node("Jingle", null, false);
        AudioSource jingleSource = jingle.AddComponent<AudioSource>();
        C<AudioVolumeEventListener>(jingle, ("volumeType", VolumeType.Music));
        BaseNodePlayer player = host.Scene.single;
        // Waits until story rows exist and both music and ambience are audible, so Volumes can
        // read the playing sources.
        Assert.True(EngineHost.RunUntil(() => host.Rows().Count > 0 && Playing(player.music) != null && Playing(player.ambience) != null, 3));
        float[] Volumes() => new[] { player.voice.audioSource.volume, player.sfx.audioSource.volume,
            Playing(player.ambience).volume, Playing(player.music).volume, jingleSource.volume };

        // A slider is 100 wide and a drag starts at its middle: -20 moves it to 0.3.
        Slider sfx = SettingsSlider(SliderType.SFX), music = SettingsSlider(SliderType.MUSIC), font = SettingsSlider(SliderType.FONT);
        // Starting values are full volume for both audio sliders and 0.5 for font size.
        Assert.Equal(new[] { 1f, 1f, 0.5f }, new[] { sfx.value, music.value, font.value });
        EngineHost.Drag(sfx.gameObject, new Vector2(-20, 0));
        // SFX at 0.3 also sets ambience to 0.3, while voice and music stay at 1.
        Assert.Equal(new[] { 1f, 0.3f, 0.3f, 1f, 1f }, Volumes());
        // From the middle, -10 gives 0.4. The music channel and the jingle, whose listener uses
        // the Music type, both follow.
        EngineHost.Drag(music.gameObject, new Vector2(-10, 0));
        Assert.Equal(new[] { 1f, 0.3f, 0.3f, 0.4f, 0.4f }, Volumes());

        VerticalLayoutGroup rows = host.Scene.nodePool.layOut.GetComponent<VerticalLayoutGroup>();
        float fontSize = host.Row(0).text.fontSize, spacing = rows.spacing;
        // +50 from the middle takes the font slider from 0.5 to 1.0, which scales row text to 1.2
        // times its size.
        EngineHost.Drag(font.gameObject, new Vector2(50, 0));
        Assert.Equal(fontSize * 1.2f, host.Row(0).text.fontSize, 3);
        // Spacing, read before the drag, is 48.6 and must stay unchanged after the font change.
        Assert.Equal(48.6f, spacing, 3);
        Assert.Equal(spacing, rows.spacing);

        GameObject check = Node("Check");
        // The reading assistant setting starts on, so one tap turns it off and hides its check
        // mark.
        EngineHost.Tap(C<SettingsCheckMark>("ReadingAssistant", null, ("check", check)).gameObject);
        Assert.False(Settings.readingAssistant);
        Assert.False(check.activeSelf);
        Assert.Empty(EngineHost.Exceptions);

        EngineHost.Reset();
        // After resetting the host and static state, the setting reads its default true again.
        // Only Globals brings back the saved values.
        NewProcessStatics();
        Assert.True(Settings.readingAssistant);
        Globals();
        // The saved values match the drags above: sfx 0.3, music 0.4 and font 1.0, the font
        // slider's value after its drag.
        Assert.Equal(new object[] { false, 0.3f, 0.4f, 1f }, new object[] {
            Settings.readingAssistant, Settings.sfxVolume, Settings.musicVolume, FontScaler.fontSizeSettings });
        Assert.Equal(0.4f, SettingsSlider(SliderType.MUSIC).value);
    }

    static AudioManager Channel(string name)
    {
        // Every channel built here uses the SFX volume type, so Settings.sfxVolume applies to it.
        return C<AudioManager>(name, null, ("volumeType", VolumeType.SFX));
    }

    static AudioSource Listener<T>(string eventName, string clip) where T : Component
    {
        GameObject go = Node(eventName + "Sounds", null, false);
        AudioSource source = go.AddComponent<AudioSource>();
        (string, object)[] fields = { ("eventName", eventName), ("audioSource", source), ("clips", new[] { Clip(clip, 1f) }),
            ("specialClips", new[] { Clip("special", 1f) }) };
        // Only CharacterSoundEventListener gets all four fields. For other listeners the slice
        // [..3] drops specialClips.
        C<T>(go, fields[..(typeof(T) == typeof(CharacterSoundEventListener) ? 4 : 3)]);
        return source;
    }

    static GameObject CharacterPlayer(Data.CharacterLocation location)
    {
        // Every character player raises "Fox", which Listener registers a listener for. One
        // listener therefore serves all three sides.
        return C<CharacterSoundPlayer>(location + "Character", null, ("eventName", "Fox"), ("location", location)).gameObject;
    }

    [Fact]
    public void Sounds()
    {
        Globals();
        AudioManager clicks = Channel("Clicks");
        C<ButtonSoundListener>("ButtonSounds", null, ("buttonClip", Clip("click", 0.3f)), ("audioSource", clicks));
        EngineHost.Tap(Add<ButtonSoundPlayer>("Button").gameObject);
        Assert.True(clicks.audioSource.isPlaying);
        Assert.Equal("click", clicks.CurClip().name);
        // The click is played at a pitch within 0.5 to 2.
        Assert.InRange(clicks.audioSource.pitch, 0.5f, 2f);

        Settings.sfxVolume = 0.6f;
        AudioSource fanfare = Listener<GenericSoundEventListener>("Achievement", "fanfare");
        AudioSource other = Listener<GenericSoundEventListener>("Other", "boing");
        // Only the listener whose event name matches plays, and at the current sfx volume of 0.6.
        EngineHost.Tap(C<GenericSoundPlayer>("Medal", null, ("eventName", "Achievement"), ("volumeType", VolumeType.SFX)).gameObject);
        Assert.True(fanfare.isPlaying);
        Assert.Equal(0.6f, fanfare.volume);
        Assert.False(other.isPlaying);

        AudioSource fox = Listener<CharacterSoundEventListener>("Fox", "fox");
        EngineHost.Tap(CharacterPlayer(Data.CharacterLocation.Left));
        Assert.True(fox.isPlaying);
        Assert.Equal("fox", fox.clip.name);
        // A character on the left pans to -0.33.
        Assert.Equal(-0.33f, fox.panStereo);

        AudioManager flips = Channel("Flips");
        C<MenuPageFlipListener>("PageFlips", null, ("clips", new[] { Clip("flip", 0.5f) }), ("audioSource", flips));
        int cut = 0;
        flips.OnAudioFinished.AddListener((type, clip) => cut++);
        GameObject page = Add<MenuPageFlipPlayer>("Page").gameObject;
        // Two flips within one frame raise no finished event. After a frame passes, the next flip
        // raises exactly one.
        EngineHost.Tap(page);
        EngineHost.Tap(page);
        Assert.True(flips.audioSource.isPlaying);
        Assert.Equal(0, cut);
        EngineHost.Frame();
        EngineHost.Tap(page);
        Assert.Equal(1, cut);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void CharacterSoundPansBySideAndPlaysSpecialAfterTen()
    {
        Globals();
        AudioSource fox = Listener<CharacterSoundEventListener>("Fox", "fox");
        GameObject[] sides = { CharacterPlayer(Data.CharacterLocation.Left), CharacterPlayer(Data.CharacterLocation.Middle),
            CharacterPlayer(Data.CharacterLocation.Right) };
        List<(float pan, string clip)> played = new List<(float, string)>();
        // Stopping the source after each tap lets the next tap start playback afresh.
        for (int i = 0; i < 21; i++)
        {
            EngineHost.Tap(sides[i % 3]);
            played.Add((fox.panStereo, fox.clip.name));
            fox.Stop();
        }
        Assert.Equal(new[] { -0.33f, 0.33f, 0f }, played.Take(3).Select(p => p.pan));
        // The special clip plays on taps 10 and 20 counted from zero. Those fall on different
        // sides, so the count is kept per listener, not per player.
        Assert.Equal(new[] { 10, 20 }, Enumerable.Range(0, 21).Where(i => played[i].clip == "special"));
    }

    static StoryScene StartStoryWith(Action<StoryScene> addToScene)
    {
        // The sample book passes through a JSON round trip, so the scene gets the deserialised
        // Data.Book form.
        Data.Book book = JsonUtility.FromJson<Data.Book>(SampleBook().ToJsonString());
        StoryScene scene = null;
        Globals();
        // The callback runs while the scene is being built, so components it adds exist before the
        // story starts. It also captures the scene for the return value.
        SceneManager.RegisterScene(book.name, () => addToScene(scene = SceneBuilder.Story(book)));
        // The main menu is registered so that finishing the story can load it.
        SceneManager.RegisterScene("MainMenu", SceneBuilder.MainMenu);
        SceneManager.LoadScene(book.name);
        EngineHost.Frame();
        EngineHost.Frame();
        return scene;
    }

    static List<AccessibleTextElement> ReadRows()
    {
        // Only active rows holding a node count. Pooled rows that are idle or empty are skipped.
        return NodePool._Instance.elements.Where(e => e.gameObject.activeSelf && e.Node != null)
            .Select(e => e.GetComponent<AccessibleTextElement>()).ToList();
    }

    [Fact]
    public void Accessibility()
    {
        StoryScene scene = StartStoryWith(s =>
        {
            // Adding the component to the element prefab gives every pooled row one.
            s.nodePool.elementPrefab.gameObject.AddComponent<AccessibleTextElement>();
            s.pause.gameObject.AddComponent<AccessiblePauseButton>();
        });
        Image pauseImage = scene.pause.GetComponent<Image>();
        AccessiblePauseButton pause = scene.pause.GetComponent<AccessiblePauseButton>();
        Assert.True(pause.IsElementActive());
        pause.Interact();
        // Each Interact toggles pause, which switches the button's sprite between "playImage" and
        // "pauseImage".
        Assert.True(EngineHost.RunUntil(() => pauseImage.sprite.name == "playImage", 2));
        pause.Interact();
        Assert.True(EngineHost.RunUntil(() => pauseImage.sprite.name == "pauseImage", 2));

        Assert.True(EngineHost.RunUntil(() => ReadRows().Count(r => r.IsElementActive()) == 2, 10));
        AccessibleTextElement first = ReadRows()[0];
        Assert.Equal("A fox found a key.", first.GetText());
        // The narration row can be read out but is neither active nor interactable; only the two
        // choice rows are.
        Assert.False(first.IsElementActive());
        Assert.False(first.IsInteractable());
        Assert.Equal(new[] { "Follow the river", "Climb the hill" }, ReadRows().Where(r => r.IsElementActive()).Select(r => r.GetText()));

        ReadRows().First(r => r.IsElementActive()).Interact();
        Assert.True(EngineHost.RunUntil(() => ReadRows().Any(r => r.GetText() == "The End" && r.IsElementActive()), 8));
        // Choosing the end row loads the main menu in the next frame.
        ReadRows().First(r => r.GetText() == "The End").Interact();
        EngineHost.Frame();
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void AccessibleMenuElements()
    {
        Transform root = MenuScene();
        EngineHost.Frame();
        GameObject point = Node("CheckPoint", root, false);
        point.AddComponent<CheckPointButton>().image = point.AddComponent<Image>();
        AccessibleCheckPoints readPoint = point.AddComponent<AccessibleCheckPoints>();
        point.SetActive(true);
        Assert.True(readPoint.IsElementActive());
        // A checkpoint that has not been played answers with a pop-up instead of jumping.
        readPoint.Interact();
        Assert.Equal(new[] { "You have not played this path yet." }, popUps);

        GameObject check = Node("Check");
        // Setting 1 binds the check mark to the parental lock, so one interaction turns the lock
        // off.
        SettingsCheckMark mark = C<SettingsCheckMark>("ParentalLock", root, ("setting", 1), ("check", check));
        AccessibleCheckBox box = mark.gameObject.AddComponent<AccessibleCheckBox>();
        box.checkMark = mark;
        Assert.True(box.IsElementActive());
        box.Interact();
        Assert.False(Settings.parentalLock);
        Assert.False(check.activeSelf);
        // A check box with no bound check mark reports itself inactive.
        Assert.False(Add<AccessibleCheckBox>("Unbound", root).IsElementActive());

        TextMeshProUGUI title = SB.Text("Title", root);
        title.text = "Settings";
        AccessibleHeader header = title.gameObject.AddComponent<AccessibleHeader>();
        Assert.True(header.IsElementActive());
        // The header reads its title followed by fixed guidance about the back button. It goes
        // silent once its text component is disabled.
        Assert.Equal("Settings. To go back to previous screen locate the back button in the upper left corner.", header.GetText());
        title.enabled = false;
        Assert.False(header.IsElementActive());
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void Layout()
    {
        Globals();
        Transform root = Node("Canvas").transform;
        Dictionary<string, Func<Vector2>> probes = new Dictionary<string, Func<Vector2>>();
        Vector2 Size(Component c) => c.GetComponent<RectTransform>().sizeDelta;
        T Make<T>(Func<T, Vector2> probe) where T : Component
        {
            // Each scaler is added inactive and gets a probe for the value it is expected to
            // change. It is activated only after every one is built.
            T c = Add<T>(typeof(T).Name, root, false);
            probes[typeof(T).Name] = () => probe(c);
            return c;
        }
        RectTransform Rect(string name, Transform parent)
        {
            RectTransform rect = Node(name, parent).GetComponent<RectTransform>();
            rect.sizeDelta = new Vector2(100, 50);
            return rect;
        }

        Set(Make<IconScale>(Size), "sizeFactor", 0.5f);
        RectTransform button = Rect("SettingsButton", root), entry = Rect("Entry", root);
        Make<SettingsPanelScale>(c => button.sizeDelta).buttons = new[] { button };
        // The list's one child is the entry it sizes, at 0.8 of the screen scale; its probe reads
        // that entry's size.
        Set(Make<ListScale>(c => entry.sizeDelta), "children", new[] { new LayoutChildren { rect = entry, screenScalePercentage = 0.8f } });
        Make<MaskScale>(c => c.GetComponent<RectTransform>().offsetMax);
        Make<MenuPanelScale>(Size);
        Make<PlayerPanelScale>(Size);
        PlayerSliderScale slider = Make<PlayerSliderScale>(Size);
        foreach (string field in new[] { "handle", "handleArea", "fillArea" }) Set(slider, field, Rect(field, slider.transform));
        RibbonScale ribbon = Make<RibbonScale>(Size);
        Set(ribbon, "text", SB.Text("Text", ribbon.transform));
        Make<ScrollRectRepositioner>(Size);
        TextBoxScale box = Set(Make<TextBoxScale>(Size), "widthFactor", 0.8f);
        Set(box, "text", SB.Text("Text", box.transform));
        Make<GalleryIconLayout>(c => c.GetComponent<GridLayoutGroup>().cellSize).gameObject.AddComponent<GridLayoutGroup>();
        NodePool pool = Make<NodePool>(c => c.scrollRect.GetComponent<RectTransform>().sizeDelta);
        pool.scrollRect = Add<ScrollRect>("Scroll", root);
        pool.layOut = Rect("Rows", pool.scrollRect.transform);
        // An empty element array gives the pool nothing to lay out, so only its scroll rect is
        // resized.
        pool.elements = new TextElement[0];
        Make<MainMenuMaskScale>(Size);
        Make<ScrollerScale>(Size);
        Make<AnchorPosition>(c => c.GetComponent<RectTransform>().anchoredPosition).Offset = new Vector2(0.1f, 0.1f);
        Make<TextLayoutReset>(c => new Vector2(c.GetComponent<VerticalLayoutGroup>().spacing, 0)).gameObject.AddComponent<VerticalLayoutGroup>();

        // Values read before activation serve as the baseline. Every probe must differ from it
        // after one frame.
        Dictionary<string, Vector2> unset = probes.ToDictionary(p => p.Key, p => p.Value());
        foreach (Transform child in root) child.gameObject.SetActive(true);
        EngineHost.Frame();
        Dictionary<string, Vector2> portrait = probes.ToDictionary(p => p.Key, p => p.Value());
        Assert.DoesNotContain(probes.Keys, k => portrait[k] == unset[k]);
        // With sizeFactor 0.5 the icon comes out at 540 in portrait.
        Assert.Equal("(540.00, 540.00)", portrait["IconScale"].ToString());

        // The screen watcher raises the flip in this frame; TextBoxScale measures in the next.
        EngineHost.SetScreen(2048, 1536);
        EngineHost.Frame();
        EngineHost.Frame();
        Assert.DoesNotContain(probes.Keys, k => probes[k]() == portrait[k]);
        // 0.5 × 864 = 432 and 0.1 × 864 = 86.4, so the icon and anchor probes scale against the
        // same base in landscape.
        Assert.Equal("(432.00, 432.00)", probes["IconScale"]().ToString());
        Assert.Equal("(86.40, 86.40)", probes["AnchorPosition"]().ToString());
        Assert.Equal("(2048.00, 1311.36)", probes["MainMenuMaskScale"]().ToString());
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void CryptoRoundTrip()
    {
        string secret = CryptoUtility.Encrypt("BonusBook", "key-one");
        Assert.DoesNotContain("BonusBook", secret);
        Assert.Equal("BonusBook", CryptoUtility.Decrypt(secret, "key-one"));
        string wrongKey = null;
        // A wrong key may throw or may return other text. Both count as passing, as long as the
        // original name does not come back.
        try { wrongKey = CryptoUtility.Decrypt(secret, "key-two"); } catch (CryptographicException) { }
        Assert.NotEqual("BonusBook", wrongKey);
    }

    [Fact]
    public void SaveFiles()
    {
        // No MoreGames save exists at the start, so LoadGame returns null instead of an empty
        // object.
        Assert.Null(SaveLoadManager.LoadGame<MoreGames>("MoreGames"));
        SaveLoadManager.SaveGame(new MoreGames { twitter = 1, data = new[] { new MoreGameData { name = "Tale", icon = Blank("tale", 32, 16) } } }, "MoreGames");
        MoreGames loaded = SaveLoadManager.LoadGame<MoreGames>("MoreGames");
        // A saved sprite survives the round trip with its width of 32, alongside the plain fields.
        Assert.Equal(new object[] { 1, "Tale", 32 }, new object[] { loaded.twitter, loaded.data[0].name, loaded.data[0].icon.texture.width });
        SaveLoadManager.ClearSaveFile("MoreGames");
        Assert.Null(SaveLoadManager.LoadGame<MoreGames>("MoreGames"));
    }
}
