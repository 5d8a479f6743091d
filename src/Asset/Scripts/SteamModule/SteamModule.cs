/*
 * Base class for Steam modules: empty setup and update hooks, plus warning logging.
 */
using UnityEngine;

public class SteamModule {
    public bool isWork;

    public virtual void setup() {
    }

    public virtual void update() {
    }

    protected void warning(string msg) {
        Debug.LogWarning(msg);
    }
}
