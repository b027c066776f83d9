using System;

namespace Example
{
    /// <summary>
    /// dotnet run --project example -- [--screen WxH] [--seed N] [--prefs FILE], then one command a
    /// line: wait S, click Type.Method, key Escape, down/move/up X Y, show, quit.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            int width = 1080, height = 1920;
            int? seed = null;
            string prefs = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--screen")
                {
                    string[] size = args[i + 1].Split('x');
                    width = int.Parse(size[0]);
                    height = int.Parse(size[1]);
                }
                else if (args[i] == "--seed") seed = int.Parse(args[i + 1]);
                else if (args[i] == "--prefs") prefs = args[i + 1];
            }

            var game = new Game(width, height, seed, prefs);
            string line;
            while (!game.quit && (line = Console.ReadLine()) != null)
            {
                Console.Write(game.Run(line));
            }
        }
    }
}
