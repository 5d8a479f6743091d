using UnityEngine;

public class DelayAppear : MonoBehaviour {
    public GameObject target;
    public float delayTime;
    private float time;
    private bool lockUpdate;
    private void Awake() {
        if (target == null) {
            target = gameObject;
        }
        if (target == gameObject) {
            // an inactive object gets no Update: the invoke manager calls it each frame while this lives
            InvokeManager.invoke(this, Update, 0, float.Epsilon);
        }
        // The target is hidden straight away. Update shows it once the accumulated time reaches
        // delayTime. A delayTime of 0 or less shows it on the first update.
        target.SetActive(false);
        lockUpdate = false;
    }
    private void Update() {
        if (!lockUpdate) {
            time += Time.deltaTime;
            if (time >= delayTime) {
                target.SetActive(true);
                // Latches so the target is activated only once.
                lockUpdate = true;
            }
        }
    }
}
