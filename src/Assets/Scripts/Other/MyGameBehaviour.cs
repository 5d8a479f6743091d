/*
 * Networked Unity component that creates a MyGame per instance, forwards lifecycle, gizmo and GUI
 * calls to it, and draws a smoothed FPS counter.
 */
using UnityEngine;
using UnityEngine.Networking;

public class MyGameBehaviour : NetworkBehaviour
{
    public MyGame myGame;

    public bool isDebugMode;


    void Awake()
    {
        // Set before MyGame is constructed so its awake already sees the inspector value.
        MyGame.DEBUG = isDebugMode;
        myGame = new MyGame();
        myGame.setBehaviour(this);
        myGame.awake();

    }


    void Start()
    {
        myGame.start();
    }

    void Update()
    {
        myGame.update();
        // Exponential average of frame time: with 0.02 stored and a 0.03 frame, it becomes 0.021,
        // which OnGUI shows as FPS:48.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
    }

    void OnDestroy()
    {
        myGame.onDestroy();
    }
    void OnDrawGizmos()
    {
        if (myGame)
        {
            myGame.onDrawGizmos();
        }
    }

    float deltaTime = 0.0f;

    void OnGUI()
    {
        if (myGame)
        {
            myGame.drawGUI();
        }
        if (DebugModule.isShowFPS)
        {
            float fps = 1 / deltaTime;
            GUI.Label(new Rect(Screen.width - 80, 0, 80, 40), string.Format("FPS:{0:0.}", fps));
        }
    }
}
