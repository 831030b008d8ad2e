using System;

namespace Player
{
    // The host program: builds the game's scene, then runs the commands read from standard input.
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || Array.IndexOf(Player.Games, args[0]) < 0)
            {
                Console.Error.WriteLine("usage: player <" + string.Join("|", Player.Games) + "> [--data DIR]");
                return 2;
            }
            int dataAt = Array.IndexOf(args, "--data");
            var player = new Player(args[0], dataAt > 0 && dataAt + 1 < args.Length ? args[dataAt + 1] : "data");
            string line;
            while (!player.Quit && (line = Console.ReadLine()) != null)
            {
                Console.Write(player.Run(line));
            }
            return 0;
        }
    }
}
