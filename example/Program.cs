using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Data;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace StoryHost
{
    /// <summary>
    /// The start: plays the engine's part for the story scene of one book, and reads commands on
    /// standard input, one a line: wait SECONDS, tap ROW, pause, seek FRACTION, left, right, back,
    /// quit. After each it prints what the screen shows.
    /// </summary>
    public static class Program
    {
        const string Usage = "usage: StoryHost BOOK.json [--continue] [--saves DIR]";

        public static int Main(string[] args)
        {
            string bookPath = null;
            string saves = null;
            bool resume = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--continue") resume = true;
                else if (args[i] == "--saves" && i + 1 < args.Length) saves = args[++i];
                else if (bookPath == null) bookPath = args[i];
                else { Console.Error.WriteLine(Usage); return 2; }
            }
            if (bookPath == null || !File.Exists(bookPath))
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            Application.persistentDataPath = saves ?? System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(bookPath)), "saves");
            Directory.CreateDirectory(Application.persistentDataPath);

            Host host = new Host();
            if (resume && SaveLoadManager.LoadGame<ReadingSaveData>("Save") == null)
            {
                Console.WriteLine("no save to continue: starting a new game");
                resume = false;
            }
            host.Start(File.ReadAllText(bookPath), !resume);
            host.Print();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                if (words[0] == "quit") break;
                try
                {
                    if (!host.Command(words))
                    {
                        Console.WriteLine("unknown command: " + line.Trim());
                        continue;
                    }
                }
                catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
                {
                    Console.WriteLine("bad command: " + line.Trim());
                    continue;
                }
                host.Print();
            }
            return 0;
        }
    }

    /// <summary>
    /// Starts the engine stand-in with the book's scenes and carries out the host's commands.
    /// </summary>
    public class Host
    {
        public StoryScene Scene { get; private set; }
        public Book Book { get; private set; }
        readonly List<string> popUps = new List<string>();
        string shownScene;

        /// <summary>
        /// A fresh engine with the global objects, the book's story scene and the menu scene,
        /// started as PlayStoryButton starts a story.
        /// </summary>
        public void Start(string bookJson, bool newGame)
        {
            EngineHost.Reset();
            Book = JsonUtility.FromJson<Book>(bookJson);
            SceneBuilder.Globals();
            EventManager.popUpEvent.AddListener((message, icon, type, buttons) =>
                popUps.Add(type + ": " + message + (buttons == null ? "" : " [" + string.Join(" | ", buttons) + "]")));
            SceneManager.RegisterScene(Book.name, () => Scene = SceneBuilder.Story(Book));
            SceneManager.RegisterScene("MainMenu", SceneBuilder.MainMenu);
            SceneManager.LoadScene(Book.name);
            SelectionManager.StartNewGame = newGame;
            EngineHost.Frame();
            EngineHost.Frame();
        }

        public bool Command(string[] words)
        {
            switch (words[0])
            {
                case "wait":
                    EngineHost.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                    return true;
                case "tap":
                    EngineHost.Tap(Row(int.Parse(words[1])).transform.Find("Events").gameObject);
                    EngineHost.Run(0.1f);
                    return true;
                case "pause":
                    EngineHost.Tap(Scene.pause.gameObject);
                    EngineHost.Run(0.8f);
                    return true;
                case "seek":
                    Scene.slider.value = float.Parse(words[1], CultureInfo.InvariantCulture);
                    EngineHost.Tap(Scene.slider.gameObject);
                    EngineHost.Run(0.1f);
                    return true;
                case "left":
                case "right":
                    EngineHost.Tap((words[0] == "left" ? Scene.left : Scene.right).gameObject);
                    EngineHost.Run(0.5f);
                    return true;
                case "back":
                    MenuSystem.MenuManager.Back();
                    EngineHost.Run(0.1f);
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The row shown at an index of the story list.
        /// </summary>
        public TextElement Row(int index)
        {
            TextElement row = NodePool._Instance.elements[index];
            if (!row.gameObject.activeSelf) throw new IndexOutOfRangeException();
            return row;
        }

        /// <summary>
        /// The rows shown: index, node type and text, highlighted words in brackets.
        /// </summary>
        public List<string> Rows()
        {
            List<string> rows = new List<string>();
            if (NodePool._Instance == null) return rows;
            TextElement[] elements = NodePool._Instance.elements;
            for (int i = 0; i < elements.Length; i++)
            {
                if (elements[i].gameObject.activeSelf && elements[i].Node != null)
                {
                    rows.Add(i + " " + elements[i].Node.nodeType + ": " + Plain(elements[i].text.text));
                }
            }
            return rows;
        }

        /// <summary>
        /// Rich text as a reader sees it: coloured (highlighted) words in brackets, other tags gone.
        /// </summary>
        public static string Plain(string rich)
        {
            string marked = Regex.Replace(rich, "<color=[^>]*>(.*?)</color>", "[$1]");
            return Regex.Replace(marked, "<[^>]*>", "").Replace("\n", " / ");
        }

        public void Print()
        {
            string name = SceneManager.GetActiveScene().name;
            if (name != shownScene)
            {
                Console.WriteLine("scene: " + name);
                shownScene = name;
            }
            foreach (string row in Rows())
            {
                Console.WriteLine("  row " + row);
            }
            if (PlayerManager.instance != null && Scene != null && Scene.timer != null)
            {
                Console.WriteLine("  timer " + Scene.timer.text + (Settings.isPaused ? " (paused)" : ""));
            }
            foreach (string popUp in popUps)
            {
                Console.WriteLine("  pop-up " + popUp);
            }
            popUps.Clear();
        }
    }
}
