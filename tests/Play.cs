using System;
using System.IO;
using System.Linq;
using BRIRARA_Lib;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the program afresh, as a new process would, with saved preferences written as
    /// "key=i:1;key=s:text", and plays it through the example's commands.
    /// </summary>
    public class Play
    {
        public readonly Game game;
        public readonly string file;
        readonly StringWriter log = new StringWriter();

        public Play(string prefs = "", int width = 1080, int height = 1920, string file = null)
        {
            Units.state = default;
            Units.isReward = Units.timeOneWatchVideo = Units.FirstConnectGooglePlayService = false;
            brirara_Lib.isConnectedToGooglePlayService = false;
            brirara_Lib.googleMobileAdsController = new GoogleMobileAdsController();
            Console.SetOut(log);
            if (file == null)
            {
                file = Path.Combine(Path.GetTempPath(), "block-puzzle-tests.prefs");
                File.WriteAllText(file, prefs.Replace('=', '\t').Replace(';', '\n'));
            }
            this.file = file;
            game = new Game(width, height, 1, file);
        }

        /// <summary>A saved game: no tutorial, sound on, the board, the hand's types and the scores.</summary>
        public static string Saved(string map, string hand, int score = 0, int best = 0) =>
            $"HELPGAME=i:0;SOUND=s:ON;MapData=s:{map};TypeData=s:{hand};ScoreCurrent=i:{score};BestScore=i:{best}";

        /// <summary>A board, full of blue tiles or empty, but for the cells given as (row, column) pairs.</summary>
        public static string Board(bool full, params int[] cells) => string.Join(",", Enumerable.Range(0, 64).Select(i =>
            Enumerable.Range(0, cells.Length / 2).Any(k => cells[2 * k] * 8 + cells[2 * k + 1] == i) != full ? "1" : "0"));

        /// <summary>A full board but for cell (0, 0), a single tile and a three by three piece in hand.</summary>
        public static string OneMoveLeft(int best = 60) => Saved(Board(true, 0, 0), "1,12,0", 50, best);

        /// <summary>From Home: plays the last move of OneMoveLeft, closes the video offer and waits for the game-over popup.</summary>
        public string Lose() => Enter() + Do(Drag(0, 0, 0) + "\nwait 1.5\nclick PopupController.ButtonExitPopupWatchVideo\nwait 3.5");

        /// <summary>Picks the piece in tray slot 0, 1 or 2 and drops its first tile on cell (row, column).</summary>
        public static string Drag(int slot, int row, int column) =>
            FormattableString.Invariant($"down {3 * slot - 3} -6\nmove {column - 3.5f} {row - 5.05f}\nup {column - 3.5f} {row - 5.05f}");

        public Play Again() => new Play(file: file);

        public static GamePlayBlockPuzzle GamePlay => GamePlayBlockPuzzle.gamePlayBlockPuzzle;

        public static PopupController Popup => PopupController.popupGame;

        /// <summary>Runs commands, one a line; returns what was shown and printed since the last call.</summary>
        public string Do(string commands)
        {
            foreach (string line in commands.Split('\n')) log.Write(game.Run(line.Trim()));
            string text = log.ToString();
            log.GetStringBuilder().Clear();
            return text;
        }

        /// <summary>Plays from the Home scene into the game and waits for the hand.</summary>
        public string Enter() => Do("click HomeController.ButtonPlay\nwait 1");
    }
}
