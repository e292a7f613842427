/*
 * Both switches count as on unless the stored value is exactly "0", so a missing key means on.
 * Awake registers the one instance and applies both switches to their sources, and the static
 * enableMusic setter reaches the music source through instance, so it needs Awake to have run.
 */
using UnityEngine;

/// <summary>
/// Plays the named sound effects and mutes the music; both switches are kept in PlayerPrefs.
/// </summary>
public class SoundControl : MonoBehaviour
{
	public static SoundControl instance;

	public string coinSound = "coin";
	public string expSound = "exp";
	public AudioClip[] sounds = new AudioClip[0];
	public AudioSource effects;
	public AudioSource music;

	public bool enableSounds
	{
		get { return PlayerPrefs.GetString("sounds") != "0"; }
		set
		{
			PlayerPrefs.SetString("sounds", value ? "1" : "0");
			effects.mute = !value;
		}
	}

	public static bool enableMusic
	{
		get { return PlayerPrefs.GetString("music") != "0"; }
		set
		{
			PlayerPrefs.SetString("music", value ? "1" : "0");
			instance.music.mute = !value;
		}
	}

	void Awake()
	{
		instance = this;
		effects.mute = !enableSounds;
		music.mute = !enableMusic;
	}

	public void PlaySound(string pName)
	{
		if (!enableSounds)
		{
			return;
		}
		foreach (AudioClip clip in sounds)
		{
			// The first clip with a matching name plays, and an unknown name plays nothing.
			if (clip.name == pName)
			{
				effects.PlayOneShot(clip);
				return;
			}
		}
	}
}
