/*
 * Plays the block-puzzle scene end to end through the Play helper: each test seeds preferences,
 * such as HELPGAME=i:0 or a saved board, hand and score, enters the scene, runs scripts of down,
 * move, up, wait, click, key and show commands, and checks the text returned together with the
 * game's fields and the save read through Units. Game is read after every Enter, since a scene
 * load brings a new game object.
 */
using System.Linq;
using BRIRARA_Lib;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class GamePlayTests
    {
        /// <summary>
        /// A reference kept across a scene reload compares equal to null once the old object is
        /// destroyed, which ReplayButtonReloadsTheGamePlayScene relies on.
        /// </summary>
        static GamePlayBlockPuzzle Game => Play.GamePlay;

        [Fact]
        public void LayoutFollowsTheScreenRatio()
        {
            new Play().Enter();
            Assert.Equal(1f, Game.tfContainer.localScale.x, 3);
            // A taller 1080 by 2340 screen, 2340 / 1080 = 2.17 high per unit of width, moves the
            // top bar to -65 and the bottom to -7.5 and shrinks the board container to 0.82, where
            // the first screen kept it at 1.
            new Play(width: 1080, height: 2340).Enter();
            Assert.Equal(-65f, Game.rtTop.anchoredPosition.y);
            Assert.Equal(-7.5f, Game.tfBottom.localPosition.y);
            Assert.Equal(0.82f, Game.tfContainer.localScale.x, 2);
        }

        [Fact]
        public void TutorialRunsFourScriptedStepsThenDealsAHand()
        {
            var play = new Play();
            Assert.Contains("HHHHHH", play.Enter() + play.Do("show"));
            Assert.True(Game.objHand.activeSelf);
            play.Do(Play.Drag(1, 4, 4) + "\nwait 2");
            play.Do(Play.Drag(0, 2, 0) + "\nwait 1");
            Assert.Equal(Item.TypeItem.one, Game.item[0].type);
            play.Do(Play.Drag(1, 5, 0) + "\nwait 2\n" + Play.Drag(0, 2, 0) + "\nwait 2\n" + Play.Drag(2, 3, 0) + "\nwait 2");
            // The default is 1 so that a missing key fails; finishing the tutorial must store 0
            // there, hide the hand and deal three pieces.
            Assert.Equal(0, PlayerPrefs.GetInt("HELPGAME", 1));
            Assert.False(Game.objHand.activeSelf);
            Assert.All(Game.item, item => Assert.NotEqual(Item.TypeItem.none, item.type));
        }

        [Fact]
        public void NewGameHasAnEmptyBoardAndThreeDistinctEasyPieces()
        {
            // HELPGAME=i:0 skips the tutorial and BestScore=i:120 seeds the best shown; the i:
            // prefix is the one PlayerPrefs.GetInt reads.
            new Play("HELPGAME=i:0;BestScore=i:120").Enter();
            Assert.Equal(0, Game.score);
            Assert.Equal("120", Game.txtBestScore.text);
            Assert.All(Game.listGrid, grid => Assert.Equal(Grid.GridType.none, grid.type));
            int[] types = Game.item.Select(item => (int)item.type).ToArray();
            Assert.Equal(3, types.Distinct().Count());
            Assert.All(types, type => Assert.InRange(type, 1, 9));
        }

        [Fact]
        public void DraggedPiecePreviewsWhereItLandsAndIsPlaced()
        {
            // Saved takes a board map and a hand string in the form Units.GetTypeNext returns, as
            // SaveStringRoundTrips shows; the hand string 7,0,0 puts type 7 in slot 0.
            var play = new Play(Play.Saved(Play.Board(false, 0, 0, 0, 1, 0, 2, 0, 3, 0, 4, 0, 5), "7,0,0"));
            play.Enter();
            Item piece = Game.item[0];
            // Tap item is heard on pick-up; moving the pointer to y -5.05 leaves the piece's
            // container at (2.5, -2.5), shown at full size, while cell [1, 6] previews at alpha
            // 0.5.
            Assert.Contains("Tap item", play.Do("down -3 -6\nmove 2.5 -5.05\nshow"));
            Assert.Equal(new Vector3(2.5f, -2.5f, 0), piece.tfContainer.position);
            Assert.Equal(1f, piece.tfContainer.lossyScale.x, 3);
            Assert.Equal(0.5f, Game._grid[1, 6].renderTile.color.a);
            Assert.All(Game.listGrid.Take(8), grid => Assert.Equal(Game.spriteTile[(int)piece.color], grid.renderTile.sprite));
            // Releasing at the same point and waiting 0.3 s places the piece: the cell is enabled
            // and normal, and the container is back at its slot's origin.
            play.Do("up 2.5 -5.05\nwait 0.3");
            Assert.True(Game._grid[1, 6].isEnable);
            Assert.Equal(Grid.GridType.normal, Game._grid[1, 6].type);
            Assert.Equal(Vector3.zero, piece.tfContainer.localPosition);
        }

        [Fact]
        public void PieceThatDoesNotFitGoesBackToItsSlot()
        {
            var play = new Play(Play.OneMoveLeft());
            play.Enter();
            string heard = play.Do(Play.Drag(1, 4, 4) + "\nwait 0.5\nshow");
            // Split gives one part more than there are matches: text with Tap item twice splits
            // into three parts, so 3 - 1 = 2 sounds for this one drag.
            Assert.Equal(2, heard.Split("Tap item").Length - 1);
            Assert.Equal(Item.TypeItem.square3, Game.item[1].type);
            Assert.Equal(Vector3.zero, Game.item[1].tfContainer.localPosition);
            // Back in its slot the piece is at half scale, and the board still has 63 of its 64
            // cells filled.
            Assert.Equal(0.5f, Game.item[1].tfContainer.localScale.x);
            Assert.Equal(63, Game.listGrid.Count(grid => grid.type == Grid.GridType.normal));
        }

        [Fact]
        public void RowAndColumnClearTogetherForFortyWithTheCombo()
        {
            var play = new Play(Play.OneMoveLeft());
            play.Enter();
            string screen = play.Do(Play.Drag(0, 0, 0) + "\nwait 0.3\nshow");
            Assert.Contains("text \"40\"", screen);
            Assert.Contains("Clear, Combo 2", screen);
            // Two lines in one move show the 40 and the 2 lines banner; a second later the total
            // is 91.
            Assert.Equal("2 lines", Game.textPerfect.render.sprite.name);
            Assert.True(Game.textPerfect.gameObject.activeSelf);
            play.Do("wait 1");
            Assert.Equal(91, Game.score);
            // The 49 left are a full board less row 0 and column 0, which share [0, 0]: 64 - (8 +
            // 8 - 1) = 49.
            Assert.Equal(49, Game.listGrid.Count(grid => grid.type == Grid.GridType.normal));
            Assert.All(Enumerable.Range(0, 8), i => Assert.False(Game._grid[0, i].isEnable || Game._grid[i, 0].isEnable));
        }

        [Fact]
        public void OneLineScoresTenWithoutTheCombo()
        {
            var play = new Play(Play.Saved(Play.Board(false, 0, 1, 0, 2, 0, 3, 0, 4, 0, 5, 0, 6, 0, 7), "1,2,0"));
            play.Enter();
            string screen = play.Do(Play.Drag(0, 0, 0) + "\nwait 1\nshow");
            Assert.Equal(11, Game.score);
            Assert.DoesNotContain("Combo", screen);
            Assert.False(Game.textPerfect.gameObject.activeSelf);
        }

        [Fact]
        public void HandRefillsAndLocksPiecesThatFitNowhereUntilTheyFit()
        {
            // Using the one piece of the hand 1,0,0 must refill all three slots.
            var play = new Play(Play.Saved(Play.Board(false), "1,0,0"));
            play.Enter();
            play.Do(Play.Drag(0, 4, 4) + "\nwait 0.5");
            Assert.All(Game.item, item => Assert.NotEqual(Item.TypeItem.none, item.type));

            play = new Play(Play.Saved(Play.Board(true, 0, 0, 0, 2, 2, 0), "1,1,3"));
            play.Enter();
            play.Do(Play.Drag(0, 0, 0) + "\nwait 0.5");
            // Slot 2 is locked: isReady is false and its tiles are drawn at half alpha while it
            // fits nowhere on the board.
            Assert.False(Game.item[2].isReady);
            Assert.Equal(0.5f, Game.item[2].listTile[0].render.color.a);
            play.Do(Play.Drag(2, 0, 4) + "\nwait 0.5");
            Assert.Equal(Item.TypeItem.twoWide, Game.item[2].type);
            play.Do(Play.Drag(1, 0, 2) + "\nwait 0.5");
            Assert.True(Game.item[2].isReady);
            Assert.Equal(1f, Game.item[2].listTile[0].render.color.a);
        }

        [Fact]
        public void HintShowsOnlyForOnePieceThatFitsInOnePlace()
        {
            var play = new Play(Play.Saved(Play.Board(true, 0, 0, 0, 2, 2, 0, 4, 4, 4, 5), "1,3,0"));
            play.Enter();
            play.Do(Play.Drag(0, 0, 0) + "\nwait 0.5");
            // One piece that fits in exactly one place turns the hint on, and the shown row marks
            // that place with H.
            Assert.True(Game.isHelp);
            Assert.Contains(".BBBBBBBBHHHHBBBB.", play.Do("show"));

            play = new Play(Play.Saved(Play.Board(true, 0, 0, 0, 2, 2, 0, 4, 4, 4, 5, 6, 4, 6, 5), "1,3,0"));
            play.Enter();
            // The extra 6, 4, 6, 5 passed to Board change the board so that the hint stays off.
            play.Do(Play.Drag(0, 0, 0) + "\nwait 0.5");
            Assert.False(Game.isHelp);
        }

        [Fact]
        public void LeavingAndPlayingAgainResumesTheSavedGame()
        {
            var play = new Play("HELPGAME=i:0");
            play.Enter();
            play.Do(Play.Drag(0, 4, 4) + "\nwait 0.5");
            string map = Units.GetMapData();
            int[] hand = Game.item.Select(item => (int)item.type).ToArray();
            int score = Game.score;
            Assert.Contains(",", map);

            play.Do("key Escape\nwait 0.6\nclick PopupController.ButtonHomePause\nwait 1");
            Assert.Equal("Home", SceneManager.GetActiveScene().name);
            play.Again().Enter();
            // The saved map lists each cell as 0 when empty, else colorTile + 1, joined by commas;
            // a cell of colour 0 is saved as 1.
            Assert.Equal(map, string.Join(",", Game.listGrid.Select(grid => grid.type == Grid.GridType.none ? 0 : (int)grid.colorTile + 1)));
            Assert.Equal(hand, Game.item.Select(item => (int)item.type));
            Assert.Equal(score, Game.score);
        }

        [Fact]
        public void SaveStringRoundTrips()
        {
            // Cells where i % 3 is 0 are empty; the others are i % 6 + 1, so i = 1, 2, 4, 5 give
            // 2, 3, 5, 6 and the map mixes empty cells with four colours.
            string map = string.Join(",", Enumerable.Range(0, 64).Select(i => i % 3 == 0 ? "0" : (i % 6 + 1).ToString()));
            new Play(Play.Saved(map, "5,0,7", 33)).Enter();
            // SaveData writes the loaded state back, and map, hand and score must each come out as
            // they went in.
            Game.SaveData();
            Assert.Equal(map, Units.GetMapData());
            Assert.Equal("5,0,7", Units.GetTypeNext());
            Assert.Equal(33, Units.GetScoreCurrent());
        }

        [Fact]
        public void GameOverWipesTheSaveAndRecordsAHigherBest()
        {
            var play = new Play(Play.OneMoveLeft());
            // Signed in before the loss, so the new best of 91 is reported to the leaderboard.
            brirara_Lib.LoginGooglePlayService();
            string printed = play.Lose() + play.Do("show");
            Assert.Equal("", Units.GetMapData());
            // On game over the board shows fail sprites, and the save is wiped to an empty map.
            Assert.StartsWith("X blue fail", Game._grid[4, 4].renderTile.sprite.name);
            Assert.True(Play.Popup.objGameOver.activeInHierarchy);
            Assert.Equal("91", Play.Popup.txtScore.text);
            Assert.Equal(91, Units.GetBestScore());
            Assert.Contains("High score", printed);
            Assert.Contains("Google Play: score 91 reported to " + GPGSIds.leaderboard_block_puzzle, printed);
            Assert.Contains("Event: BestScore: 91", printed);
            // On a new best the cup's scale lies between 0.75 and 0.9, while without one it stays
            // at exactly 1.
            Assert.InRange(Play.Popup.objCup.transform.localScale.x, 0.75f, 0.9f);
        }

        [Fact]
        public void BestScoreOnlyOnAStrictlyHigherScore()
        {
            var play = new Play(Play.OneMoveLeft(91));
            brirara_Lib.LoginGooglePlayService();
            string printed = play.Lose();
            // 91 is also what this game reaches, so per the test name an equal score brings no
            // High score and no report.
            Assert.DoesNotContain("High score", printed);
            Assert.DoesNotContain("reported", printed);
            Assert.Equal(1f, Play.Popup.objCup.transform.localScale.x);
            Assert.Equal("91", Play.Popup.txtBestScore.text);
        }

        [Fact]
        public void WatchingTheVideoGivesTenTapsThatClearCells()
        {
            var play = new Play(Play.OneMoveLeft());
            play.Enter();
            string offer = play.Do(Play.Drag(0, 0, 0) + "\nwait 1.5\nshow");
            Assert.Contains("PopupController.ButtonWatchVideo", offer);
            // The progress pattern accepts a fill from 0.6 to just under 1: 0.75 matches, 0.5 does
            // not.
            Assert.Matches("Progress .* fill 0\\.[6-9]", offer);
            Assert.Contains("\"10  Jewels\"", play.Do("click PopupController.ButtonWatchVideo\nwait 1\nshow"));
            // Column c is tapped at x = c - 3.5, so columns 1 to 7 give x from -2.5 to 3.5 on the
            // row at y 1.5; seven taps and then one more leave 10 - 8 = 2 Jewels.
            for (int column = 1; column < 8; column++) play.Do($"down {column - 3.5} 1.5\nup {column - 3.5} 1.5");
            Assert.Contains("\"2  Jewels\"", play.Do("down -2.5 2.5\nup -2.5 2.5\nshow"));
            play.Do("down -1.5 2.5\nup -1.5 2.5\ndown -0.5 2.5\nup -0.5 2.5");
            Assert.False(Play.Popup.objClearJewel.activeSelf);
            Assert.False(Units.isReward);
            Assert.Equal(Units.StateGame.GAME_PLAY, Units.state);
            // 39 is the 49 cells left by the two-line clear less the ten taps.
            Assert.Equal(39, Game.listGrid.Count(grid => grid.type == Grid.GridType.normal));
        }

        [Fact]
        public void VideoOfferRunningOutEndsTheGame()
        {
            var play = new Play(Play.OneMoveLeft());
            play.Enter();
            play.Do(Play.Drag(0, 0, 0) + "\nwait 9");
            Assert.False(Play.Popup.objWatchVideo.activeInHierarchy);
            Assert.True(Play.Popup.objGameOver.activeInHierarchy);
        }

        [Fact]
        public void VideoIsOfferedOnceAGameAndOnlyWhenLoaded()
        {
            var play = new Play(Play.OneMoveLeft());
            play.Lose();
            Assert.True(brirara_Lib.googleMobileAdsController.rewardBasedVideo.IsLoaded());
            // The video was already offered once during Lose, so asking again shows nothing even
            // though an ad is loaded.
            Game.ShowWatchVideo();
            play.Do("wait 1.5");
            Assert.False(Play.Popup.objWatchVideo.activeInHierarchy);

            play = new Play(Play.OneMoveLeft());
            // Clearing the stub's internal loaded flag by reflection makes IsLoaded false, so the
            // game asks for a load and shows no offer.
            typeof(GoogleMobileAds.Api.RewardBasedVideoAd).GetField("loaded", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(brirara_Lib.googleMobileAdsController.rewardBasedVideo, false);
            play.Enter();
            Assert.Contains("Ads: reward video loaded", play.Do(Play.Drag(0, 0, 0) + "\nwait 1.5"));
            Assert.False(Play.Popup.objWatchVideo.activeInHierarchy);
        }

        [Fact]
        public void PauseContinueAndResetInPlace()
        {
            var play = new Play(Play.Saved(Play.Board(true, 0, 0, 5, 5), "1,2,3", 40));
            play.Enter();
            play.Do("key Escape\nwait 0.6");
            Assert.True(Play.Popup.objPopupPause.activeInHierarchy);
            Assert.Equal(Units.StateGame.GAME_PAUSE, Units.state);
            play.Do("click PopupController.ButtonContinue\nwait 0.6");
            Assert.False(Play.Popup.panelPopup.activeSelf);
            Assert.Equal(Units.StateGame.GAME_PLAY, Units.state);
            play.Do("click PopupController.OnClickPause\nwait 0.6");
            // Reset prints no Ads line, unlike Replay after a loss, which shows an interstitial;
            // it wipes the save, the score and the board and deals a new hand.
            Assert.DoesNotContain("Ads", play.Do("click PopupController.ButtonReset\nwait 0.6\nkey Escape\nwait 0.6"));
            Assert.Equal("", Units.GetMapData());
            Assert.Equal(0, Game.score);
            Assert.All(Game.listGrid, grid => Assert.False(grid.isEnable));
            Assert.All(Game.item, item => Assert.NotEqual(Item.TypeItem.none, item.type));
            Assert.Equal(Units.StateGame.GAME_PLAY, Units.state);
            play.Do("key Escape\nwait 0.6");
            Assert.True(Play.Popup.objPopupPause.activeInHierarchy);
        }

        [Fact]
        public void PauseStaysLockedAfterALoss()
        {
            var play = new Play(Play.OneMoveLeft());
            play.Lose();
            Assert.DoesNotContain("Ads", play.Do("key Escape\nwait 0.6"));
            Assert.False(Play.Popup.objPopupPause.activeInHierarchy);
            play.Do("click PopupController.ButtonReplay\nwait 1\nkey Escape\nwait 0.6");
            Assert.True(Play.Popup.objPopupPause.activeInHierarchy);
        }

        [Fact]
        public void GameOverPopupReplaysSignsInShowsTheBoardAndGoesHome()
        {
            var play = new Play(Play.OneMoveLeft());
            play.Lose();
            // Without the earlier sign-in call, the first LeaderBoard click signs in and the
            // second opens the leaderboard.
            Assert.Contains("Google Play: signed in", play.Do("click PopupController.LeaderBoard"));
            Assert.Contains("Google Play: leaderboard", play.Do("click PopupController.LeaderBoard"));
            Assert.Contains("Ads: interstitial shown", play.Do("click PopupController.ButtonHomeGameOver\nwait 1"));
            Assert.Equal("Home", SceneManager.GetActiveScene().name);

            play = new Play(Play.OneMoveLeft());
            play.Lose();
            Assert.Contains("Ads: interstitial shown", play.Do("click PopupController.ButtonReplay\nwait 1.2"));
            Assert.False(Play.Popup.objGameOver.activeInHierarchy);
            Assert.Equal(0, Game.score);
            Assert.All(Game.listGrid, grid => Assert.False(grid.isEnable));
            Assert.All(Game.item, item => Assert.NotEqual(Item.TypeItem.none, item.type));
        }

        [Fact]
        public void ReplayButtonReloadsTheGamePlayScene()
        {
            var play = new Play(Play.OneMoveLeft());
            play.Enter();
            GamePlayBlockPuzzle before = Game;
            play.Do("click GamePlayBlockPuzzle.ButtonReplay\nwait 1");
            // The old game object was destroyed by the reload, so the kept reference now compares
            // equal to null.
            Assert.True(before == null);
            Assert.Equal("GamePlay", SceneManager.GetActiveScene().name);
            Assert.Equal(63, Game.listGrid.Count(grid => grid.isEnable));
        }

        [Fact]
        public void SwipeOverTheBoardIsRecordedOnlyWhileTheGameStarts()
        {
            var play = new Play(Play.Saved(Play.Board(false), "1,0,0"));
            play.Enter();
            InputHandle swipe = Object.FindObjectsOfType<InputHandle>()[0];
            play.Do("down -1.5 -0.5\nup -1.5 2.5");
            Assert.Equal(Vector2.zero, swipe.vt1);
            play.Do("key Escape\nwait 0.6\nclick PopupController.ButtonReset\nwait 0.6\ndown -1.5 -0.5\nup -1.5 2.5");
            Assert.Equal(-0.5f, swipe.vt1.y, 3);
            Assert.Equal(2.5f, swipe.vt2.y, 3);
            // The swipe goes from (-1.5, -0.5) to (-1.5, 2.5): dx 0 and dy 3, so the angle is
            // atan2(3, 0) = 90 degrees.
            Assert.Equal(90f, swipe.AngleInDeg(swipe.vt1, swipe.vt2), 3);
        }
    }
}
