// The start: plays Unity's part. Loads a scene (name or build index, default 0), then runs one
// command a line from standard input until its end.
using System;

namespace Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Shell.Start(args.Length > 0 ? args[0] : "0");
            string line;
            while ((line = Console.ReadLine()) != null) Shell.Execute(line);
            UnityEngine.PlayerPrefs.Save(); // the end of input is the player's quit: Unity writes the preferences then
        }
    }
}
