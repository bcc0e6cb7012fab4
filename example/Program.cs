/*
 * Reads one command per line from standard input, calls the matching handler on the scene built by
 * Scene.Build, and prints the scene tree after start-up and after every command. The program
 * arguments are added to StandIn.InstalledPackages before the first StandIn.Run, so they are
 * already in place when the scripts first run. Any exception a command throws is logged, and the
 * loop then goes on to the next line.
 */
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Plays the scene: its arguments are the packages installed on the stand-in device; each line typed
/// is handed to the scripts' handlers, and the screen is printed after it.
/// </summary>
public class Program
{
    public static void Main(string[] args)
    {
        Scene scene = Scene.Build();
        StandIn.InstalledPackages.AddRange(args);
        // One second of StandIn.Run happens before the first print, which is the same step the
        // tests take before they check fetched rows.
        StandIn.Run(1);
        Console.Write(scene.Screen());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            try
            {
                // A blank line has no words, so the switch gets an empty string and falls to
                // default, which prints it as an unknown command.
                switch (words.Length == 0 ? "" : words[0])
                {
                    case "down": scene.controller.OnPointerDown(); break;
                    case "up": scene.controller.OnPointerUp(); break;
                    case "click": scene.controller.click(); break;
                    // The invariant culture makes "0.5" parse the same in every locale. A missing
                    // argument throws, and the catch below logs it.
                    case "wait": StandIn.Run(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
                    // "row" indexes the rows under the controller's Rows object and "kids" indexes
                    // the rows under the static panel's Rows object. A bad or missing index throws
                    // and is logged.
                    case "row": Scene.Row(scene.controller.parent, int.Parse(words[1])).OnClick(); break;
                    case "kids": Scene.Row(scene.staticController.parentPanel, int.Parse(words[1])).OnClick(); break;
                    case "rate": scene.controller.Button_Rate(); break;
                    case "share": scene.controller.Button_Native_Share(); break;
                    case "close": scene.controller.Close(); break;
                    default: Console.WriteLine("Unknown command: " + line); break;
                }
            }
            catch (Exception e)
            {
                // The exception is logged rather than rethrown, so the loop survives a bad command
                // and still prints the screen.
                Debug.LogException(e);
            }
            Console.Write(scene.Screen());
        }
    }
}
