/*
 * Plays the game's sound effects and music through a static Instance, which Start sets. Game code
 * calls these methods for each phase (lobby, acting, word pick, intermission, breaktime, victory).
 * They play inspector-assigned AudioSources, often with delays, and move the mixer to the matching
 * snapshot. Once MuteAllMusic sets musicIsMuted, later music Play calls are skipped, while sound
 * effects still play. Pause, unpause, filter removal and track change all act on
 * musicAct[currentMusicIndex]. Public IEnumerator methods must be run by the caller with
 * StartCoroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Audio;

public class scr_soundhandlerMP : MonoBehaviour {
	[Header("Sounds")]
	public AudioSource sndNewGameStart;
	public AudioSource sndPlayerBuzzer;
	public AudioSource sndPlayerAddScore;
	public AudioSource sndPlayerOpenHatch;
	public AudioSource sndPlayerApplauseShort;
	public AudioSource sndPlayerApplauseLong;

	public AudioSource sndPlayerApplauseLoop;
	public AudioSource sndReRollWord;
	public AudioSource sndPlayerVictory;
	public AudioSource sndClearScene;
	public AudioSource sndCurtainDown;
	public AudioSource sndCurtainUp;
	public AudioSource sndAnswerCorrect;
	public AudioSource sndAnswerIncorrect;
	public AudioSource sndDrumroll;
	public AudioSource sndDrumHit;
	public AudioSource sndSwapMaster;
	public AudioSource sndSwapClock;
	public AudioSource sndHighlightCard;
	public AudioSource sndPickCard;
	public AudioSource sndTimeRunningOut;
	public AudioSource sndTimesOut;

	public AudioSource sndNewCards;
	public AudioSource sndNewCardsTutorial;
	public AudioSource sndPlayerJoined;
	public AudioSource sndPlayerLeave;
	public AudioSource sndFlipPlayer;

	public AudioSource sndStartGame;
	public AudioSource sndChangeBackdrop;
	public AudioSource sndHoverStartGame;
	public AudioSource sndFlip;
	public AudioSource sndInsertWordCard;
	public AudioSource sndReplaceName;
	public AudioSource sndTrashName;
	public AudioSource sndHoverLobby;
	public AudioSource sndPlaceVRCard;

	public AudioSource sndRaiseWordCardMachine;
	public AudioSource sndIdleWordCardMachine;

	public AudioSource sndMoveSofaHalves;
	public AudioSource sndMoveSofaActing;

	public AudioSource sndNotification01;
	public AudioSource sndChangeScenery;

	public AudioSource sndSnapSet;


	public AudioSource sndSnapRemove;
	public AudioSource victoryLoop;

	public AudioSource sndOpenDoorActing;
	public AudioSource sndCloseDoorActing;

	public AudioSource sndBrush;

	public AudioSource sndShowHints;

	public AudioSource sndMachineDown;

	public AudioSource sndNormalCardGet;
	public AudioSource sndGoldcardGet;
	public AudioSource sndTimesRunningOutSteam;
	public AudioSource sndSofaScreenShake;
	public AudioSource sndShowCard;
	public AudioSource sndFanfareScore;
	public AudioSource sndInterfaceClick;
	public AudioSource sndInterfaceCancel;
	public AudioSource sndInterfaceTwitter;
	public AudioSource sndInterfaceError;
	public AudioSource sndInterfaceErrorBtn;
	public AudioSource sndInterfaceSuccess;
	public AudioSource sndGalleryZoomIn;
	public AudioSource sndGalleryZoomOut;
	public AudioSource sndInterfaceMenuOpen;
	public AudioSource sndInterfaceMenuClose;
	public AudioSource sndCamera;
	public AudioSource sndCardBurn;
	public AudioSource sndMaskHover;
	public AudioSource sndMaskEquip;

	public AudioSource[] introsongs;
	public AudioSource[] sndPlayerReady;
	public AudioSource[] sndError;
	public AudioSource[] sndJoinMask;
	public AudioSource[] sndCardHolderHover;
	public AudioSource[] sndBreaktimeSuccess;
	public AudioSource[] sndBreaktimeWrong;

	[Header("Music")]
	public AudioSource[] musicAct;
	public AudioSource[] musicBreaktime;
	public AudioSource musicLobby;
	public AudioSource musicWordPick;
	public AudioSource musicGuess;
	public AudioSource musicVictory;
	public AudioSource musicIntermission;
	public AudioSource musicTimesRunningOut;
	public AudioMixerSnapshot snapAct;
	public AudioMixerSnapshot snapIntermission;
	public AudioMixerSnapshot snapBreaktime;
	public AudioMixerSnapshot snapGuess;
	public AudioMixerSnapshot snapVictory;
	public AudioMixerSnapshot snapLobby;
	public AudioMixerSnapshot snapWordPick;
	public AudioMixerSnapshot snapNoMusic;
	public AudioMixerSnapshot snapTimesOut;

	public AudioMixerGroup mixerSFX;

	/// <summary>
	/// Start sets this, so Instance is null until the component has started. A handler that starts
	/// later replaces the earlier one.
	/// </summary>
	private static scr_soundhandlerMP instance = null;


	public bool hasPlayedSong;
	private int currentMusicIndex;
	private bool isPlayingBreaktime;
	private bool musicIsMuted;
	/// <summary>
	/// Counts PauseCurrentActMusic calls. A running UnpauseCurrentActMusic fade stops once this no
	/// longer equals the value it captured.
	/// </summary>
	private int actMusicPauses;

	/// <summary>
	/// Sets the flag first, so the Play guards elsewhere skip music from now on. It then mutes the
	/// act, breaktime, lobby, word-pick, guess, victory and intermission sources. No method here
	/// clears the flag.
	/// </summary>
	public void MuteAllMusic() {
		musicIsMuted = true;

		for ( int i = 0; i < musicAct.Length; i++ ) {
			musicAct[i].mute = true;
		}

		for ( int i = 0; i < musicBreaktime.Length; i++ ) {
			musicBreaktime[i].mute = true;
		}

		musicWordPick.mute = true;
		musicLobby.mute = true;
		musicWordPick.mute = true;
		musicGuess.mute = true;
		musicVictory.mute = true;
		musicIntermission.mute = true;
	}

	void Start() {
		instance = this;
	}

	public static scr_soundhandlerMP Instance {
		get {
			return instance;
		}
	}

	/// <summary>
	/// Started by name so that StartActing can stop it with StopCoroutine("EnterLobby"), which only
	/// reaches coroutines started from a string. Lobby music begins after 0.2 s.
	/// </summary>
	public void NewGame() {
		StartCoroutine( "EnterLobby", 0.2f );
	}

	public void NewRound( float musicDelay = 0f ) {
		sndCurtainUp.Play ();
	}

	public void StartActing() {
		musicLobby.Stop ();
		sndNewGameStart.Play();
		musicLobby.volume = 0;
		StartCoroutine( FadeOutMusic( musicLobby ) );
		// Stopping EnterLobby keeps its fade-in loop from raising the lobby volume again after
		// this method set it to 0.
		StopCoroutine("EnterLobby");
	}

	//Music is handled in the studio
	public void StartStudioMusic() {
		if (musicIsMuted) {
			return;
		}
			
		musicAct[0].volume = 1;
		musicAct[0].pitch = 1;
		musicAct[0].Play();
		snapAct.TransitionTo (0.75f);
	}

	/// <summary>
	/// Always switches to track 0 after stopping the current one, and starts it behind a 2500 Hz
	/// high-pass filter that RemoveAudioFilter later lowers. Only a call made while hasPlayedSong
	/// is false waits 2.25 s before playing. The act snapshot is entered even when music is muted.
	/// </summary>
	public void ChangeTrack() {
		if (!musicIsMuted) {
			int oldIndex = currentMusicIndex;
			musicAct [currentMusicIndex].Stop ();
			currentMusicIndex = 0;
			musicAct [currentMusicIndex].GetComponent<AudioHighPassFilter> ().cutoffFrequency = 2500;
			musicAct [currentMusicIndex].volume = 1;
			musicAct [currentMusicIndex].pitch = 1;
			if (!hasPlayedSong) {
				musicAct [currentMusicIndex].PlayDelayed (2.25f);
			} else {
				musicAct [currentMusicIndex].Play ();
			}
			hasPlayedSong = true;
		}

		snapAct.TransitionTo (0.75f);
	}

	/// <summary>
	/// AudioSource volume is clamped to 0–1, so subtracting 2 empties it in one step. Starting from
	/// 1, the loop ends after a single 0.05 s wait.
	/// </summary>
	IEnumerator FadeOutMusic( AudioSource music ) {
		while( music.volume > 0.1f ) {
			yield return new WaitForSeconds( 0.05f );
			music.volume -= 2.0f;
		}
		music.volume = 0;
	}

	/// <summary>
	/// Lowers the cutoff by 100 Hz every 0.03 s while it is above 200. From 2500 it takes 23 steps,
	/// about 0.7 s, to reach 200, and then the cutoff is set to 0.
	/// </summary>
	public IEnumerator RemoveAudioFilter() {
		var highPF = musicAct [currentMusicIndex].GetComponent<AudioHighPassFilter> ();
		while( highPF.cutoffFrequency > 200 ) {
			yield return new WaitForSeconds( 0.03f );
			highPF.cutoffFrequency -= 100;
		}
		highPF.cutoffFrequency = 0;
	}

	public void HighLightCard() {
		// A random pitch between 0.9 and 1.1 varies each repeated highlight.
		sndHighlightCard.pitch = Random.Range( 0.9f, 1.1f );
		sndHighlightCard.Play();
	}

	public void Buzzer() {
		sndPlayerBuzzer.Play();
	}

	/// <summary>
	/// All delays count from this call. The answer sound plays at once, while the mixer moves to
	/// the no-music snapshot over 0.5 s.
	/// </summary>
	public void Correct(float scoreDelay, float curtainTime, float applauseDelay = 0f) {
		sndAnswerCorrect.Play();
		sndPlayerApplauseLong.PlayDelayed(applauseDelay);
		snapNoMusic.TransitionTo( 0.5f );
		sndPlayerAddScore.PlayDelayed(scoreDelay);
		sndCurtainDown.PlayDelayed(curtainTime);
	}

	/// <summary>
	/// Shifts everything by 0.75 s. With scoreDelay 1, the correct sound starts at 0.75 s and the
	/// score sound at 1.75 s. This overload plays no applause and no curtain.
	/// </summary>
	public void Correct(float scoreDelay ) {
		sndAnswerCorrect.PlayDelayed(0.75f);
		snapNoMusic.TransitionTo( 0.5f );
		sndPlayerAddScore.PlayDelayed(scoreDelay+0.75f);
	}

	public void PauseCurrentActMusic() {
		AudioSource music = musicAct[currentMusicIndex];
		// Raising the counter cancels any fade-in still running from UnpauseCurrentActMusic.
		actMusicPauses++;
		music.volume = 0;
		music.Pause ();
	}

	/// <summary>
	/// Resumes the current act track if it has stopped and music isn't muted. It then raises the
	/// volume by 0.03 every 0.05 s, so going from 0 to 1 takes 34 steps, about 1.7 s, unless a
	/// pause arrives in the meantime.
	/// </summary>
	public IEnumerator UnpauseCurrentActMusic() {
		AudioSource music = musicAct[currentMusicIndex];
		int pauses = actMusicPauses;
		if (!music.isPlaying && !musicIsMuted) {
			music.Play ();
		}
		music.volume = 0;
		while (music.volume < 1.0f && pauses == actMusicPauses) {
			yield return new WaitForSeconds( 0.05f );
			music.volume += 0.03f;
		}
	}

	public void NoMusic() {
		snapNoMusic.TransitionTo( 1.5f );
	}

	public void WordPick() {
		snapWordPick.TransitionTo( 1.5f );
	}

	public void Intermission() {
		// Stops and silences every act track before the intermission music, which only starts when
		// music isn't muted.
		MuteAllActingMusic();
		snapIntermission.TransitionTo( 1.5f );
		musicIntermission.volume = 1;
		if (!musicIsMuted) {
			musicIntermission.Play();
		}
	}

	public void BreaktimeStart() {
		snapBreaktime.TransitionTo(1.0f);

		// Only the first call picks a random breaktime track. The flag is set even when music is
		// muted, and nothing here clears it, so later calls only move to the breaktime snapshot.
		if (!isPlayingBreaktime && !musicIsMuted) {
			int breaktimeIndex = Random.Range( 0, musicBreaktime.Length );
			musicBreaktime [breaktimeIndex].Play();
		}
		isPlayingBreaktime = true;

	}

	public void BreaktimeSuccess() {
		// The int overload of Random.Range excludes its upper bound, so any index from 0 to Length
		// − 1 can be picked.
		int randomSoundIndex = Random.Range (0, sndBreaktimeSuccess.Length);
		sndBreaktimeSuccess [randomSoundIndex].Play ();
	}

	public void BreaktimeWrong() {
		int randomSoundIndex = Random.Range (0, sndBreaktimeWrong.Length);
		sndBreaktimeWrong [randomSoundIndex].Play ();
	}

	/// <summary>
	/// Maps the mask type to a join sound, and an empty or unknown type gives 0. An index beyond
	/// sndJoinMask, such as Tiger's 7 when there are six sounds, falls back to sound 0. The chosen
	/// source is moved to the player's position and played at a pitch between 0.9 and 1.1.
	/// </summary>
	public void PlayerHasJoined(scr_animatedAvatar player) {
		int playerIndex = 0;
		switch ( player.maskType ) {
		case "":
			playerIndex = 0;
			break;
		case "Wizard":
			playerIndex = 1;
			break;
		case "Bird":
			playerIndex = 2;
			break;
		case "Robot":
			playerIndex = 3;
			break;
		case "Skeleton":
			playerIndex = 4;
			break;
		case "Witch":
			playerIndex = 1;
			break;
		case "Ghost":
			playerIndex = 6;
			break;
		case "Tiger":
			playerIndex = 7;
			break;
		}
			

		if (playerIndex >= sndJoinMask.Length) {
			sndJoinMask [0].transform.position = player.transform.position;
			sndJoinMask [0].pitch = UnityEngine.Random.Range( 0.9f, 1.1f );
			sndJoinMask [0].Play ();
		}
		else {
			if( player != null ) {
				sndJoinMask [playerIndex].transform.position = player.transform.position;
			}
			sndJoinMask [playerIndex].pitch = UnityEngine.Random.Range( 0.9f, 1.1f );
			sndJoinMask [playerIndex].Play ();
		}
	}

	public void PlayerReady() {
		int randomSoundIndex = Random.Range (0, sndPlayerReady.Length);
		sndPlayerReady [randomSoundIndex].Play ();
	}

	/// <summary>
	/// Stops any playing intro song and the victory loop, then plays the intro chosen by mask type.
	/// An unknown type, or a null entry, gives intro 0. The victory loop starts 3.2 s later.
	/// </summary>
	private IEnumerator PlayVictoryMusic(scr_animatedAvatar player) {
		foreach (AudioSource song in introsongs) {
			if (song.isPlaying) {
				song.Stop ();
			}
		}
		victoryLoop.Stop ();
		int soundToPlay = 0;
		switch ( player.maskType ) {
		case "":
			soundToPlay = 0;
			break;
		case "Wizard":
			soundToPlay = 2;
			break;
		case "Bird":
			soundToPlay = 1;
			break;
		case "Robot":
			soundToPlay = 0;
			break;
		case "Skeleton":
			soundToPlay = 3;
			break;
		case "Witch":
			soundToPlay = 2;
			break;
		case "Ghost":
			soundToPlay = 3;
			break;
		case "Tiger":
			soundToPlay = 1;
			break;
		}

		if (introsongs [soundToPlay] != null) {
			introsongs [soundToPlay].Play ();
		} else {
			introsongs [0].Play ();
		}
		yield return new WaitForSeconds (3.2f);
		victoryLoop.Play();
	}

	/// <summary>
	/// Plays the curtain sound at once, moves to the lobby snapshot over musicDelay and starts the
	/// lobby music after that delay. It then raises the volume from 0 by deltaTime / 2 each frame
	/// until it reaches 0.8, which takes about 1.6 s.
	/// </summary>
	private IEnumerator EnterLobby( float musicDelay ) {
		musicLobby.volume = 0;
		sndCurtainUp.Play ();
		snapLobby.TransitionTo( musicDelay ); 
		if (!musicIsMuted) {
			musicLobby.PlayDelayed (musicDelay);
		}
		yield return new WaitForSeconds( musicDelay );
		while (musicLobby.volume < 0.8f) {
			musicLobby.volume += Time.deltaTime / 2.0f;
			yield return null;
		}
	}

	/// <summary>
	/// Waits delay seconds, then plays the flip sound at a random pitch between 0.9 and 1.1.
	/// </summary>
	public IEnumerator StartButtonPopUp(float delay) { 
		yield return new WaitForSeconds( delay );
		sndFlip.pitch = Random.Range( 0.9f, 1.1f );
		sndFlip.Play(); 
	}

	public void IntermissionFinish() {
		sndDrumroll.Stop();
		sndDrumHit.Play();
		sndPlayerApplauseLong.PlayDelayed(0.5f);
	}

	/// <summary>
	/// Timeline from the call: the drumroll stops and the drum hit plays at once, the clock at 0.4
	/// s, the applause at 0.5 s and the swap sound at 2.4 s.
	/// </summary>
	public void SwapMaster() {
		sndSwapClock.PlayDelayed(0.4f);
		IntermissionFinish();
		sndSwapMaster.PlayDelayed(2.4f);
	}

	/// <summary>
	/// The music starts at half the snapshot time. With musicDelay 2, the snapshot takes 2 s and
	/// the victory music begins at 1 s. The applause loop starts at once.
	/// </summary>
	public void Victory(float fanfareDelay, float musicDelay) {
		sndPlayerVictory.PlayDelayed(fanfareDelay);
		sndPlayerApplauseLoop.PlayDelayed(0);
		snapVictory.TransitionTo( musicDelay );
		if( !musicIsMuted )
			musicVictory.PlayDelayed( musicDelay * 0.5f );
	}

	public void ReRoll() {
		sndReRollWord.Play();
	}

	public void ClearScene() {
		sndClearScene.Play();
	}

	/// <summary>
	/// The curtain goes down now and back up after curtainUpDelay, while the music fades out over 1
	/// s.
	/// </summary>
	public void SkipWord(float curtainUpDelay) {
		sndCurtainDown.Play();
		snapNoMusic.TransitionTo( 1.0f );
		sndCurtainUp.PlayDelayed( curtainUpDelay );
	}

	public void InCorrect() {
		snapNoMusic.TransitionTo( 0.25f );
		sndAnswerIncorrect.Play();
	}

	public void ResumeRound() {
		snapAct.TransitionTo( 0.5f );
	}

	/// <summary>
	/// Stops every act track and sets its volume to 0, but leaves mute and musicIsMuted as they
	/// are, so later act calls can play these tracks again.
	/// </summary>
	public void MuteAllActingMusic() {
		foreach (AudioSource music in musicAct) {
			music.Stop ();
			music.volume = 0;
		}
	}

	/// <summary>
	/// After 0.1 s, raises the volume by deltaTime / fadeinRate each frame until it reaches 0.8,
	/// then jumps to 1. With fadeinRate 2 this takes about 1.6 s.
	/// </summary>
	private IEnumerator FadeInMusic( AudioSource music, float fadeinRate ) {
		yield return new WaitForSeconds( 0.1f );
		while( music.volume < 0.8f ) {
			music.volume += Time.deltaTime / fadeinRate;
			yield return null;
		}
		music.volume = 1;
	}

	public void TimeRunningOut() {
		snapTimesOut.TransitionTo( 0.3f );
	}

	public void PlayRandomPitch( float min, float max, AudioSource snd ) {
		// The float overload of Random.Range can return min or max itself.
		snd.pitch = Random.Range( min, max );
		snd.Play ();
	}

	public void PlayInterfaceClick() {
		sndInterfaceClick.Play ();
	}

	public void PlayInterfaceMenuOpen() {
		sndInterfaceMenuOpen.Play ();
	}

	public void PlayInterfaceMenuClose() {
		sndInterfaceMenuClose.Play ();
	}
}
