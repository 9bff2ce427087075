using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The start: loads the start screen, then plays the commands typed on standard input.
/// </summary>
public static class Program
{
    public static void Main()
    {
        // GAME_DATA_DIR names the phone's storage; a fresh folder is a fresh install.
        string folder = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
        if (string.IsNullOrEmpty(folder))
            folder = Path.Combine(Directory.GetCurrentDirectory(), "data");

        Host.Reset(folder);
        Scenes.Register();
        Host.LoadScene(0);

        string line;
        while ((line = Console.ReadLine()) != null)
            Commands.Execute(line, Console.Out);
    }
}
