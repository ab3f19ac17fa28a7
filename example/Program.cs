// The start: it does the Unity player's part. It builds the Menu and Game scenes in code, runs frames, and
// turns each typed line into a button press (`ChipBtn 3`), a typed entry (`passwordField = abc`) or the
// Escape key.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    // The scene's OnClick entries: each handler's name and the script it calls.
    static Dictionary<string, MonoBehaviour> handlers = new Dictionary<string, MonoBehaviour>();

    static void Main()
    {
        // Opening the Menu scene runs frames until its Start calls and coroutines settle, so the
        // first screen is printed before any input is read.
        Open("Menu");
        string line;
        // The loop ends when input runs out (ReadLine gives null) or when a handler has called
        // Application.Quit, which sets Engine.quit.
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            Play(line);
        }
        // Application.Quit saves PlayerPrefs, so the prefs are written even when input simply
        // ends.
        Application.Quit();
    }

    /// <summary>
    /// The builders are registered again on every open and quit is reset, so Engine.Run does not
    /// stop after one frame. LoadScene only queues the name; the scene is built at the end of the
    /// first frame Run plays.
    /// </summary>
    public static void Open(string scene)
    {
        Engine.scenes["Menu"] = BuildMenu;
        Engine.scenes["Game"] = BuildGame;
        Engine.quit = false;
        SceneManager.LoadScene(scene);
        Engine.Run();
    }

    /// <summary>
    /// The checks run in a fixed order: Escape, then assignment, then the pressed-object check,
    /// then the handler call. For "ChipBtn 3" in the Game scene, the object "ChipBtn 3" is found
    /// and checked first. Then "ChipBtn" picks Game's method of that name, which gets 3 if it takes
    /// one int parameter.
    /// </summary>
    public static void Play(string line)
    {
        line = line.Trim();
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // This matches the whole line, so it finds a button whose name carries its argument, such
        // as "ChipBtn 3". A handler name with no object of that name, such as "AudioBtn", leaves
        // it null and skips the pressed-object check.
        GameObject named = Engine.objects.Find(o => o.name == line);
        MethodInfo handler = words.Length > 0 && handlers.ContainsKey(words[0])
            ? handlers[words[0]].GetType().GetMethod(words[0], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            : null;
        if (line == "Escape")
        {
            // The next Frame moves this into Input.down, so GetKeyDown sees Escape for exactly
            // that one frame.
            Input.typed = KeyCode.Escape;
        }
        else if (line.Contains(" = "))
        {
            // Only the first " = " splits the line, so for "passwordField = a = b" the field gets
            // "a = b".
            string name = line.Substring(0, line.IndexOf(" = "));
            Engine.objects.Find(o => o.name == name).GetComponent<InputField>().text = line.Substring(name.Length + 3);
        }
        else if (named != null && (!named.activeInHierarchy || named.GetComponent<Button>()?.interactable == false))
        {
            // For example, HitBtn is refused while PlayPanel is inactive, and so is any chip
            // button while BetPanel is hidden.
            Console.WriteLine(line + ": not pressed");
        }
        else if (handler != null && handler.GetParameters().Length == words.Length - 1)
        {
            // Each word after the name is converted to its parameter's type. A word that can't be
            // converted throws from Convert.ChangeType, and Play does not catch it.
            object[] args = handler.GetParameters().Select((p, i) => Convert.ChangeType(words[i + 1], p.ParameterType)).ToArray();
            handler.Invoke(handlers[words[0]], args);
        }
        else
        {
            Console.WriteLine("unknown: " + line);
        }
        // Frames run after every line, even an unknown one, so queued coroutines, destroys and
        // scene loads finish before the next line is read.
        Engine.Run();
    }

    /// <summary>
    /// The GameObject constructor adds the object to Engine.objects, and a null parent leaves it at
    /// the root.
    /// </summary>
    static GameObject Make(string name, Transform parent = null)
    {
        GameObject obj = new GameObject(name);
        obj.transform.SetParent(parent);
        return obj;
    }

    /// <summary>
    /// A later Wire of the same name replaces the earlier target.
    /// </summary>
    static void Wire(MonoBehaviour target, params string[] names)
    {
        foreach (string name in names)
        {
            handlers[name] = target;
        }
    }

    /// <summary>
    /// All three menu scripts sit on the camera. PasswordPage starts hidden, and its field and
    /// status text are hidden with it through activeInHierarchy.
    /// </summary>
    static void BuildMenu()
    {
        GameObject camera = Make("Main Camera");
        camera.AddComponent<Camera>();
        Menu menu = camera.AddComponent<Menu>();
        PasswordPage page = camera.AddComponent<PasswordPage>();
        camera.AddComponent<Purchaser>();
        menu.screens = new[] { Make("MainScreen"), Make("ShopScreen") };
        page.pageObj = Make("PasswordPage");
        page.pageObj.SetActive(false);
        page.passwordField = Make("passwordField", page.pageObj.transform).AddComponent<InputField>();
        page.statusText = Make("statusText", page.pageObj.transform).AddComponent<Text>();
        // Builders run during a scene load inside Engine.Frame. Clearing here leaves only this
        // scene's scripts reachable from input.
        handlers.Clear();
        Wire(menu, "PlayBtn", "RateBtn", "ShopBtn", "MainMenuBtn", "ShowVideoAd", "GetFreeCoin", "ExitBtn");
        Wire(page, "Activate", "GoWithPassword", "Skip");
    }

    static void BuildGame()
    {
        GameObject camera = Make("Main Camera");
        camera.AddComponent<Camera>();
        Game game = camera.AddComponent<Game>();
        game.audioSource = camera.AddComponent<AudioSource>();
        Transform canvas = Make("Canvas").transform;
        game.panels = new[] { Make("BetPanel", canvas), Make("PlayPanel", canvas) };
        game.chipParent = Make("chipParent", game.panels[0].transform);
        // This makes nine buttons, "ChipBtn 0" to "ChipBtn 8", as many as chipNames has entries.
        for (int i = 0; i < 9; i++)
        {
            GameObject chip = Make("ChipBtn " + i, game.chipParent.transform);
            chip.AddComponent<Button>();
            chip.AddComponent<AudioSource>();
        }
        // Buttons on the panels, which only the open panel's presses reach.
        foreach (string name in new[] { "DealBtn", "ClearBetBtn", "LastBetBtn" })
        {
            Make(name, game.panels[0].transform).AddComponent<Button>();
        }
        foreach (string name in new[] { "HitBtn", "DoubleBtn", "StayBtn" })
        {
            Make(name, game.panels[1].transform).AddComponent<Button>();
        }
        game.myMoneyText = Make("myMoneyText", canvas).AddComponent<Text>();
        game.betText = Make("betText", canvas).AddComponent<Text>();
        game.startInfoText = Make("startInfoText", canvas).AddComponent<Text>();
        game.myScoreText = Make("myScoreText", canvas).AddComponent<Text>();
        game.computerScoreText = Make("computerScoreText", canvas).AddComponent<Text>();
        game.betImage = Make("betImage", canvas).AddComponent<Image>();
        game.checkScore = Make("checkScore", canvas);
        Make("resultImage", game.checkScore.transform).AddComponent<Image>().enabled = false;
        Make("resultText", game.checkScore.transform).AddComponent<Text>().enabled = false;
        game.myCardGroup = Make("myCardGroup", canvas).transform;
        game.ComputerCardGroup = Make("ComputerCardGroup", canvas).transform;
        GameObject chips = Make("Chips", canvas);
        chips.AddComponent<Chips>();
        chips.AddComponent<AudioSource>();
        Make("chip picture 0", chips.transform);
        Make("chip picture 1", chips.transform);

        // The card prefab, kept outside the scene.
        game.cardPrefab = Make("Card");
        game.cardPrefab.AddComponent<Image>();
        game.cardPrefab.AddComponent<AudioSource>();
        PlayingCard card = game.cardPrefab.AddComponent<PlayingCard>();
        card.cardIntroPrefab = Make("CardIntro");
        Make("english", card.cardIntroPrefab.transform).AddComponent<Image>();
        Make("chinese", card.cardIntroPrefab.transform).AddComponent<Image>();
        Engine.Remove(game.cardPrefab);
        Engine.Remove(card.cardIntroPrefab);

        // Each sprite is only a name, which the text renderer prints when it is shown.
        game.chips = chipNames.Select(n => new Sprite { name = n }).ToArray();
        game.chipSound = new AudioClip { name = "chip" };
        game.gameResultStrings = new[] { "Blackjack", "Win", "Lose", "Push" };
        game.myCards = new List<GameObject>();
        handlers.Clear();
        Wire(game, "ChipBtn", "ClearBetBtn", "LastBetBtn", "DealBtn", "HitBtn", "StayBtn", "DoubleBtn", "AudioBtn", "BackBtn", "ClearPlayerPrefs");
    }

    static string[] chipNames = { "chip 1", "chip 2", "chip 5", "chip 10", "chip 50", "chip 100", "chip 200", "chip 500", "chip 1000" };
}
