using System;
using System.IO;
using BRIRARA_Lib;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the program afresh, as a new process would, with the given saved preferences, and
    /// plays it through the example's commands.
    /// </summary>
    public class Play
    {
        public readonly Game game;
        readonly StringWriter log = new StringWriter();

        public Play(string prefs = "", int width = 1080, int height = 1920)
        {
            Units.state = default;
            Units.isReward = Units.timeOneWatchVideo = Units.FirstConnectGooglePlayService = false;
            brirara_Lib.isConnectedToGooglePlayService = false;
            brirara_Lib.googleMobileAdsController = new GoogleMobileAdsController();
            Console.SetOut(log);
            string file = Path.GetTempFileName();
            File.WriteAllText(file, prefs.Replace(';', '\n'));
            game = new Game(width, height, 1, file);
        }

        /// <summary>Runs commands, one a line; returns what they showed and printed.</summary>
        public string Do(string commands)
        {
            log.GetStringBuilder().Clear();
            foreach (string line in commands.Split('\n')) log.Write(game.Run(line.Trim()));
            return log.ToString();
        }
    }
}
