/*
 * Drives the Home screen through the Play harness, which restarts the program from a preferences
 * file and runs text commands (click, key, wait, show). Tests then check the printed screen lines,
 * the saved PlayerPrefs and the mute state of SoundController's audio sources. Each test builds
 * its own Play, and Again reopens the same file to mimic a restart.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class HomeTests
    {
        [Fact]
        public void OpenAppliesSavedSwitchesHidesBannerAndPlaysMusic()
        {
            // Only SOUND is saved as on and MUSIC is left unset, so the music switch is expected
            // to read off while the firework effect stays audible.
            var play = new Play("SOUND=s:ON");
            // The short wait lets the scene's start-up run before the screen is printed.
            string screen = play.Do("wait 0.1\nshow");
            Assert.Contains("Ads: banner hidden", screen);
            Assert.Contains("HomeController.ButtonSound (-420, -820) [Sound on]", screen);
            Assert.Contains("HomeController.ButtonMusic (-420, -820) [Music off]", screen);
            Assert.Contains("music: muted", screen);
            Assert.False(SoundController.soundController._audioFireWork.mute);
        }

        [Fact]
        public void PlayLoadsTheGamePlayScene()
        {
            var play = new Play();
            play.Do("click HomeController.ButtonPlay\nwait 0.1");
            Assert.Equal("GamePlay", SceneManager.GetActiveScene().name);
            // 64 cells is the 8 by 8 board, the same size Play.Board writes.
            Assert.Equal(64, Play.GamePlay.listGrid.Count);
        }

        [Fact]
        public void SettingsButtonsSlideOutWithEscapeAndBackWithTheButton()
        {
            var play = new Play();
            // Escape opens the settings, and the half-second wait lets the buttons reach their
            // spread positions, from -270 to 180 on x.
            string open = play.Do("key Escape\nwait 0.5\nshow");
            Assert.Contains("HomeController.ButtonMusic (-270, -820)", open);
            Assert.Contains("HomeController.ButtonExit (180, -820)", open);
            // Clicking the settings button slides them back to -420, where they all rest together.
            string closed = play.Do("click HomeController.ButtonSetting\nwait 0.5\nshow");
            Assert.Contains("HomeController.ButtonMusic (-420, -820)", closed);
            Assert.Contains("HomeController.ButtonExit (-420, -820)", closed);
        }

        [Fact]
        public void SettingsToggleDuringTheSlideIsIgnored()
        {
            var play = new Play();
            // The second click comes 0.2 seconds in, mid-slide; because it is ignored, Rate ends
            // open at 30 rather than back at -420.
            string screen = play.Do("click HomeController.ButtonSetting\nwait 0.2\nclick HomeController.ButtonSetting\nwait 0.5\nshow");
            Assert.Contains("HomeController.ButtonRate (30, -820)", screen);
        }

        [Fact]
        public void SoundToggleMutesEveryEffectAndIsSaved()
        {
            var play = new Play();
            // One click from the unset default saves "ON"; Again then restarts on the same file to
            // prove the value is read back.
            play.Do("click HomeController.ButtonSound");
            Assert.Equal("ON", PlayerPrefs.GetString("SOUND"));
            play = play.Again();
            Assert.Contains("[Sound on]", play.Do("show"));
            Assert.False(SoundController.soundController._audioCounter.mute);

            // In the game scene, Escape opens the popup, whose sound button flips the same saved
            // switch to OFF.
            play.Enter();
            play.Do("key Escape\nwait 0.6\nclick PopupController.ButtonSound");
            Assert.Equal("OFF", PlayerPrefs.GetString("SOUND"));
            Assert.True(SoundController.soundController._audio.mute);
            Assert.True(SoundController.soundController._audioCombo.mute);
            Assert.Contains("PopupController.ButtonSound (-150, -250) [Sound off]", play.Do("show"));
        }

        [Fact]
        public void MusicToggleMutesTheMusicAndIsSaved()
        {
            var play = new Play();
            // From the muted default, one click starts the music and saves "ON".
            Assert.Contains("music: playing", play.Do("click HomeController.ButtonMusic\nshow"));
            Assert.Equal("ON", PlayerPrefs.GetString("MUSIC"));

            play.Enter();
            string screen = play.Do("key Escape\nwait 0.6\nclick PopupController.ButtonMusic\nshow");
            Assert.Contains("music: muted", screen);
            Assert.Contains("[Music off]", screen);
            Assert.Equal("OFF", PlayerPrefs.GetString("MUSIC"));
        }

        [Fact]
        public void RateOpensTheStorePage()
        {
            Assert.Contains("Store: the game's page opens", new Play().Do("click HomeController.ButtonRate"));
        }

        [Fact]
        public void ExitQuitsTheProgram()
        {
            var play = new Play();
            play.Do("click HomeController.ButtonExit");
            Assert.True(play.game.quit);
        }
    }
}
