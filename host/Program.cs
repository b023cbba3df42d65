// The Unity player's part: loads a scene (Menu by default), runs about 30 frames a second and reads commands.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var commands = new BlockingCollection<string>();
            // A background thread reads standard input. When input ends it calls CompleteAdding,
            // which lets the main loop finish.
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) commands.Add(line);
                commands.CompleteAdding();
            }) { IsBackground = true }.Start();

            // The first argument, if any, names the scene to load.
            Player.Load(args.Length > 0 ? args[0] : "Menu");
            var clock = Stopwatch.StartNew();
            double last = 0, waitUntil = 0;
            while (!Engine.QuitRequested)
            {
                double now = clock.Elapsed.TotalSeconds;
                // Each frame advances by the real time elapsed since the previous one.
                Engine.Frame((float)(now - last));
                last = now;
                // Commands are taken only when no wait is pending. For example, "wait 2" holds
                // later commands for two seconds while frames keep running. The seconds are parsed
                // with the invariant culture, so "0.5" always means half a second.
                while (now >= waitUntil && commands.TryTake(out string command))
                {
                    string[] words = command.Trim().Split(' ', 2);
                    if (words[0] == "wait") waitUntil = now + double.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture);
                    else Console.WriteLine(Player.Run(command));
                }
                // The loop ends once input is closed, the queue is empty and no wait is pending.
                if (commands.IsCompleted && now >= waitUntil) break;
                // Sleeping 33 ms each pass gives roughly 30 frames a second.
                Thread.Sleep(33);
            }
        }
    }
}
