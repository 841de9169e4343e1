// The start: plays Unity's part for the game in src/ (see README): boots, then takes one command a line.
using System;
using System.Globalization;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Boot.Start();
            Host.Settle();
            int errors = Show(0);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line == "") continue;
                Console.WriteLine("> " + line);
                var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                try
                {
                    if (w[0] == "tap" && w.Length == 1) Host.Tap();
                    else if (w[0] == "tap") Host.Tap(line.Substring(3).Trim());
                    else if (w[0] == "drag" && w.Length == 4) Host.Drag(Number(w[1]), Number(w[2]), Number(w[3]));
                    else if (w[0] == "wait" && w.Length == 2) Host.Wait(Number(w[1]));
                    else throw new FormatException();
                }
                catch (FormatException) { Console.WriteLine("unknown command: " + line); continue; }
                catch (ArgumentException e) { Console.WriteLine(e.Message); continue; }
                errors = Show(errors);
            }
        }

        static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        // Prints what the screen shows, and the game's exceptions since the last call.
        static int Show(int errors)
        {
            foreach (var l in Host.Screen()) Console.WriteLine(l);
            for (; errors < Engine.Exceptions.Count; errors++) Console.WriteLine("exception: " + Engine.Exceptions[errors].Message);
            return errors;
        }
    }
}
