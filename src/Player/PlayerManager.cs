/*
 * Drives the reading of a Book. It indexes every chapter and node by id, starts a new game or
 * restores the saved ReadingProgress, and hands each chapter to one of two node players depending
 * on whether the chapter has a single voice track. MakeChoice picks one of a node's paths,
 * weighted at random when there are several, and raises onChapterFinished. Its handler adds the
 * path's items to the inventory, records the new position and plays the target chapter. Progress
 * stays in memory: SaveGame puts it into the save data, and that is written out only when going
 * back to the menu. Other classes reach this state through the static instance.
 */
using System.Collections.Generic;
using UnityEngine;
using Data;

namespace Player
{
    public class PlayerManager : MonoBehaviour
    {
        public static PlayerManager instance;

        /// <summary>
        /// Node lookup keyed by id across the whole book. Dictionary.Add throws on a duplicate id,
        /// so it must be cleared before it is filled again.
        /// </summary>
        private Dictionary<int, Node> nodes = new Dictionary<int, Node>();

        private Dictionary<int, Chapter> chapters = new Dictionary<int, Chapter>();

        public NodePool nodePool;

        [SerializeField] private BookEditor.BookElement bookElement;

        private Book book;

        [Header("Node Players")] 
        private static BaseNodePlayer nodePlayer;
        public SingleAudioNodePlayer singleAudioPlayer;
        public MultiAudioNodePlayer multiAudioPlayer;

        public ReadingProgress readingProgress = new ReadingProgress();

        public ChapterFinishedEvent onChapterFinished = new ChapterFinishedEvent();

        private Inventory inventory = new Inventory();

        public GameObject[] footers;

        /// <summary>
        /// Data written under the "Save" key. Its saveSlot only points at the current progress
        /// after SaveGame runs.
        /// </summary>
        private ReadingSaveData saveFile = new ReadingSaveData();

        /// <summary>
        /// When set, going back to the menu deletes the save instead of writing it.
        /// </summary>
        public bool clearSave;

        private void OnEnable()
        {
            EventManager.pauseEvent.AddListener(OnPauseEvent);
            EventManager.onBack.AddListener(OnBack);
        }

        private void OnDisable()
        {
            EventManager.pauseEvent.RemoveListener(OnPauseEvent);
            EventManager.onBack.RemoveListener(OnBack);
        }

        private void Awake()
        {
            instance = this;
        }

        private void OnBack(bool isLoadingMenuScene)
        {
            // Saving happens only on the way back to the menu scene. Other back events are ignored
            // here.
            if (isLoadingMenuScene)
            {
                if (clearSave)
                {
                    SaveLoadManager.ClearSaveFile("Save");
                }
                else
                {
                    SaveLoadManager.SaveGame(saveFile, "Save");
                }
            }
        }

        public void LoadGame(ReadingProgress progress)
        {
            // The given progress object itself becomes the live state and is changed as reading
            // goes on.
            readingProgress = progress;

            // Clear screen for loading progress
            NodePool._Instance.Clear();
			
            // Clear all dictionaries in case of multiple game loading
            nodes.Clear();
            chapters.Clear();
            inventory = new Inventory();
            // Rebuilt only after both dictionaries are cleared, because a second Add of the same
            // id would throw.
            InitializeNodeDictionary();

            //Initialize inventory
            for (int i = 0; i < readingProgress.inventory.Length; i++)
            {
                inventory.AddItem(readingProgress.inventory[i]);
            }
            
            // Chapter ids are unique across the book, so the chapter is looked up by id.
            int nodeId = readingProgress.nodeId;
            // Throws KeyNotFoundException if the saved chapter id is no longer in the book.
            PlayChapter(chapters[readingProgress.chapterId]);
            // Runs after PlayChapter, which starts the chapter from its beginning, so that the
            // saved node takes over.
            nodePlayer.GoToNode(nodeId, GoToNodeCaller.PlayerManager);
            nodePlayer.PlayAudio();
        }

