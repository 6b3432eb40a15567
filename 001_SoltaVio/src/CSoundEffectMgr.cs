/*
 * Plays one-shot or looping sound effects through a single AudioSource, looking clips up by
 * eEffectSound key in a table filled in the inspector. Each play call sets the clip, stops the
 * current sound and any pending start, and starts playback after a 0.1 s coroutine delay, so a
 * newer request cancels an older pending one. Volume is stored in PlayerPrefs under "volume"
 * (default 1) and reapplied at Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class CSoundEffectMgr : MonoSingleton<CSoundEffectMgr> {

	private AudioSource _audioSource;
	public SoundEffectSet[] _soundEffectSet;

	[System.Serializable]
	public class SoundEffectSet
	{
		public eEffectSound _soundName;
		public AudioClip _audioClip;
	}

	private Dictionary<eEffectSound, AudioClip> _effectSoundDic = new Dictionary<eEffectSound, AudioClip>();

	void Awake()
	{
		_audioSource = GetComponent<AudioSource> ();

		if (_audioSource == null) 
		{
			_audioSource = this.gameObject.AddComponent<AudioSource> (); 
			_audioSource.playOnAwake = false;
		}

		if (_effectSoundDic == null)
			_effectSoundDic = new Dictionary<eEffectSound, AudioClip> ();

		// A later entry with the same key replaces the earlier clip.
		for(int i=0;i<_soundEffectSet.Length;++i)
		{
			if (_effectSoundDic.ContainsKey (_soundEffectSet [i]._soundName)) 
			{
				_effectSoundDic [_soundEffectSet [i]._soundName] = _soundEffectSet [i]._audioClip;
			} 
			else 
			{
				_effectSoundDic.Add (_soundEffectSet [i]._soundName, _soundEffectSet [i]._audioClip);
			}
		}

		// The init flag applies the saved volume without writing it back.
		SetSoundVolume (GetSoundVolume(), true);
	}

	IEnumerator WaitAudio()
	{
		yield return new WaitForSeconds (0.1f);
		_audioSource.Play ();
	}

	public void PlayEffectSound(eEffectSound effectSound)
	{
		_audioSource.loop = false;
		// A key missing from the table throws KeyNotFoundException.
		_audioSource.clip = _effectSoundDic [effectSound];

		StopEffectSound ();
		StartCoroutine("WaitAudio");
	}

	public void PlayStopEffectSound(eEffectSound effectSound)
	{
		_audioSource.loop = false;
		_audioSource.clip = _effectSoundDic [effectSound];

		StopEffectSound ();
		StartCoroutine("WaitAudio");
	}

	public void PlayEffectSoundLoop(eEffectSound effectSound)
	{
		_audioSource.loop = true;
		_audioSource.clip = _effectSoundDic [effectSound];

		StopEffectSound ();
		StartCoroutine("WaitAudio");
	}

	public void StopEffectSound()
	{
		StopCoroutine ("WaitAudio");
		_audioSource.Stop ();
	}

	public void SetSoundVolume(float value, bool isInit = false)
	{
		// Lets the volume be set even when no source has been found yet.
		if (_audioSource == null)
		{
			_audioSource = GetComponent<AudioSource> (); 

			if (_audioSource == null)
			{
				_audioSource = this.gameObject.AddComponent<AudioSource> (); 
				_audioSource.playOnAwake = false;
			}
		}

		_audioSource.volume = value;

		if (!isInit)
			PlayerPrefs.SetFloat ("volume", value);
	}

	/// <summary>
	/// Muting sets volume 0 without saving it, so unmuting restores the stored volume.
	/// </summary>
	public void SetSoundMute(bool isMute)
	{
		if (isMute)
		{
			_audioSource.volume = 0.0f;
		}
		else 
		{
			_audioSource.volume = GetSoundVolume ();
		}
	}

	public float GetSoundVolume()
	{
		return PlayerPrefs.GetFloat ("volume", 1.0f);
	}

}
