/*
 * Plays UI sound effects through one required AudioSource, stopping whatever it was playing before
 * each new clip so only one UI sound is heard at a time.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class UIAudioManager : MonoBehaviour {

	public static UIAudioManager instance = null;
	AudioSource audiosource;
	public AudioClip clickVoice;
	public AudioClip gearOKVoice;

	void Awake()
	{
		instance = this;
		audiosource = GetComponent<AudioSource> ();
	}

	public void playClickVoice ()
	{
		audiosource.Stop ();
		audiosource.PlayOneShot(clickVoice);
	}

	public void playGearOKVoice ()
	{
		audiosource.Stop ();
		audiosource.PlayOneShot(gearOKVoice);
	}

	public void playOneClip (AudioClip clip)
	{
		audiosource.Stop ();
		audiosource.PlayOneShot(clip);
	}

	public void stopPlay ()
	{
		audiosource.Stop ();
	}

	public bool getIsPlaying ()
	{
		return audiosource.isPlaying;
	}
}
