/*
 * Plays sound clips by list index through a pool of AudioSources, reusing an idle one, and plays
 * only while the OnSound preference is zero; the first instance persists across scenes.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundController : MonoBehaviour
{

	public AudioSource AudioStartGame;
	public static SoundController Intance;
	public List<AudioClip> Clips;
	public List<AudioSource> AudioSources;

	// Use this for initialization

	void Awake ()
	{
		if (Intance == null) {
			Intance = this;
			DontDestroyOnLoad (gameObject);
		} else {
			Destroy (gameObject);
		}

		// A missing OnSound key reads as zero, so sound starts enabled.
		if(PlayerPrefs.GetInt("OnSound") == 0){
			AudioStartGame.Play ();
		}
	}

	public void PlayerSoundEffect(int id){
			
			if(PlayerPrefs.GetInt("OnSound") == 0){
			GetAudioSource (Clips [id]).Play ();
		}
	}

	private AudioSource GetAudioSource(AudioClip clip){
		for(int i = 0; i < AudioSources.Count; i++){
			if(!AudioSources[i].isPlaying){
				AudioSources [i].clip = clip;
				return AudioSources [i];
			}
		}
		// When every source is busy, a new one is added and kept in the pool.
		AudioSource a = gameObject.AddComponent<AudioSource> ();
		a.clip = clip;
		AudioSources.Add (a);
		return a;
	}
}
