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
        target.SetActive(false);
        lockUpdate = false;
    }
    private void Update() {
        if (!lockUpdate) {
            time += Time.deltaTime;
            if (time >= delayTime) {
                target.SetActive(true);
                lockUpdate = true;
            }
        }
    }
}
