/*
 * Each LateUpdate moves an unshaken camPos, at constant speed toward movePos while moving or else
 * eased toward target. It then adds a fading shake offset and keeps z. Reaching movePos does not
 * clear isMoving, so following resumes only after stopMove.
 */
using UnityEngine;

// 主攝影機跟著target移動,可以震動、平移(moveTo)或直接跳到某處
public class CameraFollow : MonoBehaviour
{
	const float DEFAULT_MOVING_SPEED = 8;

	public Entity target;
	public float movingSpeed = DEFAULT_MOVING_SPEED;

	CamController camc;
	Vector2 camPos;//沒有震動的位置
	bool isMoving;
	Vector2 movePos;

	float shakeTime;
	float shakeTimeMax;
	float shakeAmplitude;//像素
	float shakeInterval;
	float shakeTimer;
	Vector2 shakeOffset;

	void Awake()
	{
		camPos = transform.position;
	}

	void Start()
	{
		camc = GetComponent<CamController>();
	}

	void LateUpdate()
	{
		float dt = Time.deltaTime;
		if (isMoving)
		{
			camPos = Vector2.MoveTowards(camPos, movePos, movingSpeed * dt);
		}
		else if (target)
		{
			// t is movingSpeed times dt: at a speed of 8 and 60 fps, each frame closes about 13%
			// of the gap.
			camPos = Vector2.Lerp(camPos, target.pos, movingSpeed * dt);
		}

		if (shakeTime > 0)
		{
			shakeTime -= dt;
			shakeTimer -= dt;
			if (shakeTime <= 0)
			{
				shakeOffset = Vector2.zero;
			}
			else if (shakeTimer <= 0)
			{
				shakeTimer = shakeInterval;
				// Amplitude is in pixels: 16 with 32 pixels per unit and half the time left gives
				// a radius of 0.25 units.
				shakeOffset = MyUtility.getRandomVector2(shakeAmplitude / camc.pixelsPerUnit * shakeTime / shakeTimeMax);//越來越小
			}
		}
		setPos(camPos + shakeOffset);
	}

	void setPos(Vector2 pos)
	{
		transform.position = new Vector3(pos.x, pos.y, transform.position.z);
	}

	public void shake(float duration, float amplitude, float interval)
	{
		shakeTime = shakeTimeMax = duration;
		shakeAmplitude = amplitude;
		shakeInterval = interval;
		shakeTimer = 0;
	}

	//從from平移到to,速度speed
	public void moveTo(Vector2 from, Vector2 to, float speed)
	{
		jumpToPos(from);
		movePos = to;
		// This speed stays until resetMovingSpeed and also sets the following rate.
		movingSpeed = speed;
		isMoving = true;
	}

	public void stopMove()
	{
		isMoving = false;
	}

	public void resetMovingSpeed()
	{
		movingSpeed = DEFAULT_MOVING_SPEED;
	}

	public void jumpToPos(Vector2 pos)
	{
		camPos = pos;
		setPos(pos);
	}

	public void jumpToTarget()
	{
		if (target)
		{
			jumpToPos(target.pos);
		}
	}
}
