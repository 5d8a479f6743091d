/*
 * Request for SoundModule.play. volume and pitch are multipliers that default to 1, and random
 * pitch is on by default.
 */
using UnityEngine;

public class SoundRequest
{
	public string name;
	public Entity ent;
	public Vector2 pos;
	public float volume = 1;
	public float pitch = 1;
	public bool isLoop;
	public bool broadcast;
	public bool floatPitch = true;

	public SoundRequest()
	{
	}

	public SoundRequest(string name)
	{
		this.name = name;
	}
}
