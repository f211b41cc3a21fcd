// The console host: starts the game, prints the screen, then runs one command a line from standard input
// (see Host.cs for the commands) and prints the screen after each; when input ends it saves PlayerPrefs, as
// Unity does on quit.
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Host.Start();
        Console.WriteLine(Host.Screen());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            Console.WriteLine(Host.Command(line));
        }
        PlayerPrefs.Save();
    }
}
