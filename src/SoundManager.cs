/*
 * Persistent singleton for the level music, a background playlist and UI click, select and buy
 * sounds. PlaySongAtLevel loads a level's track from Resources for the first levelHasUnlock levels
 * and from a downloaded mp3 otherwise, and records which track is current. CheckOnTime compares
 * playback time against that track's timeline marks, and the mute state is kept in PlayerPrefs.
 */
using System.Timers;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class SoundManager : MonoBehaviour
{
    #region Variable

    private static SoundManager _instance;

    public static SoundManager instance
    {
        get { return _instance; }
    }

    public MusicDataSO musicData;

	/// <summary>
	/// 1-based index into musicData.musicDatas of the current track; CheckOnTime reads it.
	/// </summary>
	int levelData = 1;
	/// <summary>
	/// Levels up to this number ship in Resources/Music; later ones are read from files on disk.
	/// </summary>
	int levelHasUnlock = 3;
	private float musicLenght;
	[SerializeField]
	private SwitchSoundToggle _soundToggle;

	//button sound
	[SerializeField]
	private AudioSource _buttonClick;
	[SerializeField]
	private AudioSource selectSound;
	[SerializeField]
	private AudioSource buyingSound;
	
	//music
	[SerializeField]
	private AudioClip[] musicBgClips;

	//music backGround
	[SerializeField]
	private AudioSource music,musicBg;

	private float defaultPitch;
	#endregion

	private void Awake()
	{
		// A later copy destroys itself, so only the first one survives scene loads.
		if ( instance )
		{
			Destroy ( gameObject );
			return;
		}
		_instance = this;
		DontDestroyOnLoad ( gameObject );
	}

	private void Start()
	{
		// 0, which is also what a missing key gives, means sound on.
		if (PlayerPrefs.GetInt (StringClass.MUTED_GAME) == 0) {
			_soundToggle.SetToggleActive (true);
		} else {
			_soundToggle.SetToggleActive (false);
		}
		AddSoundToButtonAndToggle ();

		defaultPitch = music.pitch;
		
		PlayBgMusic ();
	}
	
	public void PlayNextSong()
	{
		StopBgMusic ();

		// With no clip yet, loads and plays level 1 and keeps the background music stopped.
		if ( music.clip == null ) {
			PlaySongAtLevel(1,true);
			
			return;
		}
		
		// Restarts the current clip from 0.
		music.Stop();
		music.time = 0;
		music.Play ();
		print("musicTime "+music.time);
	}

	void RepeatSong()
	{
		// Loop the song
		if (music.clip != null)
		{
			music.Play ();
			// Cancelling first keeps only one pending call, and rescheduling after the clip length
			// keeps the song looping.
			CancelInvoke ("RepeatSong");
			Invoke("RepeatSong", music.clip.length);
		}
	}

	/// <summary>
	/// Levels are 1-based; one past the list picks a random track, which the on-time check and a
	/// disk load then use, but still uses that level number for the unlock check.
	/// </summary>
	public string PlaySongAtLevel(int level,bool playFinishedLoad = false)
	{
		levelData = level;
		if (level <= musicData.musicDatas.Count) {
			
			// level-1 because levels are 1-based.
			string fileName = musicData.musicDatas [level-1].fileName;
			if (level <= levelHasUnlock) {				
				AudioClip clip = Resources.Load("Music/" + fileName) as AudioClip;
				// A missing resource leaves the previous clip in place.
				if (clip != null)
				{
					music.clip = clip;
					musicLenght = music.clip.length;
					music.pitch = 1;
					if(playFinishedLoad){
						music.Play ();
					}
				}
			} else {
				StartCoroutine (IEPlaySongAtLevel (level,playFinishedLoad));
			}			
			
			return fileName;
		}  else {
			
			// Random.Range with ints excludes the max, so adding 1 gives a level from 1 to Count.
			int index = UnityEngine.Random.Range (0, musicData.musicDatas.Count)+1;
			levelData = index;
			string fileName = musicData.musicDatas [index-1].fileName;
			if (level <= levelHasUnlock) {
				music.clip = Resources.Load("Music/" + fileName) as AudioClip;
				musicLenght = music.clip.length;
				music.pitch = 1;
			}else {
				StartCoroutine (IEPlaySongAtLevel (index,playFinishedLoad));				
			}
			return fileName;
		}
	}

	IEnumerator IEPlaySongAtLevel(int level,bool playFinishedLoad)
	{
		string fileName = musicData.musicDatas [level-1].fileName;
		string path = MenuScene.GetCurrentPath ();
		string url = "file://"+path + fileName+".mp3";
		
		print("url "+url);
		WWW www = new WWW (url);
		yield return www;	
		if (string.IsNullOrEmpty (www.error)) {
			// Not 3D and streamed, decoded as MPEG.
			AudioClip serverClip = www.GetAudioClip (false, true, AudioType.MPEG);
			
			music.clip = serverClip;
			musicLenght = serverClip.length;
			music.pitch = 1;
			if(playFinishedLoad){
				music.Play ();
			}
			
		} else {
			// On a load error the previous clip stays.
			print ("play song "+www.error);
		}
	}

	public bool CheckMusicHasDownloaded(int level)
	{
		// Past the list gives false, built-in levels true, and later levels depend on a key such
		// as hasDownload_5.
		if (level > musicData.musicDatas.Count) {
			return false;
		} else if( level <= levelHasUnlock) {
			return true;
		}

		return PlayerPrefs.HasKey (StringClass.HAS_DOWNLOAD + level);
	}

	public void StopMusic ()
	{
		CancelInvoke ("RepeatSong");
		music.Stop ();
	}
	
	public void PauseMusic ()
	{
		music.Pause ();
	}

	public void OnIncreaseSpeed(float value)
	{
		// Multiplies cumulatively: two calls with 1.1 give 1.21, until PlaySongAtLevel sets pitch
		// back to 1.
		music.pitch = music.pitch * value;
	}
	
	public float GetMusicLenght()
	{
		return musicLenght;
	}
	
	public void PlayMusicAt (float _timeLine)
	{
		music.time = _timeLine;
		music.Play ();
		LogCurrentTime ();
	}

	public void RemuseMusic ()
	{
		music.Play ();
	}

	public void PlayBgMusic ()
	{
		// Stops level music so only one track plays.
		StopMusic ();
		musicBg.clip = musicBgClips[UnityEngine.Random.Range(0, musicBgClips.Length)];
		musicBg.Play ();

		CancelInvoke ("PlayBgMusic");
		// Re-invoking after the clip's length picks a new random clip, so the background keeps
		// cycling.
		Invoke("PlayBgMusic", musicBg.clip.length);
	}

	public void StopBgMusic ()
	{
		musicBg.Stop ();
		CancelInvoke ("PlayBgMusic");
	}

	#region Toggle

	public void AddSoundToButtonAndToggle()
	{
		StartCoroutine (IEAddSoundToButtonAndToggle ());
	}

	IEnumerator IEAddSoundToButtonAndToggle()
	{
		// Waiting for the end of the frame lets objects set up this frame be found; only buttons
		// and toggles present then get the click sound.
		yield return new WaitForEndOfFrame ();
		foreach (Button button in FindObjectsOfType<Button> ())
			button.onClick.AddListener (ButtonSound);
		foreach (Toggle toggle in FindObjectsOfType<Toggle> ())
			toggle.onValueChanged.AddListener (ToggleSound);
	}
	
	public void Mute()
	{
		// AudioListener.volume is global, so this silences every source.
		AudioListener.volume = 0;
		PlayerPrefs.SetInt (StringClass.MUTED_GAME, 1);
	}

	public void UnMute()
	{
		AudioListener.volume = 1;
		PlayerPrefs.SetInt (StringClass.MUTED_GAME, 0);
	}

	void ButtonSound()
	{
		_buttonClick.Play ();
	}

	void ToggleSound(bool isOn)
	{
		_buttonClick.Play ();
	}
	#endregion

	public void PlayBuyingSound()
	{
		buyingSound.Play ();
	}

	public void PlaySelectSound()
	{
		selectSound.Play ();
	}

	public void LogCurrentTime()
	{
		print("LogCurrentTime "+ music.time);
	}
	
	/// <summary>
	/// Returns 0 if playback is within 0.1 s of any mark, -1 if the nearest mark is still ahead,
	/// and 1 if it has passed. At time 5.0 with marks 4.0 and 5.3, the gaps are 1.0 and 0.3; 5.3 is
	/// nearest and ahead, so -1. With no marks the result is 1.
	/// </summary>
	public int CheckOnTime ()
	{
		// Uses the track of the last PlaySongAtLevel call.
		List<MusicTimeLine> musicTimes = musicData.musicDatas [levelData-1].musicTimeLines;
		bool isFinished = false;
		float minTimeLineLost = 9999;
		bool isSlow=false;
		for (int i = 0; i < musicTimes.Count; i++) {
			float timeLineLost = music.time-musicTimes [i].timeline;
			bool slow = false;
			if(timeLineLost<0)
				slow=true;

			timeLineLost = Mathf.Abs(timeLineLost);
			if (timeLineLost < 0.1f) {
				isFinished = true;
				break;
			} else {
				if(minTimeLineLost>timeLineLost)
				{
					minTimeLineLost = timeLineLost;
					isSlow = slow;
				}
			}
		}

		if (!isFinished) {
			print ("Sai nhac..........."+minTimeLineLost+(isSlow?" slow":""));
		}
		if (isFinished) {
			return 0;
		} else {
			if(isSlow)
				return -1;
			return 1;
		}
	}

    public AudioSource GetMusic()
    {
        return music;
    }
}
