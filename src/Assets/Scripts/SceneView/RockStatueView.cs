/*
 * Exposes the viewed asset point as a RockStatue once start has run.
 */
using UnityEngine;

public class RockStatueView : AssetsPointView {
	public RockStatue rockStatue;
	protected override void start() {
		base.start();
		rockStatue = ap as RockStatue;
	}
}
