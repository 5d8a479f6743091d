/*
 * Unity entry point that keeps the application object alive across scene loads, forwards Awake,
 * Start, Update and OnGUI to MyApp, and routes Unity log messages to its modules.
 */
using UnityEngine;

// 應用程式的 behaviour
public class MyAppBehaviour : MonoBehaviour {
    public MyApp myApp;
    public NetManager net;

    void Awake()
    {
        // Keeps this object, and the modules MyApp attaches to it, alive when start loads the
        // lobby scene.
        DontDestroyOnLoad(gameObject);
        Application.targetFrameRate = 75;
        // The instance must exist and know this behaviour before awake, which reads net and
        // gameObject from it.
        MyApp.setupInstance();
        myApp = MyApp.instance;
        myApp.setBehaviour(this);
        myApp.awake();
    }

	void Start () {
        myApp.start();
    }

    void Update () {
        myApp.update();
	}

    void OnEnable()
    {
        Application.logMessageReceived += handleLog;
    }


    void handleLog(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Error)
        {
            // Error messages ending with any of these identifiers go to the lobby module instead
            // of the debug handler; every other message reaches debugModule.
            if (condition.EndsWith("ID_NAT_CONNECTION_TO_TARGET_LOST") ||
                condition.EndsWith("ID_NAT_TARGET_NOT_CONNECTED") ||
                condition.EndsWith("ID_CONNECTION_ATTEMPT_FAILED") ||
                condition.EndsWith("ID_NAT_TARGET_UNRESPONSIVE") ||
                condition.EndsWith("ID_NAT_PUNCHTHROUGH_FAILED"))
            {
                myApp.lobbyModule.onNATPunchFaild();
            }
            else
            {
                myApp.debugModule.HandleLog(condition, stackTrace, type);
            }
        }
        else
        {
            myApp.debugModule.HandleLog(condition, stackTrace, type);
        }
    }

    void OnApplicationQuit()
    {
    }

    void OnGUI()
    {
        myApp.drawGUI();
    }
}
