/*
 * Animates a lava layer: Update scrolls the texture horizontally through flow and counts down
 * per-cell melting timers, and when a timer runs out it refreshes the whole map. refresh only sets
 * per-cell alpha, either for a top edge row or for cells carrying the referenceIndex bit.
 */
using UnityEngine;

public class LavaPlane : FloorPlane {
	
	public float speed;
	public bool isTop;

	private float[,] meltingIceArr;

	private CamController cam;

	/// <summary>
	/// The base awake is not called, so the texture is used as assigned and no random variant flags
	/// are made; this class's refresh does not use them.
	/// </summary>
	protected override void awake () {

		GetComponent<Renderer>().material.mainTexture = texture;

		meltingIceArr = new float[76, 76];

		cam = Camera.main.GetComponent<CamController>();
	}

	private void Update() {
		// flow wraps into [0, 1); UVs are rebuilt only when the rounded pixel offset changes, for
		// example at 32 pixels per unit flow 0.10 to 0.11 moves 3 to 4.
		float oldFlow = flow;
		flow += speed * Time.deltaTime;
		if (flow >= 1) {
			flow -= 1;
		}
		float unit = cam.pixelsPerUnit;
		float old = Mathf.Round(oldFlow * unit);
		float flo = Mathf.Round(flow * unit);
		if (old != flo) {
			refreshFlowUV();
		}

		// Timers count down each frame; a cell reaching zero triggers one full refresh so its
		// alpha is recomputed.
		bool isCheckHide = false;
		for (int y = 0; y < 76; y++) {
			for (int x = 0; x < 76; x++) {
				if (meltingIceArr[x, y] > 0) {
					meltingIceArr[x, y] -= Time.deltaTime;
					if (meltingIceArr[x, y] <= 0) {
						isCheckHide = true;
						break;
					}
				}
			}
		}

		if (isCheckHide) {
			refresh(Map.RECT);
		}
	}

	/// <summary>
	/// Only cells whose position lies between the floor points hit from the two screen corners get
	/// new UVs, four entries per cell starting at i * 4.
	/// </summary>
	private void refreshFlowUV() {
		if (!myGame) {
			return;
		}
		Vector2[] uvs = new Vector2[4];
		
		Vector2 min = myGame.world.raycastFloor(Vector2.zero);
		Vector2 max = myGame.world.raycastFloor(new Vector2(Screen.width, Screen.height));
		
		int xmin = Mathf.RoundToInt(min.x);
		int ymin = Mathf.RoundToInt(min.y);
		int xmax = Mathf.RoundToInt(max.x);
		int ymax = Mathf.RoundToInt(max.y);
		
		for (int i = 0; i < 76 * 76; i++) {
			Vector2 pos = Map.getPos(i);
			if (pos.x < xmin || pos.x > xmax || pos.y < ymin || pos.y > ymax) {
				continue;
			}
			getFlowUV(flow, ref uvs);
			
			int index = i * 4;
			for (int c = 0; c < 4; c++) {
				int cIndex = index + c;
				uv[cIndex] = uvs[c];
			}
		}
		
		refreshUV();
	}
	
	/// <summary>
	/// U spans half the texture width offset by flow, so at flow 0.5 a corner with a QUAD x of 1
	/// maps to 1.5 / 2 = 0.75; V spans 0 to 1.
	/// </summary>
	private void getFlowUV(float flow, ref Vector2[] _uv) {
		const int u = 2;
		const int v = 1;
		float fu = flow;
		float fv = 0;
		for (int c = 0; c < 4; c++) {
			float ju = fu + QUAD[c,0];
			float jv = fv + QUAD[c,1];
			Vector2 uv = new Vector2(ju / u, jv / v);
			_uv[c] = uv;
		}
	}

	/// <summary>
	/// Coordinates are used directly as indexes, so they must lie in 0 to 75.
	/// </summary>
	public void setMeltingIce(int x, int y, float time) {
		meltingIceArr[x, y] = time;
	}
	
	public override void refresh(Rect rect) {
		int minX = (int) rect.x;
		int minY = (int) rect.y;
		int maxX = (int) (rect.x + rect.width);
		int maxY = (int) (rect.y + rect.height);
		
		for (int y = minY; y < maxY; y++) {
			for (int x = minX; x < maxX; x++) {
				Color32 color = Color.white;
				if (isTop) {
					bool isShow = false;
					// Row 75 has no row above it, so it is never shown when isTop is set.
					if (y < 75) {
						ushort indexA = mapIndexArr[x, y];
						ushort indexB = mapIndexArr[x, y + 1];
						// Shown only where the cell has bit 0x02 and is not melting while the cell
						// above has bit 0x04 or is still melting.
						if ((indexA & 0x02) > 0 && meltingIceArr[x, y] <= 0) {
							if ((indexB & 0x04) > 0 || meltingIceArr[x, y + 1] > 0) {
								isShow = true;
							}
						}
					}
					color.a = isShow ? (byte) 255 : (byte) 0;
				} else {
					// Walls are hidden first, so a wall cell stays hidden even if it also has the
					// referenceIndex bit.
					ushort index = mapIndexArr[x, y];
					if (Map.isWall(index)) {
						color.a = (byte) 0;
					} else if ((index & referenceIndex) > 0) {
						color.a = (byte) 255;
					} else {
						color.a = (byte) 0;
					}
					setColor(x, y, color);
				}
				setColor(x, y, color);
			}
		}
		
		refreshTileColor();
	}

}
