/*
 * setup must run before getClip, since the lookup starts empty and Unity does not save
 * dictionaries. A repeated clip name keeps the last clip, and an unknown name gives null.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundDataList : ScriptableObject
{
    public AudioClip[] clipList = new AudioClip[0];

    private Dictionary<string, AudioClip> clipDic = new Dictionary<string, AudioClip>();

    public void setup()
    {
        clipDic.Clear();
        foreach (AudioClip clip in clipList)
        {
            clipDic[clip.name] = clip;
        }
    }

    public AudioClip getClip(string name)
    {
        AudioClip clip;
        clipDic.TryGetValue(name, out clip);
        return clip;
    }
}