        public void Start()
        {
            onChapterFinished.AddListener(OnChapterFinished);

            book = bookElement.book;
            
            // A fresh game is chosen in the menu through SelectionManager. Otherwise the save is
            // loaded.
            if (SelectionManager.StartNewGame)
            {
                StartReading();
            }
            else
            {
                saveFile = SaveLoadManager.LoadGame<ReadingSaveData>("Save");
                // With no save file (none yet, or cleared at the end of the book), a new game starts.
                if (saveFile == null)
                {
                    saveFile = new ReadingSaveData();
                    StartReading();
                }
                else LoadGame(saveFile.saveSlot);
            }

            try
            {
                // Any exception here, including a missing overlay, is only logged, so reading
                // still starts.
                Overlay.GlobalOverlay.UpdateHeader(book.name);
            }
            catch
            {
                Debug.Log("No global overlay found.");
            }
        }

        public void StartReading()
        {
            if (book.acts.Length == 0)
            {
                Debug.Log("No Acts available.");
                return;
            }

            InitializeNodeDictionary();

            // actId is reset here, but PlayAct then overwrites it with the first act's own id.
            readingProgress.bookName = book.name;
            readingProgress.actId = 0;
            PlayAct(book.acts[0]);
        }

        public void PlayAct(Act act)
        {
            readingProgress.actId = act.id;
            // Always starts from the first chapter of the act, so the act needs at least one
            // chapter.
            PlayChapter(act.chapters[0]);
        }

        public void PlayChapter(Chapter chapter)
        {
            if (chapter.voice == null)
            {
                // Play with multiple audio track.
                nodePlayer = multiAudioPlayer;
            }
            else
            {
                // Play with single audio track.
                nodePlayer = singleAudioPlayer;
            }
            // Only the chapter's own player listens to the playback events.
            singleAudioPlayer.enabled = nodePlayer == singleAudioPlayer;
            // Exactly one of the two players is left enabled after this pair of assignments.
            multiAudioPlayer.enabled = nodePlayer == multiAudioPlayer;
            readingProgress.chapterId = chapter.id;
            // The chapter is set before StartReading so that the player starts from this chapter.
            nodePlayer.Chapter = chapter;
            nodePlayer.StartReading();
            
            // Saves galleries
            MenuSystem.GallerySave gallerySave = SaveLoadManager.LoadGame<MenuSystem.GallerySave>(book.name);
            // The gallery record is stored under the book's name and is created empty the first
            // time.
            if (gallerySave == null)
            {
                gallerySave = new MenuSystem.GallerySave();
            }
            // Each chapter id is added once. The record is written to disk only when a new chapter
            // is added.
            if (!ArrayUtility.Contains(gallerySave.chapterVisited, chapter.id))
            {
                gallerySave.chapterVisited = ArrayUtility.Add(gallerySave.chapterVisited, chapter.id);
                
                SaveLoadManager.SaveGame(gallerySave, book.name);
            }
           
            
            // Sends playback time 0 to the listeners of goToTimeEvent.
            EventManager.goToTimeEvent.Invoke(0f, GoToNodeCaller.PlayerManager);
        }

        private void OnChapterFinished(Path path)
        {
            // The text of the finished chapter is hidden before the next one starts.
            NodePool._Instance.Clear();

            // Add items from path end
            for (int i = 0; i < path.items.Length; i++)
            {
                inventory.AddItem(path.items[i]);
            }
            // Keeps a copy of the inventory in the progress so that LoadGame can restore it.
            readingProgress.inventory = inventory.GetItems();
            
            readingProgress.actId = path.actID;
            // The path's node id is recorded for saving, but this handler plays the target chapter
            // itself.
            readingProgress.nodeId = path.nodeID;
            // PlayChapter also sets readingProgress.chapterId to the path's chapter.
            PlayChapter(chapters[path.chapterID]);

            EventManager.goToTimeEvent.Invoke(0f, GoToNodeCaller.PlayerManager);
        }

