using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game on a first launch, in the Menu that the start builds, and plays it by the
/// player's typed lines.
/// </summary>
public class Scenes
{
    protected StringWriter output = new StringWriter();

    public Scenes()
    {
        Console.SetOut(output);
        Engine.objects.Clear();
        PlayerPrefs.DeleteAll();
        UnityPurchasing.paying = false;
        Program.Open("Menu");
    }

    protected static void Press(params string[] lines)
    {
        foreach (string line in lines)
        {
            Program.Play(line);
        }
    }

    protected static int Money => PlayerPrefs.GetInt("money");

    protected static Game Game => Camera.main.GetComponent<Game>();

    protected static T Find<T>(string name)
    {
        return Engine.objects.Find(o => o.name == name).GetComponent<T>();
    }

    // Starts a round with this balance, in which every card dealt is the set's 5, then types the lines.
    protected static Game Round(int money, params string[] lines)
    {
        PlayerPrefs.SetInt("money", money);
        Press("PlayBtn");
        Game game = Game;
        game.cards = Enumerable.Repeat(game.cards.First(c => c.score == 5), 13).ToArray();
        Press(lines);
        return game;
    }
}
