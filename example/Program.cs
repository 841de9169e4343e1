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
            Show();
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
                Show();
            }
        }

        static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        static int shares, urls, errors;

        // Prints what the screen shows since the last call: texts and scenes, the share sheet, the pages opened,
        // and the game's exceptions.
        static void Show()
        {
            foreach (var l in Host.Screen()) Console.WriteLine(l);
            var shared = SocialConnector.SocialConnector.Shared;
            for (; shares < shared.Count; shares++) Console.WriteLine("share: " + shared[shares].Text + " " + shared[shares].Url + " " + shared[shares].ImagePath);
            for (; urls < Engine.OpenedUrls.Count; urls++) Console.WriteLine("open: " + Engine.OpenedUrls[urls]);
            for (; errors < Engine.Exceptions.Count; errors++) Console.WriteLine("exception: " + Engine.Exceptions[errors].Message);
        }
    }
}
