/*
 * Picks the scene from the first argument (LatheScene if none), exits with 1 for any other name,
 * then loads it and feeds console lines to Player.Execute until input ends or a quit command.
 */
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string scene = args.Length > 0 ? args[0] : "LatheScene";
        if (scene != "LatheScene" && scene != "LoadingScene")
        {
            Console.Error.WriteLine("Unknown scene " + scene + "; the scenes are LatheScene and LoadingScene.");
            return 1;
        }
        Player.Register();
        Player.Load(scene);
        Console.WriteLine(scene + " loaded; the save file is in " + Application.persistentDataPath);
        Console.WriteLine("Commands: " + Player.Commands);
        string line;
        while ((line = Console.ReadLine()) != null && Player.Execute(line, Console.Out)) { }
        return 0;
    }
}
