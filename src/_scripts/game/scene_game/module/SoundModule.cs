/*
 * Plays music on one looping source and one-shots on a second, both on this object. Looping
 * requests add a fresh source to the entity or module, and each creature gets one looping walk
 * source kept in walkSourceDic. Volumes load from save at start and are written back only by
 * saveVolume. Clips are looked up by name in data.soundDataList.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundModule : ModuleBase
{
	private AudioSource musicSource;
	private AudioSource soundSource;
	private Dictionary<Creature, AudioSource> walkSourceDic = new Dictionary<Creature, AudioSource>();
	private float _musicVolume = 1;
	private float _soundVolume = 1;

	public float musicVolume
	{
		get
		{
			return _musicVolume;
		}
		set
		{
			_musicVolume = value;
			// Writes the source directly, so it must not be set before awake creates it.
			musicSource.volume = value;
		}
	}

	public float soundVolume
	{
		get
		{
			return _soundVolume;
		}
		set
		{
			_soundVolume = value;
			soundSource.volume = value;
		}
	}

	protected override void awake()
	{
		base.awake();
		musicSource = gameObject.AddComponent<AudioSource>();
		musicSource.loop = true;
		soundSource = gameObject.AddComponent<AudioSource>();
	}

	protected override void start()
	{
		base.start();
		musicVolume = save.read("musicVolume", 1f);
		soundVolume = save.read("soundVolume", 1f);
	}

	public void saveVolume()
	{
		save.write("musicVolume", musicVolume);
		save.write("soundVolume", soundVolume);
	}

	public void playMusic(string name, float pitch = 1)
	{
		musicSource.clip = data.soundDataList.getClip(name);
		musicSource.pitch = pitch;
		musicSource.Play();
	}

	public void stopMusic()
	{
		musicSource.Stop();
	}

	public void play(SoundRequest req)
	{
		AudioClip clip = data.soundDataList.getClip(req.name);
		if (clip == null)
		{
			return;
		}
		// With floatPitch, a pitch of 1 becomes a random value from 0.9 to 1.1.
		float pitch = req.floatPitch ? req.pitch * Random.Range(0.9f, 1.1f) : req.pitch;
		if (req.isLoop)
		{
			// The new source is not tracked here, and its volume uses soundVolume at creation
			// only.
			AudioSource source = (req.ent ? req.ent.gameObject : gameObject).AddComponent<AudioSource>();
			source.clip = clip;
			source.loop = true;
			source.volume = req.volume * soundVolume;
			source.pitch = pitch;
			source.Play();
		}
		else
		{
			// Pitch is shared by every one-shot still playing on this source.
			soundSource.pitch = pitch;
			soundSource.PlayOneShot(clip, req.volume);
		}
	}

	public void playWalkSound(Creature crt, string soundName, float pitch)
	{
		AudioSource source;
		if (!walkSourceDic.TryGetValue(crt, out source))
		{
			source = crt.gameObject.AddComponent<AudioSource>();
			source.loop = true;
			walkSourceDic.Add(crt, source);
		}
		AudioClip clip = data.soundDataList.getClip(soundName);
		source.volume = soundVolume;
		source.pitch = pitch;
		// The clip restarts only when it changes, so repeated calls keep it running while updating
		// volume and pitch.
		if (source.clip != clip)
		{
			source.clip = clip;
			source.Play();
		}
	}

	public void stopWalkSound(Creature crt)
	{
		AudioSource source;
		if (walkSourceDic.TryGetValue(crt, out source))
		{
			walkSourceDic.Remove(crt);
			if (source)
			{
				source.Stop();
				Destroy(source);
			}
		}
	}
}
