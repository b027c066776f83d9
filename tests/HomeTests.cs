using UnityEngine;
using Xunit;

namespace Tests
{
    public class HomeTests
    {
        [Fact]
        public void H1_OpenAppliesSavedSwitchesHidesBannerAndPlaysMusic()
        {
            var play = new Play("SOUND\ts:ON");
            string screen = play.Do("wait 0.1\nshow");
            Assert.Contains("Ads: banner hidden", screen);
            Assert.Contains("HomeController.ButtonSound (-420, -820) [Sound on]", screen);
            Assert.Contains("HomeController.ButtonMusic (-420, -820) [Music off]", screen);
            Assert.Contains("music: muted", screen);
            Assert.False(SoundController.soundController._audioSelect.mute);
        }
    }
}
