/*
 * Start runs a program with its output redirected. Windows runs xwininfo -root -tree and turns
 * each listed window into its name, first quoted class string and absolute position. WaitFor
 * retries a condition until it holds or 15 s pass.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Threading;

namespace SST.Tests
{
    // The X windows that xwininfo lists, with their names, classes and places on the screen
    static class X11
    {
        public class Window
        {
            public string Name, Class;
            public Point  Position;
        }

        public static List<Window> Windows()
        {
            string tree;
            using (var xwininfo = Start("xwininfo", "-root -tree"))
            {
                tree = xwininfo.StandardOutput.ReadToEnd();
                // Output is read to the end before WaitForExit, as a full redirected pipe would
                // otherwise stall xwininfo.
                xwininfo.WaitForExit();
            }
            var windows = new List<Window>();
            // For a line such as 0x1a00003 "demo": ("xmessage" "Xmessage") 160x60+0+0 +123+77, the
            // name is demo and the class xmessage (empty when the parentheses hold no quoted
            // pair). The relative +0+0 is passed over, so the position is 123,77.
            foreach (Match m in Regex.Matches(tree, @"0x[0-9a-f]+ (?:""([^""]*)""|\(has no name\)): \((?:""([^""]*)"" ""[^""]*""|.*?)\)\s+\d+x\d+\S*\s+\+(-?\d+)\+(-?\d+)"))
                windows.Add(new Window { Name = m.Groups[1].Value, Class = m.Groups[2].Value, Position = new Point(int.Parse(m.Groups[3].Value), int.Parse(m.Groups[4].Value)) });
            return windows;
        }

        public static Process Start(string program, string arguments, string directory = null)
        {
            var start = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            if (directory != null)
                start.WorkingDirectory = directory;
            return Process.Start(start);
        }

        public static bool WaitFor(Func<bool> condition)
        {
            // Checks at once, then every 100 ms, until 15 s after the first check by the local
            // clock; false means the condition never held.
            for (var until = DateTime.Now.AddSeconds(15); DateTime.Now < until; Thread.Sleep(100))
            {
                if (condition())
                    return true;
            }
            return false;
        }
    }
}
