/*
 * Drives the in-game popup panel: pause, a timed offer to watch a reward video, and the game-over
 * screen with its score count-up and best-score handling. Each popup is shown or hidden by setting
 * a trigger on the panel's Animator and waiting 0.5 seconds for the animation. Only then does it
 * switch objects and the shared Units.state. The isClick flag blocks a second pause press while a
 * transition is still running. Looping effects are coroutines that restart themselves and keep
 * their current enumerator in a field so they can be stopped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PopupController : MonoBehaviour {
	/// <summary>
	/// Assigned in Start, so other scripts can reach this instance only after Start has run.
	/// </summary>
	public static PopupController popupGame;
	public GameObject panelPopup;
	public GameObject objPopupPause;
	public GameObject objGameOver;
	public GameObject objWatchVideo;
	public Text txtScore;
	public Text txtBestScore;
	public GameObject objCup;
	private Animator anim;

	private bool isSound = true;

	public Image imgSound;
	/// <summary>
	/// Index 1 is the "on" sprite and index 0 the "off" sprite, as used by SettingSound_Music and
	/// ButtonSound.
	/// </summary>
	public Sprite[] spriteSound;

	private bool isMusic = true;
	public Image imgMusic;
	public Sprite[] spriteMusic;

	public GameObject objClearJewel;
	public Text txtCountClearJewel;
	public SpriteRenderer objtaptoClear;
	/// <summary>
	/// True while a pause show or hide transition runs; the coroutines clear it once their 0.5
	/// second wait ends.
	/// </summary>
	private bool isClick = false;
	/// <summary>
	/// Set when the reward video button is pressed; RunProgressBar freezes its countdown while it
	/// is true.
	/// </summary>
	public bool isWatchVideo = false;
	public bool hideWatchVideo = false;

	public float timeRunProgressBar = 5f;
	public Image imgProgress;
	/// <summary>
	/// Holds the live tap-to-clear fade cycle; each cycle replaces it with the next, so
	/// CompletedReward stops the one currently running.
	/// </summary>
	private IEnumerator coAlphaText;
	private float timeAlpha = 1f;
	public int countJewelClear = 10;
	private bool fireWork = false;
	private float timeScale = 0.5f;
	/// <summary>
	/// The cup pulse scales between these two sizes; start is also the resting scale restored on
	/// replay.
	/// </summary>
	private Vector2 start = new Vector2(0.75f, 0.75f), end = new Vector2(0.9f, 0.9f);
	private IEnumerator coCup;

	void Start () {
		popupGame = this;
		anim = panelPopup.GetComponent<Animator> ();

		SettingSound_Music ();
	}

	void Update(){
		if (Input.GetKeyDown (KeyCode.Escape)) {
			OnClickPause ();
		}
	}

	public void SettingSound_Music(){
		// Any stored value other than ON is treated as off, and the same holds for MUSIC below.
		if (PlayerPrefs.GetString ("SOUND").Equals ("ON")) {
			imgSound.sprite = spriteSound [1];
			isSound = true;
			SoundController.soundController.SoundOn ();
		} else {
			imgSound.sprite = spriteSound [0];
			isSound = false;
			SoundController.soundController.SoundOff ();
		}

		if (PlayerPrefs.GetString ("MUSIC").Equals ("ON")) {
			imgMusic.sprite = spriteMusic [1];
			isMusic = true;
			MusicController.musicController.MusicOn ();
		} else {
			imgMusic.sprite = spriteMusic [0];
			isMusic = false;
			MusicController.musicController.MusicOff ();
		}
	}

	//Pause + watch Video
	public void OnClickPause(){
		// Ignores presses until the current show or hide coroutine has finished its wait.
		if (isClick) {
			return;
		}
		// On the lose or start states a press does nothing, and shows no ad.
		if (Units.state == Units.StateGame.GAME_LOSE || Units.state == Units.StateGame.GAME_START) {
			return;
		}
		isClick = true;

		BRIRARA_Lib.brirara_Lib.googleMobileAdsController.ShowInterstitialAd ();

		// Any other allowed state, such as GAME_PAUSE, closes the popup instead.
		if (Units.state == Units.StateGame.GAME_PLAY) {
			StartCoroutine (ShowPause ());
		} else {
			StartCoroutine (HidePause ());
		}
	}

	public IEnumerator ShowPause(){
		SoundController.soundController.ShowPopup ();
		panelPopup.SetActive (true);
		anim.SetTrigger ("showpause");
		yield return new WaitForSeconds (0.5f);
		Units.state = Units.StateGame.GAME_PAUSE;
		isClick = false;
	}

	public IEnumerator HidePause(){
		anim.SetTrigger ("hidepause");
		SoundController.soundController.HidePopup ();
		yield return new WaitForSeconds (0.5f);
		objPopupPause.SetActive (false);

		Units.state = Units.StateGame.GAME_PLAY;

		isClick = false;
		panelPopup.SetActive (false);
	}

	public void ButtonContinue(){
		SoundController.soundController.ButtonClick_1 ();
		StartCoroutine (HidePause ());
	}

	public void ButtonReset(){
		SoundController.soundController.ButtonClick_1 ();

		Units.SaveGame (string.Empty, string.Empty, 0);
		StartCoroutine (ResetGame (Units.GAMEPLAY_SCENE));
	}

	public IEnumerator ResetGame(string _scene){
		SoundController.soundController.HidePopup ();
		anim.SetTrigger ("hidepause");
		yield return new WaitForSeconds (0.5f);
		objPopupPause.SetActive (false);
		Units.state = Units.StateGame.GAME_START;
		isClick = false;
		panelPopup.SetActive (false);
		// The gameplay scene is reset in place without reloading; any other scene name is loaded
		// asynchronously.
		if(_scene.Equals(Units.GAMEPLAY_SCENE)){
			Units.state = Units.StateGame.GAME_START;
			GamePlayBlockPuzzle.gamePlayBlockPuzzle.Reset ();
		}else
        {
			SceneManager.LoadSceneAsync(_scene);
        }
	}

	public void ButtonHomePause(){
		SoundController.soundController.ButtonClick_1 ();
		StartCoroutine (ResetGame (Units.HOME_SCENE));
	}

	//Setting music
	public void ButtonSound(){
		SoundController.soundController.ButtonClick_1 ();
		if (isSound) {
			isSound = false;
			imgSound.sprite = spriteSound [0];
			SoundController.soundController.SoundOff ();
		} else {
			isSound = true;
			imgSound.sprite = spriteSound [1];
			SoundController.soundController.SoundOn ();
		}
	}

	public void ButtonMusic(){
		SoundController.soundController.ButtonClick_1 ();
		if (isMusic) {
			isMusic = false;
			imgMusic.sprite = spriteMusic [0];
			MusicController.musicController.MusicOff ();
		} else {
			isMusic = true;
			imgMusic.sprite = spriteMusic [1];
			MusicController.musicController.MusicOn ();
		}
	}

	/**
	 * Clear jewel
	 */

	public void ShowWatchVideo(){
		StartCoroutine (RunProgressBar ());
	}

	public IEnumerator RunProgressBar(){
		imgProgress.fillAmount = 1;
		yield return new WaitForSeconds (0.5f);
		panelPopup.SetActive (true);
		anim.SetTrigger ("showwatchvideo");
		yield return new WaitForSeconds (0.5f);
		float time = 0;
		// The bar drains from full to empty over timeRunProgressBar seconds; with the default 5,
		// fillAmount is 0.5 after 2.5 seconds. While a video is playing, the timer is frozen and
		// polled every 0.1 seconds.
		while (time < timeRunProgressBar) {
			// Closing the offer or receiving a reward ends the countdown early.
			if (hideWatchVideo || Units.isReward) {
				break;
			}
			if (isWatchVideo) {
				yield return new WaitForSeconds (0.1f);
			} else {
				time += Time.deltaTime;
				float progress = time / timeRunProgressBar;
				imgProgress.fillAmount = 1 - progress;
				yield return null;
			}
		}


		// Without a reward, whether time ran out or the offer was closed, the popup hides and the
		// game-over sequence starts; with a reward, HidePopupWatchVideo closes the panel instead.
		if (!Units.isReward) {
			anim.SetTrigger ("hidewatchvideo");
			yield return new WaitForSeconds (0.5f);
			objWatchVideo.SetActive (false);
			panelPopup.SetActive (false);
			StartCoroutine (GamePlayBlockPuzzle.gamePlayBlockPuzzle.ShowGameOver ());
		}
	}

	public void HideWatchVideo(){
		StartCoroutine (HidePopupWatchVideo ());
	}

	public IEnumerator HidePopupWatchVideo(){
		yield return new WaitForSeconds (0.1f);
		anim.SetTrigger ("hidewatchvideo");
		yield return new WaitForSeconds (0.5f);
		objWatchVideo.SetActive (false);
		panelPopup.SetActive (false);

		// Shows the jewel-clear prompt and starts its blinking hint before play resumes.
		objtaptoClear.gameObject.SetActive (true);
		objClearJewel.SetActive (true);
		coAlphaText = EffectTapToClear ();
		StartCoroutine (coAlphaText);
		Units.state = Units.StateGame.GAME_PLAY;
	}

	public IEnumerator EffectTapToClear(){
		objtaptoClear.color = new Color (1, 1, 1, 1);
		yield return new WaitForSeconds (0.5f);
		float time = 0;
		// After holding the hint opaque for 0.5 seconds, fades it to transparent over timeAlpha
		// seconds, then starts a fresh cycle.
		while (time < timeAlpha) {
			time += Time.deltaTime;
			float alpha = 1 - (time / timeAlpha);
			objtaptoClear.color = new Color (1, 1, 1, alpha);
			yield return null;
		}

		coAlphaText = EffectTapToClear ();
		StartCoroutine (coAlphaText);
	}

	public void ButtonWatchVideo(){
		SoundController.soundController.ButtonClick_1 ();
		isWatchVideo = true;
		BRIRARA_Lib.brirara_Lib.googleMobileAdsController.ShowRewardVideo ();
	}

	public void RewardGame(){
		Units.isReward = true;
		HideWatchVideo ();
	}

	public void CompletedReward(){
		// Stops the newest fade cycle, since each cycle stored its successor in coAlphaText.
		StopCoroutine (coAlphaText);
		objClearJewel.SetActive (false);
		countJewelClear = 10;
		SetTextCountClearJewel ();
		objtaptoClear.gameObject.SetActive (false);
		Units.isReward = false;
	}
		
	public void SetTextCountClearJewel(){
		txtCountClearJewel.text = countJewelClear.ToString () + "  Jewels";
	}

	public void ButtonExitPopupWatchVideo(){
		SoundController.soundController.ButtonClick_1 ();
		hideWatchVideo = true;
	}

	public void ShowGameOver(){
		PoolingManager.poolingManager.GetObjEffectFireworkWin ();

		// Only a strictly higher score sets a new best, plays the high-score sound and, when
		// signed in to Google Play Games, is reported to the leaderboard.
		if (GamePlayBlockPuzzle.gamePlayBlockPuzzle.score > Units.GetBestScore ()) {
			Units.SetBestScore (GamePlayBlockPuzzle.gamePlayBlockPuzzle.score);
			txtBestScore.text = Units.GetBestScore ().ToString ();
			fireWork = true;
			SoundController.soundController.HighScore ();
			if (BRIRARA_Lib.brirara_Lib.isConnectedToGooglePlayService) {
				BRIRARA_Lib.brirara_Lib.ReportScore (GPGSIds.leaderboard_block_puzzle, Units.GetBestScore ());
			}
		} else {
			txtBestScore.text = Units.GetBestScore ().ToString ();
		}
		StartCoroutine (ScoreEffect (GamePlayBlockPuzzle.gamePlayBlockPuzzle.score));
		StartCoroutine (SoundScore (GamePlayBlockPuzzle.gamePlayBlockPuzzle.score));

		panelPopup.SetActive (true);
		anim.SetTrigger ("showgameover");
		// fireWork stays true until ButtonReplay clears it.
		if (fireWork) {
			coCup = ScaleCup ();
			StartCoroutine (coCup);
		}
	}

	public IEnumerator ScaleCup(){
		float time = 0;
		while(time < timeScale){
			time += Time.deltaTime;
			// Each half of the pulse lasts timeScale seconds, growing from start to end and back,
			// after which the coroutine restarts itself.
			objCup.transform.localScale = Vector2.Lerp (start, end, time / timeScale);
			yield return null;
		}

		time = 0;
		while(time < timeScale){
			time += Time.deltaTime;
			objCup.transform.localScale = Vector2.Lerp (end, start, time / timeScale);
			yield return null;
		}
		coCup = ScaleCup ();
		StartCoroutine (coCup);
	}

	public IEnumerator ScoreEffect(int score){
		txtScore.text = "0";
		yield return new WaitForSeconds (0.5f);
		// The score counts up in at most 25 frame steps of score / loop each; for 37, loop is 25
		// and count is 1, so the text reaches 25 and then jumps to 37 on the final line. For
		// scores under 25 each step is 1, and a score of 0 skips the loop.
		int loop = 25;
		if (score < 25) {
			loop = score;
		}
		int count = loop > 0 ? score / loop : 0;
		int scoreTemp = 0;
		for(int i = 0; i < loop; i++){
			scoreTemp += count;
			txtScore.text = scoreTemp.ToString ();
			yield return null;
		}
		txtScore.text = score.ToString ();
		// Compares with the stored best after ShowGameOver may have raised it, so both a new best
		// and a tie with the old best are logged.
		if (GamePlayBlockPuzzle.gamePlayBlockPuzzle.score == Units.GetBestScore ()) {
			BRIRARA_Lib.brirara_Lib.fbEvent.LogEventGame ("BestScore: " + Units.GetBestScore ().ToString ());
		}
	}

	public IEnumerator SoundScore(int score){
		yield return new WaitForSeconds (0.5f);
		// Plays one tick per point, up to 10 ticks, 0.05 seconds apart.
		int loop = 10;
		if (score < loop) {
			loop = score;
		}
		for (int i = 0; i < loop; i++) {
			SoundController.soundController.CountScore ();
			yield return new WaitForSeconds (0.05f);
		}
	}

	private IEnumerator HomeGameOver(){
		anim.SetTrigger ("hidegameover");
		SoundController.soundController.HidePopup ();
		yield return new WaitForSeconds (0.5f);
		objGameOver.SetActive (false);
		panelPopup.SetActive (false);
		isClick = false;
        SceneManager.LoadSceneAsync(Units.HOME_SCENE);
	}

	public void ButtonHomeGameOver(){
		SoundController.soundController.ButtonClick_1 ();
		BRIRARA_Lib.brirara_Lib.googleMobileAdsController.ShowInterstitialAd ();
		StartCoroutine (HomeGameOver ());
	}

	private IEnumerator Replay(){
		SoundController.soundController.HidePopup ();
		anim.SetTrigger ("hidegameover");
		yield return new WaitForSeconds (0.5f);
		objGameOver.SetActive (false);
		panelPopup.SetActive (false);
		isClick = false;
		Units.state = Units.StateGame.GAME_START;
		GamePlayBlockPuzzle.gamePlayBlockPuzzle.Reset ();
	}

	public void ButtonReplay(){
		SoundController.soundController.ButtonClick_1 ();
		BRIRARA_Lib.brirara_Lib.googleMobileAdsController.ShowInterstitialAd ();
		StartCoroutine (Replay ());

		// coCup is non-null only once a cup pulse has been started; the cup returns to its resting
		// scale.
		if (coCup != null) {
			StopCoroutine (coCup);
			objCup.transform.localScale = start;
		}
		if (fireWork) {
			fireWork = false;
		}
		// Clears the watch-video flags so the next round's countdown starts from a clean state.
		Units.isReward = isWatchVideo = hideWatchVideo = false;
		Units.timeOneWatchVideo = false;
	}

	public void LeaderBoard(){
		SoundController.soundController.ButtonClick_1 ();
		if (BRIRARA_Lib.brirara_Lib.isConnectedToGooglePlayService) {
			BRIRARA_Lib.brirara_Lib.ShowLeaderBoard (GPGSIds.leaderboard_block_puzzle);
		} else {
			// Without a connection, sets the first-connect flag and starts sign-in instead of
			// opening the leaderboard.
			Units.FirstConnectGooglePlayService = true;
			BRIRARA_Lib.brirara_Lib.LoginGooglePlayService ();
		}
	}
}