        public void MakeChoice(int curNodeId)
        {
            //Determine chapter path
            Path path = new Path();
            // A node needs at least one path. A single path is taken without any random draw.
            if (nodes[curNodeId].paths.Length > 1)
            {
                path = GetRandomPath(nodes[curNodeId].paths);
            }
            else
            {
                path = nodes[curNodeId].paths[0];
            }

            onChapterFinished.Invoke(path);
        }

        #region Utility Methods

        /// <summary>
        /// Walks acts, then chapters, then nodes, and adds each chapter and node by id. Ids must be
        /// unique book-wide, or Add throws.
        /// </summary>
        private void InitializeNodeDictionary()
        {
            for (int i = 0; i < book.acts.Length; i++)
            {
                for (int j = 0; j < book.acts[i].chapters.Length; j++)
                {
                    chapters.Add(book.acts[i].chapters[j].id, book.acts[i].chapters[j]);
                    for (int k = 0; k < book.acts[i].chapters[j].nodes.Length; k++)
                    {
                        nodes.Add(book.acts[i].chapters[j].nodes[k].id, book.acts[i].chapters[j].nodes[k]);
                    }
                }
            }
        }

        public static Node GetNode(int id)
        {
            return instance.nodes[id];
        }

        public static Chapter GetChapter(int id)
        {
            return instance.chapters[id];
        }

        /// <summary>
        /// Walks the paths with a running total of probability and returns the first one whose
        /// total reaches the draw. For example, with 0.2, 0.5 and 0.3 and a draw of 0.6, the totals
        /// are 0.2 and then 0.7, so the second path is chosen.
        /// </summary>
        public static Path GetRandomPath(Path[] paths)
        {
            float random = Random.Range(0f, 1f);

            float accumProb = 0;

            for (int i = 0; i < paths.Length; i++)
            {
                accumProb += paths[i].probability;
                if (random <= accumProb)
                {
                    return paths[i];
                }
            }

            // Reached only when the probabilities add up to less than the draw. The int overload
            // of Random.Range excludes its maximum, so any index can be picked with equal chance.
            return paths[Random.Range(0, paths.Length)];
        }

        public static bool CheckRequirement(ItemRequirement req)
        {
            return instance.inventory.CheckRequirement(req);
        }

        public static Book Book
        {
            get { return instance.book; }
            set { instance.book = value; }
        }
        #endregion

        public void SaveGame()
        {
            // This only points the save slot at the live progress. The disk write happens in
            // OnBack.
            saveFile.saveSlot = readingProgress;
        }

        public void PlaySound()
        {
            nodePlayer.PlayAudio();
        }

        private void OnPopUpMenu(bool isPopUp)
        {
            // Footers are hidden while a pop-up menu is open and shown again when it closes.
            for (int i = 0; i < instance.footers.Length; i++)
            {
                instance.footers[i].SetActive(!isPopUp);
            }
            if (!isPopUp)
            {
                Overlay.GlobalOverlay.SetActive(Overlay.OverlayButtons.Share, false);
            }
        }

        private void OnPauseEvent(float pausedTime, PauseCaller caller)
        {
            // The header is refreshed only when the settings button resumes the game. The footers
            // follow the pop-up state on every pause event.
            if (caller == PauseCaller.SettingsButton)
            {
                if (!Settings.isPaused)
                {
                    try
                    {
                        Overlay.GlobalOverlay.UpdateHeader(book.name);
                    }
                    catch
                    {
                        Debug.Log("No global overlay found.");
                    }
                }
            }
            OnPopUpMenu(Settings.isPopUpMenu);
        }
    }

    [System.Serializable]
    public class ReadingSaveData : SaveFileBase
    { public ReadingProgress saveSlot; }

    /// <summary>
    /// Event that carries the Path chosen in MakeChoice to OnChapterFinished.
    /// </summary>
    public class ChapterFinishedEvent : UnityEngine.Events.UnityEvent<Path>
    {}
}
