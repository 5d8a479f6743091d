/*
 * Offsets each child sprite's sorting order by minus a hundred times the object's y, so lower
 * objects draw in front. Each renderer's first order is stored so offsets never pile up, and the
 * offset is reapplied only when y changes.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 依y座標設定底下Sprite的排序(越下面越前面)
/// </summary>
public class SpriteDepthController : MonoBehaviour {
	const float ORDER_PER_UNIT = 100;

	List<SpriteRenderer> renderers = new List<SpriteRenderer>();
	List<int> baseOrders = new List<int>();
	float lastY = float.NaN;

	void Start() {
		refresh();
	}

	/// <summary>
	/// 重新抓子物件的Sprite並更新排序
	/// </summary>
	public void refresh() {
		foreach (SpriteRenderer sr in GetComponentsInChildren<SpriteRenderer>(true)) {
			if (!renderers.Contains(sr)) {
				renderers.Add(sr);
				baseOrders.Add(sr.sortingOrder);
			}
		}
		apply();
	}

	void LateUpdate() {
		if (transform.position.y != lastY) {
			apply();
		}
	}

	void apply() {
		lastY = transform.position.y;
		// A y of 1.234 gives -123, so a sprite whose first order was 5 becomes -118.
		int order = -Mathf.RoundToInt(lastY * ORDER_PER_UNIT);
		for (int i = 0; i < renderers.Count; i++) {
			if (renderers[i]) {
				renderers[i].sortingOrder = baseOrders[i] + order;
			}
		}
	}
}
