/*
 * Holds one stack level's effects. clone makes a new array with each non-null entry cloned and
 * null entries left null.
 */
using System;


[Serializable]
public class BuffEffectDataArr {
	public BuffEffectData[] arr;


	public BuffEffectDataArr clone() {
		var data = new BuffEffectDataArr();
		if (arr != null) {
			data.arr = new BuffEffectData[arr.Length];
			for (int i = 0; i < this.arr.Length; i++) {
				if (this.arr[i] != null) {
					data.arr[i] = this.arr[i].clone();
				}
			}
		}
		return data;
	}
}
