/*
 * Spawns emotion bubbles over players and keeps them in a list so they can be cleared at game end.
 */
using UnityEngine;
using System.Collections.Generic;

public class EmotionUI : MyPanel {
    public EmotionPad emotionPad;
    private List<EmotionPad> emotionPads = new List<EmotionPad>();

    protected override void onGameEnd() {
        base.onGameEnd();
        for(int i = emotionPads.Count - 1; i >= 0; i--) {
            if (emotionPads[i]) {
                Destroy(emotionPads[i].gameObject);
            }
        }
        emotionPads.Clear();
    }

    public void showEmotion(Player p, byte index)
    {
        // Earlier bubbles for the same player start fading, and the bubble sound plays for each
        // such bubble, before the new one is added.
        for (int i = 0; i < emotionPads.Count; i++)
        {
            // Destroyed pads stay in the list and compare equal to null, so they are skipped.
            if (emotionPads[i] != null) {
                if (emotionPads[i].target == p)
                {
                    emotionPads[i].stopEmotion();
                    p.playSound("system_dialogueBubble_use");
                }
            }
        }
        // new one
        EmotionPad pad = Instantiate(emotionPad);
        pad.setParent(transform);
        pad.target = p;
        pad.setEmotion(index);
        emotionPads.Add(pad);
    }
}
