/*
 * Drives menus, pop-ups, the rating question, the gallery, the checkpoint map and the parental
 * gate end to end through EngineHost. Each test first writes any save files it needs with
 * SaveLoadManager. It then builds a scene, either a menu scene from a SceneBuilder lambda
 * registered with SceneManager or a story through StartStory. After that it taps GameObjects,
 * advances frames or time, and asserts on UI state. The static helpers find pop-up panels, overlay
 * text and gate parts by child name, so renaming those children in the builders breaks every test
 * that reads them. Every test ends by asserting that EngineHost recorded no exceptions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Audio;
using Data;
using Evmerex.CheckPointSystem;
using MenuSystem;
using Player;
using StoryHost;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static StoryHost.SceneBuilder;
using UObject = UnityEngine.Object;

namespace StoryTests
{
    public class ScreenTests : EngineTest
    {
        /// <summary>
        /// Written into AskRating's googleUrl so that, once the rating is accepted, the tests can
        /// check that EngineHost.OpenedUrls holds exactly this value.
        /// </summary>
        const string StoreUrl = "https://store.example/rate";

        /// <summary>
        /// Takes the first PopUpManager found and looks up its child by name. The panel names
        /// LongText, ShortText and MultiChoice match PopUpType's names, which
        /// PopUpTypeChoosesItsPanel relies on when it passes type.ToString() here.
        /// </summary>
        static Transform PopUp(string panel) => UObject.FindObjectOfType<PopUpManager>().transform.Find(panel);
        static string Message(string panel) => PopUp(panel).Find("Message").GetComponent<TextMeshProUGUI>().text;
        /// <summary>
        /// Reads the Label text under the child named "Button" plus the index, so
        /// Label("MultiChoice", 1) looks for Button1 and then its Label.
        /// </summary>
        static string Label(string panel, int i) => PopUp(panel).Find("Button" + i).Find("Label").GetComponent<TextMeshProUGUI>().text;
        /// <summary>
        /// Uses activeSelf, so a panel counts as shown from its own flag alone, even when a parent
        /// is inactive.
        /// </summary>
        static bool Shown(string panel) => PopUp(panel).gameObject.activeSelf;
        static string Header() => Overlay.GlobalOverlay.transform.Find("Header").GetComponent<TextMeshProUGUI>().text;
        static string Scene() => SceneManager.GetActiveScene().name;
        /// <summary>
        /// Goes through ParentalGateManager.instance on every call, so after a scene reload the
        /// helpers read whichever gate that field then holds.
        /// </summary>
        static GameObject Gate() => ParentalGateManager.instance.parentalGate.gameObject;
        /// <summary>
        /// Passes true, so inactive buttons are included and the answer checks see every button
        /// under the gate, shown or not.
        /// </summary>
        static ParentalGateButton[] GateButtons() => Gate().GetComponentsInChildren<ParentalGateButton>(true);
        static RectTransform Rect(Component c) => c.GetComponent<RectTransform>();

        /// <summary>
        /// One frame runs after the tap, so whatever the reply sets off on the following frame has
        /// run before the caller asserts.
        /// </summary>
        static void Answer(string panel, int button)
        {
            EngineHost.Tap(PopUp(panel).Find("Button" + button).gameObject);
            EngineHost.Frame();
        }

        /// <summary>
        /// The sum the gate's question asks for, read from the question shown.
        /// </summary>
        static int GateSum()
        {
            string question = Gate().transform.Find("Question").GetComponent<TextMeshProUGUI>().text;
            // Only one-digit operands match, and the text must have exactly this form, including
            // the space before the question mark. For example, "What is 3 + 4 ?" gives 3 and 4 and
            // a sum of 7, so sums run from 0 to 18. The question itself is the failure message, so
            // a mismatch shows the actual text.
            Match m = Regex.Match(question, @"^What is (\d) \+ (\d) \?$");
            Assert.True(m.Success, question);
            return int.Parse(m.Groups[1].Value) + int.Parse(m.Groups[2].Value);
        }

        static ParentalGateButton RightAnswer()
        {
            string sum = GateSum().ToString();
            // Assert.Single fails when no button, or more than one, shows the sum. Picking the
            // right answer therefore also checks that it is offered exactly once.
            return Assert.Single(GateButtons(), b => b.Text.text == sum);
        }

        /// <summary>
        /// The globals, then the menu scene "MainMenu" as the build makes it.
        /// </summary>
        static void Load(System.Action build)
        {
            // The build action runs when "MainMenu" loads, not when it is registered. Anything it
            // assigns, such as MenuScene's root, is therefore set only after LoadScene, and two
            // frames then run before this returns.
            Globals();
            SceneManager.RegisterScene("MainMenu", build);
            SceneManager.LoadScene("MainMenu");
            EngineHost.Frame();
            EngineHost.Frame();
        }

        /// <summary>
        /// The menu scene with its main menu and the given menus.
        /// </summary>
        static Transform MenuScene(params (string title, int id)[] menus)
        {
            // root stays null until the build lambda runs inside Load, so it is only read after
            // Load returns.
            Transform root = null;
            Load(() =>
            {
                root = Node("MainMenu").transform;
                Menu main = Menu("Main Menu", 0, root);
                main.gameObject.SetActive(true);
                // The main menu, with id 0 and already active, comes first in the array given to
                // Screens, followed by one menu per argument. MenuScene(("Checkpoints", 1)) builds
                // menus 0 and 1.
                Screens(root, new[] { main }.Concat(menus.Select(m => Menu(m.title, m.id, root))).ToArray());
            });
            return root;
        }

        static void RegisterBook()
        {
            // The sample book is serialized to JSON and read back with JsonUtility, so the story
            // scene is built from a Book that passed through that JSON form. It is registered
            // under that book's name.
            Book book = JsonUtility.FromJson<Book>(SampleBook().ToJsonString());
            SceneManager.RegisterScene(book.name, () => SceneBuilder.Story(book));
        }

        static void SaveAt(int chapter, int node)
        {
            // Stores a reading position in the "Save" file. Illustrations and
            // RatingIsAskedOnceAndBookUnlockedOnce call this with chapter 1, node 5 before
            // StartStory and then wait for chapter 1's illustration row.
            ReadingProgress progress = new ReadingProgress { bookName = "SampleBook", chapterId = chapter, nodeId = node };
            SaveLoadManager.SaveGame(new ReadingSaveData { saveSlot = progress }, "Save");
        }

        static void Visited(params int[] chapters)
        {
            // Visited chapters go into a GallerySave stored under the book's name. This is a
            // different file from the "Gallery" GallerySave that holds unlocked images.
            SaveLoadManager.SaveGame(new GallerySave { chapterVisited = chapters }, "SampleBook");
        }

        static T Sprites<T>(T button) where T : CheckPointButton
        {
            // Each of the four sprite fields gets a blank sprite named after the field. Asserts on
            // image.sprite.name, such as "norm" or "questionMark", then tell which state the
            // button chose.
            button.image = button.gameObject.AddComponent<Image>();
            foreach (string sprite in new[] { "norm", "pressed", "questionMark", "questionMarkPressed" })
            {
                Set(button, sprite, Blank(sprite));
            }
            return button;
        }

        static CheckPointChoiceButton Checkpoint(int chapter, int node, Transform map)
        {
            // The node is named after the chapter and the progress always targets SampleBook, so
            // Checkpoint(1, 5, map) points at chapter 1, node 5.
            CheckPointChoiceButton button = Sprites(Add<CheckPointChoiceButton>("Chapter" + chapter, map));
            button.Progress = new ReadingProgress { bookName = "SampleBook", chapterId = chapter, nodeId = node };
            return button;
        }

        static void GoTo(CheckPointChoiceButton checkpoint)
        {
            // Menu 1 is opened first because the checkpoint buttons hang under it. The tap then
            // raises the "go to this path" question, and button 0 confirms it.
            MenuManager.LoadMenu(1, true);
            EngineHost.Tap(checkpoint.gameObject);
            Answer("MultiChoice", 0);
        }

        /// <summary>
        /// A bonus story's button in the menu: its lock, PlayStoryButton and the click handler.
        /// </summary>
        static GameObject BonusButton()
        {
            // Node is called with false, and the object is switched on only at the end, after
            // every field of the three components is set. None of them becomes active with empty
            // fields.
            GameObject go = Node("BonusStory", null, false);
            StoryUnlockButtonHandler handler = go.AddComponent<StoryUnlockButtonHandler>();
            Set(handler, "buttonImage", go.AddComponent<Image>());
            Set(handler, "iconImage", Add<Image>("Icon", go.transform));
            Set(handler, "bookName", "BonusBook");
            handler.text = Text("Title", go.transform);
            PlayStoryButton story = go.AddComponent<PlayStoryButton>();
            Set(story, "sceneToLoad", "BonusBook");
            Set(story, "startNewGame", true);
            PlayAdditionalContentButton bonus = go.AddComponent<PlayAdditionalContentButton>();
            // PlayAdditionalContentButton.OnClick is wired as the click handler. The unlock
            // handler and the PlayStoryButton it uses are set right after, still before
            // activation.
            Button(go, bonus.OnClick);
            Set(bonus, "unlockHandler", handler);
            Set(bonus, "storyButton", story);
            Set(bonus, "originalBookName", "SampleBook");
            go.SetActive(true);
            return go;
        }

        [Fact]
        public void Illustrations()
        {
            // Resuming at chapter 1, node 5 lets the story reach its first illustration. Until
            // then the bonus book is locked, so the first tap only shows the LongText notice.
            SaveAt(1, 5);
            Host host = StartStory(null, false);
            List<string> sounds = new List<string>();
            EventManager.soundEvent.AddListener((name, type) => sounds.Add(name));
            Set(UObject.FindObjectOfType<AskRating>(), "googleUrl", StoreUrl);
            SceneManager.RegisterScene("BonusBook", () => Node("Bonus"));
            GameObject bonus = BonusButton();

            EngineHost.Tap(bonus);
            Assert.Equal("You need to finish the SampleBook in order unlock this story.", Message("LongText"));
            Answer("LongText", 0);

            // Reaching the illustration is checked as one step: the row appears, image 1 is
            // unlocked in the gallery, BonusBook is recorded as unlocked, the Achievement sound
            // plays once, and the rating question is shown.
            Assert.True(EngineHost.RunUntil(() => Shown("MultiChoice"), 4));
            Assert.Contains(host.Rows(), r => r.StartsWith("1 Illustration"));
            Assert.Equal(new[] { 1 }, SaveLoadManager.LoadGame<GallerySave>("Gallery").unlocked);
            Assert.Equal(new[] { "BonusBook" }, SaveLoadManager.LoadGame<UnlockContentFile>("unlocked").booksUnlocked);
            Assert.Equal(new[] { "Achievement" }, sounds);
            Assert.Equal("Did you like our story? Please rate our app", Message("MultiChoice"));
            Assert.Equal("Yes No", Label("MultiChoice", 0) + " " + Label("MultiChoice", 1));

            // With the default settings, Yes opens the parental gate instead of the store. Only
            // the right answer opens the stored URL, closes the gate and leaves the game unpaused.
            Answer("MultiChoice", 0);
            Assert.True(Gate().activeSelf);
            Assert.Empty(EngineHost.OpenedUrls);
            EngineHost.Tap(RightAnswer().gameObject);
            Assert.Equal(new[] { StoreUrl }, EngineHost.OpenedUrls);
            Assert.False(Gate().activeSelf);
            Assert.False(Settings.isPaused);

            // The button is switched off and on, so its components' enable handling runs again
            // with the unlock now saved. The next tap then loads BonusBook as a new game.
            bonus.SetActive(false);
            bonus.SetActive(true);
            EngineHost.Tap(bonus);
            EngineHost.Frame();
            Assert.Equal("BonusBook", Scene());
            Assert.True(SelectionManager.StartNewGame);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void RatingIsAskedOnceAndBookUnlockedOnce()
        {
            // Same start as Illustrations, but with the parental lock off, so no gate appears.
            SaveAt(1, 5);
            StartStory(null, false);
            Settings.parentalLock = false;
            List<string> sounds = new List<string>();
            EventManager.soundEvent.AddListener((name, type) => sounds.Add(name));
            Set(UObject.FindObjectOfType<AskRating>(), "googleUrl", StoreUrl);
            Assert.True(EngineHost.RunUntil(() => Shown("MultiChoice"), 4));

            // After No, the saved settings record that the rating was asked. A later screen flip
            // then neither shows the question again nor repeats the sound or the unlocks.
            Answer("MultiChoice", 1);
            Assert.False(Shown("MultiChoice"));
            Assert.False(Gate().activeSelf);
            Assert.Empty(EngineHost.OpenedUrls);
            Assert.True(SaveLoadManager.LoadGame<SettingsSave>("Settings").askedToRate);

            EventManager.TriggerEvent("OnScreenFlip");
            EngineHost.Run(0.2f);
            Assert.False(Shown("MultiChoice"));
            Assert.Equal(new[] { "Achievement" }, sounds);
            Assert.Equal(new[] { 1 }, SaveLoadManager.LoadGame<GallerySave>("Gallery").unlocked);
            Assert.Equal(new[] { "BonusBook" }, SaveLoadManager.LoadGame<UnlockContentFile>("unlocked").booksUnlocked);

            // Raising AskRating directly still shows the question. With the lock off, Yes opens
            // the store URL straight away.
            EventManager.TriggerEvent("AskRating");
            Answer("MultiChoice", 0);
            Assert.False(Gate().activeSelf);
            Assert.Equal(new[] { StoreUrl }, EngineHost.OpenedUrls);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void Gallery()
        {
            // Icon ids are index + 1, so unlocking id 2 leaves the second icon unlocked (frame
            // sprite, picture shown) and the first one locked (locked sprite, picture hidden).
            SaveLoadManager.SaveGame(new GallerySave { unlocked = new[] { 2 } }, "Gallery");
            GalleryIcon[] icons = new GalleryIcon[2];
            GalleryLargeImage large = null;
            AudioManager flips = null;
            MenuLoader open = null;
            Load(() =>
            {
                Transform root = Node("MainMenu").transform;
                Menu main = Menu("Main Menu", 0, root), gallery = Menu("Gallery", 3, root);
                for (int i = 0; i < icons.Length; i++)
                {
                    icons[i] = Add<GalleryIcon>("Icon" + i, gallery.transform);
                    icons[i].id = i + 1;
                    icons[i].gameObject.AddComponent<Image>();
                    icons[i].image = Add<Image>("Ending", icons[i].transform);
                    icons[i].image.sprite = Blank("ending" + (i + 1));
                    icons[i].lockedSprite = Blank("locked");
                    icons[i].unlockedSprite = Blank("frame");
                    Button(icons[i].gameObject, icons[i].OnClick);
                }
                Set(gallery.gameObject.AddComponent<GalleryManager>(), "icons", icons);
                // Built inactive. GalleryEventListener keeps a reference to it, and CheckpointMap
                // later finds the large image through that listener.
                large = Add<GalleryLargeImage>("LargeImage", root, false);
                large.gameObject.AddComponent<Image>();
                Add<GalleryEventListener>("GalleryListener", root).largeImage = large;
                // The flip listener is built inactive and activated only after its audio source
                // and clip are set.
                MenuPageFlipListener flip = Add<MenuPageFlipListener>("PageFlip", root, false);
                flips = flip.gameObject.AddComponent<AudioManager>();
                Set(flip, "audioSource", flips);
                Set(flip, "clips", new[] { Clip("flip", 0.5f) });
                flip.gameObject.SetActive(true);
                open = Add<MenuLoader>("OpenGallery", main.transform);
                open.menuToLoad = gallery;
                Button(open.gameObject, open.OnClick);
                main.gameObject.SetActive(true);
                Screens(root, main, gallery);
            });

            EngineHost.Tap(open.gameObject);
            Assert.Equal("Gallery", Header());
            Assert.Equal("locked", icons[0].GetComponent<Image>().sprite.name);
            Assert.False(icons[0].image.gameObject.activeSelf);
            Assert.Equal("frame", icons[1].GetComponent<Image>().sprite.name);
            Assert.True(icons[1].image.gameObject.activeSelf);

            // Opening an unlocked icon shows its ending sprite, plays the flip clip and grows the
            // image to 1080 by 1080 within the limit. The == used there is Vector2's tolerant
            // comparison, so rounding noise still counts as equal.
            EngineHost.Tap(icons[1].gameObject);
            Assert.True(large.gameObject.activeSelf);
            Assert.Equal("ending2", large.GetComponent<Image>().sprite.name);
            Assert.Equal("flip", flips.audioSource.clip.name);
            Assert.True(flips.audioSource.isPlaying);
            Assert.True(EngineHost.RunUntil(() => Rect(large).sizeDelta == new Vector2(1080, 1080), 1));
            // (540, 960) is the middle of the 1080 by 1920 screen that the layout test's numbers
            // also assume.
            Assert.Equal(new Vector3(540, 960, 0), Rect(large).position);

            // A locked icon only explains itself in the LongText panel.
            EngineHost.Tap(icons[0].gameObject);
            Assert.Equal("You have not discovered this ending yet!", Message("LongText"));
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void CheckpointMap()
        {
            // Chapter 1 is marked visited and image 1 unlocked. Of the three checkpoints only
            // chapter 2 is therefore unseen, and the ending with unlockId 1 shows its normal
            // sprite, giving "norm norm questionMark norm".
            Visited(1);
            SaveLoadManager.SaveGame(new GallerySave { unlocked = new[] { 1 } }, "Gallery");
            Host host = StartStory();
            Transform map = MenuPool.GetMenu(1).transform;
            CheckPointChoiceButton here = Checkpoint(0, 0, map), river = Checkpoint(1, 5, map), unseen = Checkpoint(2, 9, map);
            foreach (CheckPointChoiceButton point in new[] { here, river })
            {
                // Only the first two checkpoints get a shake, with a short idle time of 0.05 to
                // 0.1, so any shake shows within the run below.
                CheckpointShake shake = point.gameObject.AddComponent<CheckpointShake>();
                shake.ChapterId = point.Progress.chapterId;
                shake.BookName = "SampleBook";
                Set(shake, "idleTimeMin", 0.05f);
                Set(shake, "idleTimeMax", 0.1f);
            }
            // River is moved off zero by hand. Opening the map puts it back at zero, and it stays
            // there while the chapter 0 checkpoint, where the story is, starts moving.
            Rect(river).anchoredPosition = new Vector2(5, 5);
            CheckPointEndingButton ending = Sprites(Add<CheckPointEndingButton>("Ending", map));
            Set(ending, "unlockId", 1);
            Set(ending, "spriteToShow", Blank("tower"));
            FooterCheckPoint footer = Add<FooterCheckPoint>("Footer", host.Scene.player.transform.parent);
            Set(footer, "menuId", 1);
            Button(footer.gameObject, footer.OnClick);
            EngineHost.Run(0.5f);

            // The footer opens menu 1, the map, and pauses the game.
            EngineHost.Tap(footer.gameObject);
            Assert.True(map.gameObject.activeSelf);
            Assert.True(Settings.isPaused);
            Assert.Equal("norm norm questionMark norm", string.Join(" ", new CheckPointButton[] { here, river, unseen, ending }.Select(b => b.image.sprite.name)));
            Assert.Equal(Vector2.zero, Rect(river).anchoredPosition);
            Assert.True(EngineHost.RunUntil(() => Rect(here).anchoredPosition != Vector2.zero, 1));
            Assert.Equal(Vector2.zero, Rect(river).anchoredPosition);

            // The unseen checkpoint and the current one only show LongText notices and never ask
            // to travel.
            EngineHost.Tap(unseen.gameObject);
            Assert.Equal("You have not played this path yet.", Message("LongText"));
            EngineHost.Tap(here.gameObject);
            Assert.Equal("You are already here.", Message("LongText"));
            Assert.False(Shown("MultiChoice"));
            // The ending button opens the same large image the gallery uses, showing its own
            // spriteToShow.
            EngineHost.Tap(ending.gameObject);
            GalleryLargeImage large = UObject.FindObjectOfType<GalleryEventListener>().largeImage;
            Assert.True(large.gameObject.activeSelf);
            Assert.Equal("tower", large.GetComponent<Image>().sprite.name);
            large.Close();

            // No keeps the map open. Yes closes it, unpauses, stays in the SampleBook scene and
            // saves chapter 1 as the reading position.
            EngineHost.Tap(river.gameObject);
            Assert.Equal("Would you like to go to this path?", Message("MultiChoice"));
            Answer("MultiChoice", 1);
            Assert.True(map.gameObject.activeSelf);
            EngineHost.Tap(river.gameObject);
            Answer("MultiChoice", 0);
            Assert.False(map.gameObject.activeSelf);
            Assert.False(Settings.isPaused);
            Assert.Equal("SampleBook", Scene());
            Assert.Equal(1, SaveLoadManager.LoadGame<ReadingSaveData>("Save").saveSlot.chapterId);
            // After the jump the rows must come to include a "0 Normal" row that mentions tower,
            // and none may mention fox.
            Assert.True(EngineHost.RunUntil(() => host.Rows().Any(r => r.StartsWith("0 Normal") && r.Contains("tower")), 1));
            Assert.DoesNotContain(host.Rows(), r => r.Contains("fox"));
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void CheckpointLoadedInPlaceStartsItsChapterAgain()
        {
            // Both chapters are visited. askedToRate is set so that reaching chapter 1's
            // illustration does not raise the rating question on the MultiChoice panel that GoTo
            // answers.
            Visited(0, 1);
            Host host = StartStory();
            Settings.askedToRate = true;
            Transform map = MenuPool.GetMenu(1).transform;
            CheckPointChoiceButton key = Checkpoint(0, 0, map), river = Checkpoint(1, 5, map);
            GoTo(river);
            Assert.True(EngineHost.RunUntil(() => host.Rows().Any(r => r.StartsWith("1 Illustration")), 3));
            // Jumping to chapter 0 and back to chapter 1 in the same scene must restart chapter 1.
            // One frame later a single row is left, cut to its first 8 characters "0 Normal", and
            // the play time is back within 0 to 0.5.
            GoTo(key);
            GoTo(river);
            EngineHost.Frame();
            Assert.Equal(new[] { "0 Normal" }, host.Rows().Select(r => r.Substring(0, 8)));
            Assert.InRange(BaseNodePlayer.PlayTime, 0, 0.5f);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void CheckpointFromTheMenuSceneLoadsTheBook()
        {
            // From the menu scene the checkpoint loads the registered SampleBook scene as a
            // continued game, not a new one. The element for node 5 must then become active within
            // the limit.
            Visited(0, 1);
            MenuScene(("Checkpoints", 1));
            RegisterBook();
            GoTo(Checkpoint(1, 5, MenuPool.GetMenu(1).transform));
            EngineHost.Frame();
            Assert.Equal("SampleBook", Scene());
            Assert.False(SelectionManager.StartNewGame);
            Assert.True(EngineHost.RunUntil(() => NodePool._Instance.elements.Any(
                e => e.gameObject.activeSelf && e.Node != null && e.Node.id == 5), 1));
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void CheckpointMapLayoutZoomAndDrag()
        {
            // The screen is 1080 wide and 1920 high here. The map is 1000 by 3000, with one icon
            // at cell (1, 2) and one line from (3, 1).
            Transform root = MenuScene();
            RectTransform map = Node("Map", root, false).GetComponent<RectTransform>();
            map.sizeDelta = new Vector2(1000, 3000);
            map.gameObject.AddComponent<CheckpointsZoomHelper>();
            Add<CheckPointZoom>("Zoom", root).objToScale = map;
            CheckPoint icon = Add<CheckPoint>("Icon", map), line = Add<CheckPoint>("Line", map);
            Set(Set(icon, "x", 1), "y", 2);
            Set(Set(Set(line, "x", 3), "y", 1), "isLine", true);
            map.gameObject.SetActive(true);

            // An icon is 0.905 / 6.1 of the short side (1080), a gap 0.7 of an icon.
            float size = 1080 * 0.905f / 6.1f, gap = 0.7f * size;
            // Worked: size = 1080 × 0.905 / 6.1 ≈ 160.23 and gap ≈ 112.16. The icon's x is
            // therefore 32.4 + 272.39 ≈ 304.79 and its y is −32.4 + 544.78 ≈ 512.38, one and two
            // icon-plus-gap steps in.
            Assert.Equal(size, Rect(icon).sizeDelta.x, 0.01);
            Assert.Equal(32.4f + size + gap, Rect(icon).anchoredPosition.x, 0.01);
            Assert.Equal(-32.4f + 2 * (size + gap), Rect(icon).anchoredPosition.y, 0.01);
            // The line spans two icons and three gaps, 320.46 + 336.48 ≈ 656.94 wide, and is one
            // gap, about 112.16, high.
            Assert.Equal(3 * gap + 2 * size, Rect(line).sizeDelta.x, 0.01);
            Assert.Equal(gap, Rect(line).sizeDelta.y, 0.01);
            // The margin is 0.16 of the short side: 172.8.
            Assert.Equal(new Vector3(540, 1920 - 1500 - 172.8f, 0), map.position);
            // The map starts with its top edge 172.8 below the screen top (247.2 + 1500 = 1747.2).
            // A huge drag is clamped so the right edge meets the screen edge (580 + 500 = 1080)
            // and the bottom edge sits 172.8 up (1672.8 − 1500).
            EngineHost.Drag(map.gameObject, new Vector2(5000, 5000));
            Assert.Equal(new Vector3(580, 1500 + 172.8f, 0), map.position);

            // Holding Z scales the map by about one per unit of run, reaching 1.5 after 0.5, and
            // it stops at 2 however long the key is held.
            Input.SetKey(KeyCode.Z, true);
            EngineHost.Run(0.5f);
            Assert.Equal(1.5f, map.localScale.x, 0.05);
            EngineHost.Run(0.6f);
            Input.SetKey(KeyCode.Z, false);
            Assert.Equal(2f, map.localScale.x);
            // At scale 2 the map is 2000 by 6000. The same clamps give a left edge at 0 (1000 −
            // 1000), and the opposite drag gives a right edge at 1080 (80 + 1000) and a top edge
            // at 1747.2 (−1252.8 + 3000).
            EngineHost.Drag(map.gameObject, new Vector2(5000, 5000));
            Assert.Equal(new Vector3(1000, 3000 + 172.8f, 0), map.position);
            EngineHost.Drag(map.gameObject, new Vector2(-5000, -9000));
            Assert.Equal(new Vector3(80, 1920 - 3000 - 172.8f, 0), map.position);

            // Holding X zooms back to 1. y returns to the starting 247.2, while x only has to land
            // between 500 and 580.
            Input.SetKey(KeyCode.X, true);
            EngineHost.Run(1.1f);
            Input.SetKey(KeyCode.X, false);
            Assert.Equal(1f, map.localScale.x);
            Assert.InRange(map.position.x, 500, 580);
            Assert.Equal(1920 - 1500 - 172.8f, map.position.y, 0.01);

            // After switching to 1920 by 1080 and raising OnScreenFlip, the icon is resized to 810
            // × 0.905 / 6.1 ≈ 120.17.
            EngineHost.SetScreen(1920, 1080);
            EventManager.TriggerEvent("OnScreenFlip");
            Assert.Equal(810 * 0.905f / 6.1f, Rect(icon).sizeDelta.x, 0.01);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void Menus()
        {
            // The listener records every background colour sent. The menu sends the lighter colour
            // on load and the dark one after Toggle, which also shows the global panel.
            Color dark = new Color(0.1f, 0.1f, 0.2f), light = new Color(0.9f, 0.9f, 1f);
            List<Color> backgrounds = new List<Color>();
            EventManager.backgroundColorChange.AddListener(backgrounds.Add);
            GlobalPanel panel = null;
            PrototypeMainMenu main = null;
            Menu settings = null;
            MenuLoader open = null;
            PlayStoryButton play = null;
            RegisterBook();
            Load(() =>
            {
                Transform root = Node("MainMenu").transform;
                panel = Add<GlobalPanel>("GlobalPanel", root);
                main = Add<PrototypeMainMenu>("Main", root, false);
                main.title = "Main Menu";
                main.backgroundColor = dark;
                main.lighterBackgroundColor = light;
                main.maskScale = Add<MainMenuMaskScale>("Mask", main.transform);
                settings = Menu("Settings", 2, root);
                open = Add<MenuLoader>("OpenSettings", main.transform);
                open.menuToLoad = settings;
                Button(open.gameObject, open.OnClick);
                play = Add<PlayStoryButton>("Play", main.transform);
                Set(Set(play, "sceneToLoad", "SampleBook"), "startNewGame", true);
                Button(play.gameObject, play.OnClick);
                main.gameObject.SetActive(true);
                Screens(root, main, settings);
            });
            Assert.Equal(light, backgrounds.Last());
            Assert.False(panel.gameObject.activeSelf);
            main.Toggle();
            Assert.Equal(dark, backgrounds.Last());
            Assert.True(panel.gameObject.activeSelf);

            EngineHost.Tap(open.gameObject);
            Assert.True(settings.gameObject.activeSelf);
            Assert.Equal("Settings", Header());
            MenuManager.Back();
            Assert.False(settings.gameObject.activeSelf);
            Assert.True(main.gameObject.activeSelf);
            Assert.Equal("Main Menu", Header());

            // StartNewGame is cleared first so that the assert after the load shows the play
            // button set it. The load then takes two frames.
            SelectionManager.StartNewGame = false;
            EngineHost.Tap(play.gameObject);
            EngineHost.Frame();
            EngineHost.Frame();
            Assert.Equal("SampleBook", Scene());
            Assert.True(SelectionManager.StartNewGame);
            Assert.Equal("SampleBook", Header());
            // In the story only the Back overlay button is shown, not Checkpoint, Share or Info.
            Assert.Equal(new[] { false, false, true, false }, new[] { "Checkpoint", "Share", "Back", "Info" }.Select(
                b => Overlay.GlobalOverlay.transform.Find(b).gameObject.activeSelf));

            // The footer sits next to the player and opens menu 1. The SceneLoader added inside
            // that menu leads back to MainMenu.
            FooterCheckPoint footer = Add<FooterCheckPoint>("Footer", PlayerManager.instance.transform.parent);
            Set(footer, "menuId", 1);
            Button(footer.gameObject, footer.OnClick);
            SceneLoader leave = Add<SceneLoader>("Leave", MenuPool.GetMenu(1).transform);
            Set(leave, "sceneToLoad", "MainMenu");
            Button(leave.gameObject, leave.OnClick);
            EngineHost.Run(0.5f);
            EngineHost.Tap(footer.gameObject);
            // PlayTime is read right after the map opens. It must not move over the next 0.5 of
            // run while paused, and once Back closes the map it must climb more than 0.2 past this
            // value within 1.5.
            float paused = BaseNodePlayer.PlayTime;
            Assert.True(MenuPool.GetMenu(1).gameObject.activeSelf);
            Assert.Equal("Checkpoints", Header());
            Assert.False(PlayerManager.instance.footers[0].activeSelf);
            EngineHost.Run(0.5f);
            Assert.Equal(paused, BaseNodePlayer.PlayTime);

            MenuManager.Back();
            Assert.False(MenuPool.GetMenu(1).gameObject.activeSelf);
            Assert.True(PlayerManager.instance.footers[0].activeSelf);
            Assert.Equal("SampleBook", Header());
            Assert.True(EngineHost.RunUntil(() => BaseNodePlayer.PlayTime > paused + 0.2f, 1.5f));

            // Leaving through the map while paused must land in MainMenu with the pause cleared.
            EngineHost.Tap(footer.gameObject);
            EngineHost.Tap(leave.gameObject);
            EngineHost.Frame();
            Assert.Equal("MainMenu", Scene());
            Assert.False(Settings.isPaused);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void MenuStackBaseInStoryAndMenuScene(bool inStory)
        {
            // onBack's argument is recorded for each Back call. In the story case, 0.3 of run
            // passes first.
            List<bool> backs = new List<bool>();
            if (inStory)
            {
                StartStory();
                EngineHost.Run(0.3f);
            }
            else
            {
                MenuScene();
            }
            EventManager.onBack.AddListener(backs.Add);

            // Menu 99 is built in neither scene. Loading it pauses only in the story, and the
            // first Back closes it, unpauses and sends false.
            MenuManager.LoadMenu(99, true);
            Assert.Equal(inStory, Settings.isPaused);
            MenuManager.Back();
            Assert.False(Gate().activeSelf);
            Assert.False(Settings.isPaused);
            Assert.Equal(new[] { false }, backs);

            // The second Back, with no menu open, leaves for MainMenu. It sends true and leaves a
            // reading save only when coming from the story, and main menu 0 is active in both
            // cases.
            MenuManager.Back();
            EngineHost.Frame();
            Assert.Equal(new[] { false, inStory }, backs);
            Assert.Equal("MainMenu", Scene());
            Assert.Equal(inStory, SaveLoadManager.LoadGame<ReadingSaveData>("Save") != null);
            Assert.True(MenuPool.GetMenu(0).gameObject.activeSelf);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void PopUps()
        {
            MenuScene();
            List<int> pressed = new List<int>();
            EventManager.popUpButton.AddListener(pressed.Add);

            // The icon is null and two labels are given. Only the MultiChoice panel shows, with
            // the labels on buttons 0 and 1 in that order.
            EventManager.popUpEvent.Invoke("Pick a side", null, PopUpType.MultiChoice, "Left", "Right");
            Assert.Equal("False False True", string.Join(" ", new[] { "LongText", "ShortText", "MultiChoice" }.Select(Shown)));
            Assert.Equal("Pick a side", Message("MultiChoice"));
            Assert.Equal("Left Right", Label("MultiChoice", 0) + " " + Label("MultiChoice", 1));

            // Pressing button 1 reports index 1 through popUpButton and hides the panel.
            Answer("MultiChoice", 1);
            Assert.Equal(new[] { 1 }, pressed);
            Assert.False(Shown("MultiChoice"));
            Assert.Empty(EngineHost.Exceptions);
        }

        [Theory]
        [InlineData(PopUpType.LongText, "True False False")]
        [InlineData(PopUpType.ShortText, "False True False")]
        public void PopUpTypeChoosesItsPanel(PopUpType type, string shown)
        {
            // Each type opens only its own panel, found by the type's name, with the given sprite
            // passed through to the Icon unchanged. Its single button 0 closes it.
            MenuScene();
            Sprite icon = Blank("icon");
            EventManager.popUpEvent.Invoke("Hello", icon, type, "OK");
            Assert.Equal(shown, string.Join(" ", new[] { "LongText", "ShortText", "MultiChoice" }.Select(Shown)));
            Assert.Equal("Hello", Message(type.ToString()));
            Assert.Same(icon, PopUp(type.ToString()).Find("Icon").GetComponent<Image>().sprite);

            Answer(type.ToString(), 0);
            Assert.False(Shown(type.ToString()));
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void ParentalGate()
        {
            MenuScene();
            // failSource is read from the gate manager of the scene loaded now.
            AudioSource fail = Get<AudioSource>(ParentalGateManager.instance, "failSource");
            List<string> results = new List<string>();
            EventManager.parentalGateEvent.AddListener((passed, type) => results.Add(passed + " " + type));

            // A right answer reports true with its event type and closes the gate without the fail
            // sound. A wrong answer reports false, also closes the gate and plays the fail sound.
            ParentalGateManager.SetActive(true, ParentalEventType.Share);
            Assert.True(Gate().activeSelf);
            Assert.Equal("ParentalGate", Header());
            EngineHost.Tap(RightAnswer().gameObject);
            Assert.Equal(new[] { "True Share" }, results);
            Assert.False(Gate().activeSelf);
            Assert.False(fail.isPlaying);

            ParentalGateManager.SetActive(true, ParentalEventType.IAP);
            string sum = GateSum().ToString();
            EngineHost.Tap(GateButtons().First(b => b.Text.text != sum).gameObject);
            Assert.Equal(new[] { "True Share", "False IAP" }, results);
            Assert.False(Gate().activeSelf);
            Assert.True(fail.isPlaying);

            // The menu scene loaded again: only its own gate answers, and logs the result once.
            SceneManager.LoadScene("MainMenu");
            // Two frames let the reloaded scene come up before its gate is opened.
            EngineHost.Frame();
            EngineHost.Frame();
            ParentalGateManager.SetActive(true, ParentalEventType.IAP);
            sum = GateSum().ToString();
            // Standard error is swapped for a StringWriter only while the wrong answer is tapped,
            // and restored before any assert. Exactly one Parental_Gate_Event in the capture means
            // a single gate handled the tap.
            System.IO.StringWriter analytics = new System.IO.StringWriter();
            System.IO.TextWriter stderr = System.Console.Error;
            System.Console.SetError(analytics);
            EngineHost.Tap(GateButtons().First(b => b.Text.text != sum).gameObject);
            System.Console.SetError(stderr);
            Assert.Single(Regex.Matches(analytics.ToString(), "Parental_Gate_Event"));
            Assert.False(Gate().activeSelf);
            // The fail source is fetched again from the current instance, which after the reload
            // is the new scene's manager.
            Assert.True(Get<AudioSource>(ParentalGateManager.instance, "failSource").isPlaying);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void ParentalGateQuestionHasOneRightAnswer()
        {
            MenuScene();
            HashSet<string> questions = new HashSet<string>();
            // The 200 rounds sample the gate's questions. Each round must offer the sum exactly
            // once and is closed with Close before the next one opens.
            for (int i = 0; i < 200; i++)
            {
                ParentalGateManager.SetActive(true, ParentalEventType.MoreGames);
                int sum = GateSum();
                questions.Add(Gate().transform.Find("Question").GetComponent<TextMeshProUGUI>().text);
                int[] labels = GateButtons().Select(b => int.Parse(b.Text.text)).ToArray();
                Assert.Single(labels, sum);
                // Wrong labels are compared by absolute value. They must be distinct, lie between
                // 1 and 20, and none may equal the sum, so −7 may not appear beside a sum of 7.
                int[] wrong = labels.Where(v => v != sum).Select(System.Math.Abs).ToArray();
                Assert.Equal(wrong.Length, wrong.Distinct().Count());
                Assert.All(wrong, v => Assert.InRange(v, 1, 20));
                Assert.DoesNotContain(sum, wrong);
                ParentalGateManager.SetActive(false, ParentalEventType.Close);
            }
            // One-digit operands allow at most 100 questions, so more than 20 different ones
            // across 200 rounds shows that the questions vary.
            Assert.True(questions.Count > 20);
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
