/*
 * Plays sound effects through a pool of AudioSources on this GameObject and controls one
 * background music source. Awake sets both volumes from the player's sound and music flags and
 * adds 20 sources. Play reuses the first idle source or adds another, so the pool only grows.
 * SetMusicPitch and Update together glide the music pitch over 0.3 seconds.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : Singleton<AudioManager> 
{
	public AudioSource bgSource;
	List<AudioSource> srcPool = new List<AudioSource>();

	float _soundVolume = 1.0f;
	float _musicVolume = 1.0f;
	float dstPitch = 1.0f;
	float srcPitch = 1.0f;
	float bgmLerpTimer;

	public float soundVolume
	{
		get { return _soundVolume; }
		set 
		{
			this._soundVolume = value;
			for (int i = 0; i < srcPool.Count; ++i)
				srcPool [i].volume = _soundVolume;
		}
	}

	public float musicVolume
	{
		get { return _musicVolume; }
		set 
		{
			this._musicVolume = value;
			bgSource.volume = _musicVolume;
		}
	}

    void Awake()
	{
		// The setter runs before the pool is filled; sources added later get their volume from
		// Play.
		soundVolume = Singleton<PlayerData>.Inst.sound ? 1.0f : 0.0f;
		musicVolume = Singleton<PlayerData>.Inst.music ? 1.0f : 0.0f;
		for ( int i = 0; i < 20; ++i ) 
		{
			srcPool.Add( gameObject.AddComponent<AudioSource> () );
		}
	}
		
	public void RandomPlay(params AudioClip[] clips)
	{
		var randPitch = Random.Range (0.9f, 1.1f);
		// The int overload excludes the upper bound, so any clip index is valid, but the call
		// needs at least one clip.
		var randIndex = Random.Range (0, clips.Length);
		var clip = clips [randIndex];
		Play (clip, randPitch);
	}

	public void Play(AudioClip clip, float pitch = 1.0f)
	{
		if ( !Singleton<PlayerData>.Inst.sound ) return;
		AudioSource target = null;
		for ( int i = 0; i < srcPool.Count; ++i )
		{
			if ( srcPool[i].isPlaying == false ) 
			{
				target = srcPool [i];
				break;
			}
		}

		if ( target == null ) 
		{
			target = gameObject.AddComponent<AudioSource> ();
			srcPool.Add (target);
		}

		target.pitch = pitch;
		target.volume = soundVolume;
		target.clip = clip;
		target.Play ();
	}

	public void Update()
	{
		// Once the timer passes 0.3 s, Lerp clamps the value and the pitch stays at dstPitch.
		bgSource.pitch = Mathf.Lerp (srcPitch, dstPitch, bgmLerpTimer / 0.3f);
		bgmLerpTimer += Time.deltaTime;

		if ( !Singleton<PlayerData>.Inst.music )
		{
			if ( bgSource.isPlaying )
				bgSource.Stop ();
			return;
		}
	}

	public void StartMusic()
	{
		if ( Singleton<PlayerData>.Inst.music )
			bgSource.Play ();		
	}

	public void StopMusic()
	{
		bgSource.Stop ();
	}

	public void SetMusicPitch( float pitch )
	{
		// The glide starts from the previous target pitch, not from the pitch currently playing.
		srcPitch = dstPitch;
		dstPitch = pitch;
		bgmLerpTimer = 0;
	}
}
