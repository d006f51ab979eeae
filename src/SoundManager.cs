/*
 * Plays game audio from one singleton component. A looping main AudioSource carries background
 * music, picked either by the Music enum or by clip. Short effects go through a growing pool of
 * extra AudioSources added to the same GameObject. Awake builds the main source, registers the
 * instance and loads the clips from Resources, so Instance and the clips are null until it has
 * run. The playback methods check the Setting singleton first and do nothing when music or sound
 * effects are turned off.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour {
	/// <summary>
	/// Music.other marks a clip that is not one of the named tracks; PlayMusic(Music) returns at
	/// once for it.
	/// </summary>
	public enum Music {
		theme		= 0,
		dungeon		= 1,
		pumpkingarden = 2,
		battle		= 3,
		battleboss	= 4,
		other		= 5,
	}
	
	private static SoundManager _instance;
	public static SoundManager Instance {
		get { return _instance; }
	}

	private AudioSource _audio;
	private AudioClip _currentClip;
	public Music currentMusic = Music.other;
	/// <summary>
	/// Gates only PlayMusic(AudioClip); Disable clears it and Enable sets it again.
	/// </summary>
	private bool _isEnable = true;

	// ボタン・アラート
	private AudioClip _buttonTap;
	public AudioClip ButtonTap {
		get { return _buttonTap; }
	}

	private AudioClip _recover;
	public AudioClip Recover {
		get {
			return _recover;
		}
	}
	private AudioClip _revive;
	public AudioClip Revive {
		get {
			return _revive;
		}
	}

	AudioClip _levelup;
	public AudioClip Levelup {
		get { return _levelup; }
	}

	// BGM
	private AudioClip music_theme;
	private AudioClip music_dungeon;
	private AudioClip music_pumpkingarden;
	private AudioClip music_battle;
	private AudioClip music_battleboss;

	// SE
	private List<AudioSource> sources = new List<AudioSource>();
	public static float seVolume      = 1.0f;

	//リソースのロード
	private void Initialize() {
		_buttonTap = 
			Resources.Load("Sounds/SE/tap") as AudioClip;
		_recover = 
			Resources.Load("Sounds/SE/recover")	as AudioClip;
		_revive =
			Resources.Load("Sounds/SE/revive")	as AudioClip;
		_levelup =
			Resources.Load("Sounds/SE/levelup")	as AudioClip;


		music_theme =
			Resources.Load("Sounds/BGM/theme")	as AudioClip;
		music_dungeon =
			Resources.Load("Sounds/BGM/maze")	as AudioClip;
		music_pumpkingarden =
			Resources.Load("Sounds/BGM/pumpkin_garden")	as AudioClip;

		music_battle =
			Resources.Load("Sounds/BGM/battle")	as AudioClip;
		music_battleboss =
			Resources.Load("Sounds/BGM/boss_battle")	as AudioClip;
	}

	void Awake() {
		// The main source loops, so background music repeats until StopMusic or PauseMusic is
		// called.
		_audio = gameObject.AddComponent("AudioSource") as AudioSource;
		_audio.loop = true;
		_audio.playOnAwake = true;

		_instance = this;
		Initialize();
	}
	
	void Start() {
	}
	
	void Update() {
	}	
	
	/// <summary>
	/// 現在流しているSoundを停止する
	/// </summary>
	public void StopSound() {
	}

	/// <summary>
	/// 再生を有効化にする
	/// </summary>
	public void Enable() {
		_isEnable = true;
		if (_currentClip != null) {
		}
	}
	/// <summary>
	/// 再生を無効化にする
	/// </summary>
	public void Disable() {
		StopSound();
		_isEnable = false;
	}

	/// <summary>
	/// バックグラウンド・ミュージックのボリュームを変更する
	/// Changes the volume of Background Music
	/// </summary>
	/// <param name='newVolume'>
	/// ボリューム Volume
	/// </param>
	public void ChangeVolumeBackgroundMusic(float newVolume) {
		// With music turned off the call is dropped, so the new volume is not kept for when music
		// is enabled later.
		if(!Setting.Instance.MusicEnabled){
			return;
		}
		_audio.volume = newVolume;
	}

	/// <summary>
	/// ミュージックを再生する
	/// </summary>
	/// <param name='music'>
	/// Music.
	/// </param>
	public void PlayMusic(SoundManager.Music music) {
		Debug.Log("*** Play music: " + music.ToString());
		if (music == Music.other) return;
		// Switching tracks stops the current one first; asking for the track that is already
		// playing leaves it running instead of restarting it.
		if (currentMusic != music && IsPlayingBackgroundMusic) {
			StopMusic();
		}
		
		if (!IsPlayingBackgroundMusic) {
			switch (music) {
			case Music.theme:
				PlayMusic(music_theme);
				break;
			case Music.dungeon:
				PlayMusic(music_dungeon);
				break;
			
			case Music.pumpkingarden:
				PlayMusic(music_pumpkingarden);
				break;
					
			case Music.battle:
				PlayMusic(music_battle);
				break;
			case Music.battleboss:
				PlayMusic(music_battleboss);
				break;
			}
		}
		
		// The AudioClip overload sets currentMusic to other, so the enum value is stored here
		// afterwards; it is stored even when music is disabled and nothing started.
		currentMusic = music;
	}

	public void PlayMusic(AudioClip clip) {
		if(!Setting.Instance.MusicEnabled){
			return;
		}
		if (clip != null) {
			_currentClip = clip;
			if (_isEnable) {
				_audio.clip = clip;
				_audio.Play();
				currentMusic = Music.other;
			}
		}
	}

	/// <summary>
	/// Goes straight to PlayBackgroundMusic, which ignores _isEnable and leaves currentMusic
	/// unchanged.
	/// </summary>
	public void PlayDungeonMusic() {
		if (music_dungeon != null) {
			PlayBackgroundMusic(music_dungeon);
		}
	}
	
	public void PlayStateMusic() {
		if (music_theme != null) {
			PlayBackgroundMusic(music_theme);
		}
	}

	public void StopMusic() {
		// Exceptions from the main source are caught and dropped, so callers never see a failure
		// here.
		try{
			_audio.Stop();
		}
		catch (System.Exception){}
	}

	public void PauseMusic() {
		try{
			_audio.Pause();
		}
		catch (System.Exception){}
	}

	public void ResumeMusic()
	{
		if(!Setting.Instance.MusicEnabled){
			return;
		}
		
		try{
			_audio.Play();
		}
		catch (System.Exception){}
	}
	
	/// <summary>
	/// Reads only the main source, never the pooled effect sources.
	/// </summary>
	public bool IsPlayingBackgroundMusic{
		get{
			return _audio.isPlaying;
		}
	}
		
	private void PlayBackgroundMusic(AudioClip audioClip) {
		if(!Setting.Instance.MusicEnabled){
			return;
		}

		_audio.clip = audioClip;
		_audio.Play();
	}

	//--------------------------------------------------------------------------
	// SE 再生
	//------
	public AudioSource Play(string clip) {
		return Play(clip, "Sounds/SE/");
	}

	/// <summary>
	/// soundPath is joined to clipName as is, so it needs its trailing slash: "Sounds/SE/" + "tap"
	/// loads "Sounds/SE/tap". A missing clip yields null.
	/// </summary>
	public AudioSource Play(string clipName, string soundPath) {
		var audioClip = Resources.Load(soundPath+clipName) as AudioClip;
		if (audioClip != null) {
			return Play(audioClip);
		}
		// サウンドが無い場合はnull
		return null;
	}

	public AudioSource Play(AudioClip clip, bool loop, float volume) {
		return Play(clip, loop, false, volume);
	}
	

	/// <summary>
	/// overrideOption plays the effect even with sound effects turned off; returns the source used,
	/// or null when nothing plays.
	/// </summary>
	public AudioSource Play(AudioClip clip, bool loop=false, bool overrideOption=false, float volume=1.0f) {
		// サウンドエフェクト
		if(!Setting.Instance.SoundEffectEnabled && !overrideOption){
			return null;
		}
		
		if(clip == null){
			return null;
		}

		AudioSource source = null;
		// 再生に利用できるAudioSourceを探す
		foreach (var src in sources) {
			// Reuses the first idle pooled source; null entries, such as destroyed components, are
			// skipped.
			if (src != null && !src.isPlaying) {
				source = src;
				break;
			}
		}
		if (source == null) {
			// 無かったので新規生成
			source = gameObject.AddComponent<AudioSource>();
			source.playOnAwake = true;
			sources.Add(source);
		}

		Debug.Log("+++ Play clip:" + clip.name);
		source.clip = clip;
		source.volume = volume;
		source.Play();
		source.loop = loop;
		
		return source;
	}
}
