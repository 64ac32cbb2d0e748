/*
 * Runs the story reader end to end and checks its pieces. Each story test edits a JSON book,
 * starts it with StartStory, and moves simulated time forward with EngineHost.Run or RunUntil. It
 * then checks the rows shown, the voice, sound and ambience sources, the timer and slider, the
 * saved progress and the inventory. Settings and PlayerManager.instance are static, so a test sets
 * what it needs before starting and reads progress from them afterwards. Every story test ends by
 * asserting that EngineHost.Exceptions is empty. The last three tests call Inventory,
 * PlayerManager.GetRandomPath and StringReplacer.ReplaceNthWord directly, without running a story.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Data;
using Player;
using StoryHost;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace StoryTests
{
    /// <summary>
    /// Derives from EngineTest, which supplies SampleBook, StartStory and the saves folder used
    /// here.
    /// </summary>
    public class StoryTests : EngineTest
    {
        /// <summary>
        /// Reads the static BaseNodePlayer.PlayTime, so it always reflects the chapter that is
        /// playing now, including after a chapter switch or a resume.
        /// </summary>
        static float Play => BaseNodePlayer.PlayTime;

        /// <summary>
        /// The single voice source; its clip name tells which line is voiced, and its time tells
        /// how far into that clip playback is.
        /// </summary>
        static AudioSource Voice(Host host) => host.Scene.single.voice.audioSource;

        /// <summary>
        /// All AudioSources under a background manager; tests pick a track by its clip name rather
        /// than by its position among the children.
        /// </summary>
        static AudioSource[] Sources(Audio.BackgroundAudioManager manager) => manager.GetComponentsInChildren<AudioSource>();

        /// <summary>
        /// The row's "Events" child is what tests tap or drag; its index follows host.Rows(), so in
        /// chapter 0 index 2 is the first choice.
        /// </summary>
        static GameObject Events(Host host, int row) => host.Row(row).transform.Find("Events").gameObject;

        /// <summary>
        /// A clip entry as the book JSON holds it, e.g. Clip("fox_line", 2) gives name "fox_line"
        /// and length 2.
        /// </summary>
        static JsonNode Clip(string name, float length) => new JsonObject { ["name"] = name, ["length"] = length };

        /// <summary>
        /// Indexes chapters by array position inside the first act, not by their id field.
        /// </summary>
        static JsonNode Chapter(JsonNode book, int id) => book["acts"][0]["chapters"][id];

        /// <summary>The sample book with chapter 0 ending at 2.5 s, for tests that only need its choices.</summary>
        static JsonNode ShortBook()
        {
            JsonNode book = SampleBook();
            Chapter(book, 0)["totalPlayTime"] = 2.5f;
            return book;
        }

        /// <summary>
        /// Drops the brackets the reading assistant puts around words, so "[A] [fox]" becomes "A
        /// fox" and one assertion fits both modes.
        /// </summary>
        static string Unmarked(string row) => row.Replace("[", "").Replace("]", "");

        /// <summary>
        /// A one-entry items array of item id, itemName and count, attached to a path so that
        /// following it grants the item.
        /// </summary>
        static JsonNode Items(int id, string name, int howMany) =>
            new JsonArray(new JsonObject { ["item"] = new JsonObject { ["id"] = id, ["itemName"] = name }, ["howMany"] = howMany });

        /// <summary>
        /// The Item carries only an id, so matching is by id; Has(1, 1) true with Has(1, 2) false
        /// shows exactly one key was granted.
        /// </summary>
        static bool Has(int id, int howMany) =>
            PlayerManager.CheckRequirement(new ItemRequirement { reqItems = new[] { new ItemSlot { item = new Item { id = id }, howMany = howMany } } });

        /// <summary>
        /// The file behind the "Save" slot; KeepAndResumeProgress checks it is deleted once the
        /// book ends.
        /// </summary>
        string SavePath => System.IO.Path.Combine(saves, "Save.json");

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ReadChapterWithOneVoiceTrack(bool readingAssistant)
        {
            // With the reading assistant on, every word of a row is shown bracketed, as the
            // expected rows below show.
            Settings.readingAssistant = readingAssistant;
            Host host = StartStory();
            AudioSource[] ambience = Sources(host.Scene.single.ambience);
            AudioSource[] music = Sources(host.Scene.single.music);

            // The second argument is the time limit; the assert fails if the condition is not met
            // within it.
            Assert.True(EngineHost.RunUntil(() => Play > 1f, 2));
            Assert.Equal(new[] { "0 Normal: " + (readingAssistant ? "[A] [fox] [found] a key." : "A fox found a key.") }, host.Rows());
            Assert.Equal("ch0_voice", Voice(host).clip.name);
            Assert.True(Voice(host).isPlaying);
            Assert.True(host.Scene.single.sfx.audioSource.isPlaying && host.Scene.single.sfx.audioSource.clip.name == "forest");
            // The timer counts down as negative minutes and seconds, and either second is accepted
            // because the frame on which Play passes 1 varies.
            Assert.Matches("^-00:0[34]$", host.Scene.timer.text);
            float slider = host.Scene.slider.value;
            // The slider shows the share of the chapter played, here 0.2 to 0.35 just after 1 s.
            Assert.InRange(slider, 0.2f, 0.35f);
            Assert.Contains(music, s => s.isPlaying && s.clip.name == "theme");
            Assert.Contains(ambience, s => s.isPlaying && s.clip.name == "birds");

            // Wind starts within 2.5 s more at under half volume, then reaches 1 while birds stop,
            // which is a cross-fade between ambience tracks.
            Assert.True(EngineHost.RunUntil(() => ambience.Any(s => s.isPlaying && s.clip.name == "wind"), 2.5f));
            Assert.InRange(ambience.Single(s => s.clip?.name == "wind").volume, 0f, 0.5f);
            Assert.True(EngineHost.RunUntil(() => Play > 3.2f, 1));
            // By 3.2 s the second node has been added as row 1, and row 0 keeps its text.
            Assert.Equal("1 Dialogue: Fox / " + (readingAssistant ? "[Where] [does] [it] [fit?]" : "Where does it fit?"), host.Rows()[1]);
            Assert.StartsWith("0 Normal: A fox", host.Rows()[0]);
            Assert.Matches("^-00:0[12]$", host.Scene.timer.text);
            Assert.True(host.Scene.slider.value > slider);
            Assert.True(EngineHost.RunUntil(() => ambience.Single(s => s.clip?.name == "wind").volume == 1f, 1f));
            Assert.DoesNotContain(ambience, s => s.isPlaying && s.clip.name == "birds");
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void ReadChapterWithoutVoiceTrack()
        {
            JsonNode book = SampleBook();
            // With no chapter-wide voice track, each node is voiced by its own voiceClip, and
            // host.Scene.multi is enabled.
            Chapter(book, 0).AsObject().Remove("voice");
            // fox_line lasts 2 s, so the second row is expected once Play passes 2.5 s.
            Chapter(book, 0)["nodes"][0]["voiceClip"] = Clip("fox_line", 2);
            Chapter(book, 0)["nodes"][1]["voiceClip"] = Clip("where_line", 1.5f);
            Host host = StartStory(book);
            Assert.True(host.Scene.multi.enabled);

            Assert.True(EngineHost.RunUntil(() => Play > 1f, 2));
            Assert.Single(host.Rows());
            Assert.Equal("fox_line", Voice(host).clip.name);
            Assert.True(Voice(host).isPlaying);
            Assert.True(EngineHost.RunUntil(() => Play > 2.5f, 2));
            Assert.Equal(2, host.Rows().Count);
            Assert.Equal("where_line", Voice(host).clip.name);
            // where_line has just been started, so its time is near zero rather than the chapter
            // time.
            Assert.InRange(Voice(host).time, 0f, 0.8f);
            // After the node lines, each choice is voiced by its own clip, starting with
            // choice_river.
            Assert.True(EngineHost.RunUntil(() => Voice(host).clip?.name == "choice_river", 3));
            Assert.Equal("2 Choice: Follow the river", Unmarked(host.Rows()[2]));

            // Tapping the first choice leaves chapter 0: the rows are cleared to the new chapter's
            // first row, which is voiced by river_line.
            EngineHost.Tap(Events(host, 2));
            EngineHost.Run(0.2f);
            Assert.Single(host.Rows());
            Assert.Contains("tower.", host.Rows()[0]);
            Assert.Equal("river_line", Voice(host).clip.name);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void ChoicesAndChapterPaths()
        {
            JsonNode book = ShortBook();
            // Chapter 1's only ambience range starts after its end, so the cross-faded wind fades out.
            Chapter(book, 1)["ambience"] = new JsonArray(new JsonObject { ["id"] = 5, ["clip"] = Clip("rain", 4), ["startTime"] = 10, ["endTime"] = 12 });
            Host host = StartStory(book);
            List<string> voiced = new List<string>();
            // Records each distinct clip as it plays, in order, until host.Scene.cloud becomes
            // active within 7 s.
            Assert.True(EngineHost.RunUntil(() =>
            {
                string clip = Voice(host).isPlaying ? Voice(host).clip.name : null;
                if (clip != null && !voiced.Contains(clip)) voiced.Add(clip);
                return host.Scene.cloud.activeSelf;
            }, 7));
            // By then both choices have been voiced after the chapter voice, and the voice source
            // is idle.
            Assert.Equal(new[] { "ch0_voice", "choice_river", "choice_hill" }, voiced);
            Assert.False(Voice(host).isPlaying);
            // Choice rows are compared in full with brackets removed; the other rows are compared
            // only by the part before the first colon.
            Assert.Equal(new[] { "0 Normal", "1 Dialogue", "2 Choice: Follow the river", "3 Choice: Climb the hill" },
                host.Rows().Select(r => r.StartsWith("2") || r.StartsWith("3") ? Unmarked(r) : r.Split(':')[0]));

            EngineHost.Tap(Events(host, 2));
            EngineHost.Run(0.2f);
            Assert.Single(host.Rows());
            Assert.Contains("The river led", Unmarked(host.Rows()[0]));
            // Following the river path moves progress to chapter 1 and grants one key (item 1).
            Assert.Equal(1, PlayerManager.instance.readingProgress.chapterId);
            Assert.True(Has(1, 1));
            Assert.False(Has(1, 2));
            AudioSource wind = Sources(host.Scene.single.ambience).Single(s => s.clip?.name == "wind");
            // Allows 3.5 s for the wind to fade to zero.
            Assert.True(EngineHost.RunUntil(() => wind.volume == 0f, 3.5f));
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void NoChoiceMetKeepsPlaying()
        {
            JsonNode book = ShortBook();
            // Gives both choices node 4's requirement; no choice row appears, and play goes on
            // with two rows after 3 s.
            foreach (int choice in new[] { 2, 3 })
                Chapter(book, 0)["nodes"][choice]["requirement"] = Chapter(book, 0)["nodes"][4]["requirement"].DeepClone();
            Host host = StartStory(book);
            Assert.True(EngineHost.RunUntil(() => Play > 3f, 4));
            Assert.Equal(2, host.Rows().Count);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Theory]
        [InlineData("one available choice")]
        [InlineData("end of chapter")]
        [InlineData("weighted random path")]
        public void ChapterMovesOnByItself(string how)
        {
            JsonNode book = ShortBook();
            JsonNode node1 = Chapter(book, 0)["nodes"][1];
            // Three ways chapter 0 ends without a tap. The first hides choice 3, so only choice 2
            // remains. The second turns node 1 into an end-of-chapter node with one path. The
            // third gives node 1 two paths, where the stone path has probability 0, so the key
            // path is taken.
            switch (how)
            {
                case "one available choice":
                    Chapter(book, 0)["nodes"][3]["requirement"] = Chapter(book, 0)["nodes"][4]["requirement"].DeepClone();
                    break;
                case "end of chapter":
                    node1["nodeType"] = (int)NodeType.EndOfChapter;
                    node1["paths"] = new JsonArray(new JsonObject { ["nodeID"] = 5, ["chapterID"] = 1, ["items"] = Items(1, "key", 1) });
                    break;
                case "weighted random path":
                    node1["nodeType"] = (int)NodeType.EndOfChapter;
                    node1["paths"] = new JsonArray(
                        new JsonObject { ["nodeID"] = 5, ["chapterID"] = 1, ["probability"] = 0, ["items"] = Items(2, "stone", 1) },
                        new JsonObject { ["nodeID"] = 5, ["chapterID"] = 1, ["probability"] = 1, ["items"] = Items(1, "key", 1) });
                    break;
            }
            Host host = StartStory(book);
            // Each case must reach chapter 1 within 4 s; the key is granted and the stone never
            // is.
            Assert.True(EngineHost.RunUntil(() => PlayerManager.instance.readingProgress.chapterId == 1, 4));
            EngineHost.Run(0.2f);
            Assert.Single(host.Rows());
            Assert.Contains("tower.", host.Rows()[0]);
            Assert.Equal("river_line", Voice(host).clip.name);
            Assert.True(Has(1, 1));
            Assert.False(Has(2, 1));
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void ControlPlayback()
        {
            Host host = StartStory();
            Assert.True(EngineHost.RunUntil(() => Play > 1f, 2));
            // The sprite shown while playing, kept to compare after pausing and resuming.
            Sprite playing = host.Scene.pause.GetComponent<UnityEngine.UI.Image>().sprite;
            EngineHost.Tap(host.Scene.pause.gameObject);
            Assert.True(Settings.isPaused);
            // The voice still plays 0.3 s after the tap and has stopped by 0.8 s, so pausing is
            // not instant.
            EngineHost.Run(0.3f);
            Assert.True(Voice(host).isPlaying);
            EngineHost.Run(0.5f);
            Assert.False(Voice(host).isPlaying);
            Assert.NotSame(playing, host.Scene.pause.GetComponent<UnityEngine.UI.Image>().sprite);
            float paused = Play;
            EngineHost.Run(0.5f);
            // Play time stays frozen while paused.
            Assert.Equal(paused, Play);

            EngineHost.Tap(host.Scene.pause.gameObject);
            Assert.False(Settings.isPaused);
            EngineHost.Run(0.8f);
            Assert.True(Voice(host).isPlaying);
            // Resuming brings back the exact sprite object shown before pausing.
            Assert.Same(playing, host.Scene.pause.GetComponent<UnityEngine.UI.Image>().sprite);
            float resumed = Play;
            EngineHost.Run(0.3f);
            Assert.True(Play > resumed);

            // Setting the slider and tapping it seeks: at 0.55 both Play and voice time land
            // between 2.2 and 2.6 s, and the second row is shown.
            host.Scene.slider.value = 0.55f;
            EngineHost.Tap(host.Scene.slider.gameObject);
            EngineHost.Run(0.1f);
            Assert.Equal(2, host.Rows().Count);
            Assert.InRange(Play, 2.2f, 2.6f);
            Assert.InRange(Voice(host).time, 2.2f, 2.6f);
            Assert.Equal("-00:02", host.Scene.timer.text);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void ArrowsJumpToStartOrEnd()
        {
            Host host = StartStory();
            Assert.True(EngineHost.RunUntil(() => Play > 1f, 2));
            // The right arrow jumps to the chapter's end without pausing, so voicing of the
            // choices starts next.
            EngineHost.Tap(host.Scene.right.gameObject);
            EngineHost.Run(0.5f);
            Assert.False(Settings.isPaused);
            Assert.True(Play >= 4f);
            Assert.Equal(2, host.Rows().Count);
            Assert.True(EngineHost.RunUntil(() => Voice(host).clip.name == "choice_river" && Voice(host).isPlaying, 1));

            // The left arrow jumps back to the start and restarts the chapter voice from near
            // zero.
            EngineHost.Tap(host.Scene.left.gameObject);
            EngineHost.Run(0.5f);
            Assert.InRange(Play, 0f, 0.8f);
            Assert.Equal("ch0_voice", Voice(host).clip.name);
            Assert.InRange(Voice(host).time, 0f, 0.8f);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void RowTapJumpsButLongDragDoesNot()
        {
            Host host = StartStory();
            Assert.True(EngineHost.RunUntil(() => Play > 2.5f, 3));
            // A drag 10 past DragThresholdManager.dragThreshold counts as a scroll and does not
            // seek; one 10 under it counts as a tap and jumps to row 0.
            EngineHost.Drag(Events(host, 0), new Vector2(0, DragThresholdManager.dragThreshold + 10));
            EngineHost.Run(0.1f);
            Assert.True(Play > 2.5f);

            EngineHost.Drag(Events(host, 0), new Vector2(0, DragThresholdManager.dragThreshold - 10));
            EngineHost.Run(0.1f);
            Assert.InRange(Play, 0f, 0.5f);
            Assert.InRange(Voice(host).time, 0f, 0.5f);
            Assert.Equal(0, PlayerManager.instance.readingProgress.nodeId);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void RowTapWhilePausedResumesThere()
        {
            Host host = StartStory();
            Assert.True(EngineHost.RunUntil(() => Play > 2.5f, 3));
            // Pauses, waits, then taps row 0 while paused; the player stays paused for 0.5 s and
            // resumes by 1 s from near the row's start.
            EngineHost.Tap(host.Scene.pause.gameObject);
            EngineHost.Run(1f);
            EngineHost.Tap(Events(host, 0));
            EngineHost.Run(0.5f);
            Assert.True(Settings.isPaused);
            EngineHost.Run(0.5f);
            Assert.False(Settings.isPaused);
            Assert.InRange(Play, 0f, 0.6f);
            float voice = Voice(host).time;
            EngineHost.Run(0.5f);
            Assert.True(Voice(host).isPlaying);
            // Once resumed, the voice advances about 0.5 s for each 0.5 s run.
            Assert.InRange(Voice(host).time - voice, 0.4f, 0.6f);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void AutoScrollFollowsNewRow()
        {
            JsonNode book = SampleBook();
            // Forty repeated lines make row 0 taller than the view, so there is room to scroll.
            Chapter(book, 0)["nodes"][0]["content"] = string.Concat(Enumerable.Repeat("A fox found a key.\n", 40));
            Host host = StartStory(book);
            UnityEngine.UI.ScrollRect scroll = host.Scene.nodePool.scrollRect;
            EngineHost.Run(1f);
            // A vertical position of 1 is the top, where the view stays while only one row exists.
            Assert.Equal(1f, scroll.verticalNormalizedPosition);
            Assert.True(EngineHost.RunUntil(() => host.Rows().Count == 2, 2));
            EngineHost.Run(0.5f);
            float moved = scroll.verticalNormalizedPosition;
            // After the second row appears, the view scrolls down and keeps moving.
            Assert.True(moved < 0.9f);
            EngineHost.Run(0.3f);
            Assert.True(scroll.verticalNormalizedPosition < moved);

            // Holding the mouse button down stops auto-scroll, so the position stays put.
            Input.SetMouse(Vector3.zero, true);
            EngineHost.Run(0.1f);
            float held = scroll.verticalNormalizedPosition;
            EngineHost.Run(0.3f);
            Assert.Equal(held, scroll.verticalNormalizedPosition);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        public void KeepAndResumeProgress(int acts)
        {
            JsonNode book = ShortBook();
            if (acts == 2)
            {
                // Chapter 1 moves to a second act; chapter ids stay unique across the book.
                JsonNode river = Chapter(book, 1);
                book["acts"][0]["chapters"].AsArray().RemoveAt(1);
                book["acts"].AsArray().Add(new JsonObject { ["id"] = 1, ["chapters"] = new JsonArray(river) });
                // Paths that lead to chapter 1 get actID 1 so they point into the new second act.
                foreach (JsonNode path in book["acts"].AsArray().SelectMany(a => a["chapters"].AsArray()).SelectMany(c => c["nodes"].AsArray()).SelectMany(n => n["paths"].AsArray()))
                    if ((int)path["chapterID"] == 1) path["actID"] = 1;
            }
            Host host = StartStory(book);
            Assert.True(EngineHost.RunUntil(() => host.Rows().Count == 3, 5));
            EngineHost.Tap(Events(host, 2));
            EngineHost.Run(0.5f);
            // Going back to the main menu saves progress as chapter 1, node 5, the node the river
            // path names.
            MenuSystem.MenuManager.Back();
            EngineHost.Run(0.1f);
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            ReadingSaveData save = SaveLoadManager.LoadGame<ReadingSaveData>("Save");
            Assert.Equal((1, 5), (save.saveSlot.chapterId, save.saveSlot.nodeId));

            // With false, StartStory continues from the save instead of starting the book anew.
            host = StartStory(book, false);
            EngineHost.Run(0.2f);
            Assert.Single(host.Rows());
            Assert.Contains("tower.", host.Rows()[0]);
            Assert.Equal("river_line", Voice(host).clip.name);
            Assert.Matches("^-00:0[34]$", host.Scene.timer.text);
            Assert.True(Has(1, 1));

            Assert.True(EngineHost.RunUntil(() => host.Rows().Count == 3, 4));
            // Chapter 1's third row is the EndOfBook node; tapping it returns to the menu and
            // deletes the save file.
            Assert.StartsWith("2 EndOfBook", host.Rows()[2]);
            EngineHost.Tap(Events(host, 2));
            EngineHost.Run(0.1f);
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Assert.False(File.Exists(SavePath));

            // Continuing with the save cleared starts the book anew.
            host = StartStory(book, false);
            EngineHost.Run(0.2f);
            Assert.StartsWith("0 Normal: A fox", Unmarked(host.Rows().Single()));
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void ResumeDuringChoicesVoicesTheRest()
        {
            JsonNode book = ShortBook();
            Host host = StartStory(book);
            // Leaves while choice_hill is being voiced; resuming replays choice_hill within 1.5 s
            // with all four rows shown.
            Assert.True(EngineHost.RunUntil(() => Voice(host).clip.name == "choice_hill", 6));
            MenuSystem.MenuManager.Back();
            EngineHost.Run(0.1f);

            host = StartStory(book, false);
            Assert.True(EngineHost.RunUntil(() => Voice(host).clip?.name == "choice_hill" && Voice(host).isPlaying, 1.5f));
            Assert.Equal(4, host.Rows().Count);
            // The cloud stays hidden until the resumed choice voicing is done.
            Assert.False(host.Scene.cloud.activeSelf);
            Assert.True(EngineHost.RunUntil(() => host.Scene.cloud.activeSelf, 1.5f));
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void InventoryCheckRequirement()
        {
            Inventory inventory = new Inventory();
            // Two slots of item 1 are added, and the checks below treat them as two keys.
            inventory.AddItem(new ItemSlot { item = new Item { id = 1, itemName = "key" }, howMany = 1 });
            inventory.AddItem(new ItemSlot { item = new Item { id = 1, itemName = "key" }, howMany = 1 });
            ItemRequirement Need(params (int id, int n)[] items) =>
                new ItemRequirement { reqItems = items.Select(i => new ItemSlot { item = new Item { id = i.id }, howMany = i.n }).ToArray() };

            // Two keys meet a need of two, an empty need always passes, and three keys or a
            // missing item 2 fail.
            Assert.True(inventory.CheckRequirement(Need((1, 2))));
            Assert.True(inventory.CheckRequirement(Need()));
            Assert.False(inventory.CheckRequirement(Need((1, 3))));
            Assert.False(inventory.CheckRequirement(Need((1, 1), (2, 1))));
        }

        [Fact]
        public void GetRandomPathFollowsWeights()
        {
            // A fixed seed makes the draws repeatable; 4000 draws at 0.25 give about 1000 on path
            // 0, checked as 850 to 1150.
            Random.InitState(7);
            Data.Path[] weighted = { new Data.Path { nodeID = 0, probability = 0.25f }, new Data.Path { nodeID = 1, probability = 0.75f } };
            int[] counts = new int[2];
            for (int i = 0; i < 4000; i++) counts[PlayerManager.GetRandomPath(weighted).nodeID]++;
            Assert.InRange(counts[0], 850, 1150);

            // Weights add up to less than one, and the last path is left at its default. Over 6000
            // draws the test expects about 3000, 2300 and 1000 on the three paths.
            Data.Path[] belowOne = { new Data.Path { nodeID = 0, probability = 0.3f }, new Data.Path { nodeID = 1, probability = 0.2f }, new Data.Path { nodeID = 2 } };
            counts = new int[3];
            for (int i = 0; i < 6000; i++) counts[PlayerManager.GetRandomPath(belowOne).nodeID]++;
            Assert.InRange(counts[0], 2500, 3500);
            Assert.InRange(counts[1], 1900, 2700);
            Assert.InRange(counts[2], 800, 1200);
        }

        [Fact]
        public void ReplaceNthWordKeepsLineBreaks()
        {
            // Words are counted from 0 across any whitespace: Fox 0, a 1, b 2, c 3. Replacing 1
            // and 3 keeps the double space and newlines.
            Assert.Equal("Fox\n X  b\nY\n", StringReplacer.ReplaceNthWord("Fox\n a  b\nc\n", new[] { 1, 3 }, new[] { "X", "Y" }));
            // Word 1 is b, and the tab before it stays in place.
            Assert.Equal(" a\tX", StringReplacer.ReplaceNthWord(" a\tb", new[] { 1 }, new[] { "X" }));
        }
    }
}
