/*
 * Keeps game-wide state in static fields and wraps PlayerPrefs reads and writes for the best
 * score, a first-high-score flag and one saved game.
 */
using UnityEngine;

public class Units
{

    public static float ratioScene = 0.85f;

    public static StateGame state;

    public static ModeGame modeGame;

    public enum StateGame
    {
        GAME_PLAY, GAME_PAUSE, GAME_WIN, GAME_LOSE, GAME_START
    }

    public enum ModeGame
    {
        Classic, Extreme
    }

    public static bool rotateMap = false;

    #region Best Score
    public static void SetBestScore(int score)
    {
        PlayerPrefs.SetInt("BestScore", score);
    }

    /// <summary>
    /// Returns 0 when no best score has been saved yet.
    /// </summary>
    public static int GetBestScore()
    {
        return PlayerPrefs.GetInt("BestScore", 0);
    }

    public static void SetFirstHighScore()
    {
        PlayerPrefs.SetInt("FirstHighScore", 1);
    }

    /// <summary>
    /// Returns 0 until SetFirstHighScore stores 1; nothing here sets it back.
    /// </summary>
    public static int GetFirstHighScore()
    {
        return PlayerPrefs.GetInt("FirstHighScore", 0);
    }
    #endregion

    #region Game Saver
    /// <summary>
    /// Overwrites all three saved-game keys together; calling with no arguments stores empty
    /// strings and a score of 0.
    /// </summary>
    public static void SaveGame(string map = "", string typeNext = "", int score = 0)
    {
        PlayerPrefs.SetString("MapData", map);
        PlayerPrefs.SetString("TypeData", typeNext);
        PlayerPrefs.SetInt("ScoreCurrent", score);
    }

    /// <summary>
    /// Returns an empty string if nothing was saved.
    /// </summary>
    public static string GetMapData()
    {
        return PlayerPrefs.GetString("MapData");
    }

    public static string GetTypeNext()
    {
        return PlayerPrefs.GetString("TypeData");
    }

    /// <summary>
    /// Returns 0 if no score was saved.
    /// </summary>
    public static int GetScoreCurrent()
    {
        return PlayerPrefs.GetInt("ScoreCurrent");
    }

    #endregion

    #region Reward Ads

    public static bool isReward;

    public static bool timeOneWatchVideo;

    #endregion

    #region Name Scenes
    public const string HOME_SCENE = "Home";
    
    public const string GAMEPLAY_SCENE = "GamePlay";
    #endregion

    #region GooglePlayGame

    public static bool FirstConnectGooglePlayService = false;

    #endregion
}
