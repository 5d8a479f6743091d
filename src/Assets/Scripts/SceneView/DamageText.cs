/*
 * Floating number that drifts up, or up and to the right when isSide. It fades out linearly over
 * LIFE_TIME and then destroys its own object.
 */
using UnityEngine;

// 飄字(傷害、治療、獎勵分數):往上飄、淡出,然後刪掉自己
public class DamageText : MonoBehaviour {
	const float LIFE_TIME = 1f;
	const float SPEED = 1f;

	public bool isSide;//分數:往旁邊飄

	TextMesh text;
	Color color = Color.white;
	float timer;

	void Awake() {
		// setValue and setColor use this TextMesh, so they must come after Awake.
		text = GetComponentInChildren<TextMesh>();
	}

	public void setValue(string sign, float value) {
		text.text = sign + value;
	}

	public void setColor(Color color) {
		this.color = color;
		text.color = color;
	}

	void Update() {
		timer += Time.deltaTime;
		Vector3 move = isSide ? new Vector3(SPEED, SPEED * 0.5f) : new Vector3(0, SPEED);
		transform.position += move * Time.deltaTime;
		Color c = color;
		// Alpha is scaled from the set colour: a quarter second in, it is 0.75 of it.
		c.a *= Mathf.Clamp01(1 - timer / LIFE_TIME);
		text.color = c;
		if (timer >= LIFE_TIME) {
			Destroy(gameObject);
		}
	}
}
