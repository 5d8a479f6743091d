/*
 * Runs a three-phase timed action. Each phase is scaled by speed, onPlay fires when playback
 * starts, and onActPhase gets the phase index as time crosses each phase's end. interrupt stops
 * playback without any callback.
 */
using UnityEngine;

public class ActTimer : SubModule {
    public const int COUNT = 3;
    public float[] timeArr = new float[COUNT];
    public float[] totalTimeArr = new float[COUNT];
    public float time;
    public float percent;

    public float speed = 1;

    public System.Action<int> onActPhase;
    public System.Action onPlay;

    private bool isPlaying;

    protected override void update() {
        if (!isPlaying) {
            return;
        }
        base.update();

        float lastTime = time;
        time += Time.deltaTime;
        percent = time / totalTimeArr[COUNT - 1];
        // Each end fires once, on the frame when time first reaches it, and several ends can fire
        // in one long frame.
        if (lastTime < totalTimeArr[0] && time >= totalTimeArr[0]) {
            _onActPhase(0);
        }
        if (lastTime < totalTimeArr[1] && time >= totalTimeArr[1]) {
            _onActPhase(1);
        }
        if (time >= totalTimeArr[2]) {
            isPlaying = false;
            _onActPhase(COUNT - 1);
        }
    }

    public void play(float[] _timeArr) {
        if (speed <= 0) {
            speed = 0.01f;
        }


        // Durations are divided by speed and summed into phase end times: [1, 2, 3] at speed 2
        // becomes ends of 0.5, 1.5 and 3 seconds.
        for (int i = 0; i < COUNT; i++) {
            timeArr[i] = _timeArr[i] / speed;
        }
        totalTimeArr[0] = timeArr[0];
        totalTimeArr[1] = timeArr[0] + timeArr[1];
        totalTimeArr[2] = timeArr[0] + timeArr[1] + timeArr[2];
        for (int i = 0; i < COUNT; i++) {
            // A phase with a zero end fires at once. If the final end is zero, the action finishes
            // without playing or calling onPlay.
            if (totalTimeArr[i] == 0) {
                _onActPhase(i);
                if (i == COUNT - 1) {
                    isPlaying = false;
                    return;
                }
            }
        }
        time = 0;
        percent = 0;
        isPlaying = true;
        if (onPlay != null) {
            onPlay();
        }
    }

    void _onActPhase(int i) {
        if (onActPhase != null) {
            onActPhase(i);
        }
    }

    public void interrupt() {
        time = 0;
        percent = 0;
        isPlaying = false;
    }

    public float getRemainTime() {
        return totalTimeArr[COUNT - 1] - time;
    }
}
