/*
 * Builds a floor layer from an 8 by 8 tile texture and picks, for each map cell, which tile to
 * show based on its eight neighbours. awake composes the texture once from quadrants of the source
 * tiles, assigns it to the renderer and fixes one random variant flag per cell. refresh then
 * colours cells (walls black), runs refreshTile to choose a tile index per cell and updates the
 * UVs through the MeshPlane base. mapIndexArr must be assigned before any refresh, and every rect
 * passed in must lie inside it.
 */
using UnityEngine;

public class FloorPlane : MeshPlane {

	/// <summary>
	/// Bit mask tested with &amp; against mapIndexArr entries; a cell belongs to this plane when
	/// any bit is shared.
	/// </summary>
	public byte referenceIndex;
	public Texture2D texture;
	/// <summary>
	/// Indexed [x, y] and not filled here, so it must be set from outside before refresh; neighbour
	/// checks assume 76 by 76.
	/// </summary>
	[HideInInspector] public ushort[,] mapIndexArr;

	/// <summary>
	/// Stays at zero in this class; subclasses such as LavaPlane advance it.
	/// </summary>
	protected float flow;

	/// <summary>
	/// One flag per map cell, drawn once in awake, so a filled cell keeps the same variant (tile 0
	/// or 1) across refreshes.
	/// </summary>
	private bool[] randomIndexArr;
	
	protected override void awake () {

		texture = buildTexture(texture);

		GetComponent<Renderer>().material.mainTexture = texture;

		// Sized to the 76 by 76 map and read through Map.getIndex in refreshTile.
		randomIndexArr = new bool[76 * 76];
		for (int i = 0; i < randomIndexArr.Length; i++) {
			randomIndexArr[i] = MyUtility.random(0, 2) == 0;
		}
	}

	/// <summary>
	/// テクスチャを作成
	/// </summary>
	private Texture2D buildTexture(Texture2D sTex) {
		// The copy is resized to 160 by 160 pixels, an 8 by 8 grid of 20 pixel tiles whose content
		// after Resize is then written explicitly below.
		Texture2D tTex = Texture2D.Instantiate(sTex);
		tTex.Resize(16 * 10, 16 * 10);

		// The lower-left 80 by 80 block (4 by 4 tiles) is carried over from the source unchanged.
		Color[] colors = sTex.GetPixels(0, 0, 80, 80);
		tTex.SetPixels(0, 0, 80, 80, colors);

		// Each call fills one 10 pixel quadrant of the target tile; here quadrant 0 of tile (4, 0)
		// comes from the same quadrant of source tile (2, 0), and a null source clears that
		// quadrant to transparent.
		copyTile(sTex, tTex, 2, 0, 4, 0, 0);
		copyTile(null, tTex, 2, 0, 4, 0, 1);
		copyTile(null, tTex, 2, 0, 4, 0, 2);
		copyTile(null, tTex, 2, 0, 4, 0, 3);

		copyTile(null, tTex, 2, 0, 4, 1, 0);
		copyTile(sTex, tTex, 2, 0, 4, 1, 1);
		copyTile(null, tTex, 2, 0, 4, 1, 2);
		copyTile(null, tTex, 2, 0, 4, 1, 3);

		copyTile(null, tTex, 2, 0, 4, 2, 0);
		copyTile(null, tTex, 2, 0, 4, 2, 1);
		copyTile(sTex, tTex, 2, 0, 4, 2, 2);
		copyTile(null, tTex, 2, 0, 4, 2, 3);

		copyTile(null, tTex, 2, 0, 4, 3, 0);
		copyTile(null, tTex, 2, 0, 4, 3, 1);
		copyTile(null, tTex, 2, 0, 4, 3, 2);
		copyTile(sTex, tTex, 2, 0, 4, 3, 3);

		copyTile(sTex, tTex, 2, 0, 5, 0, 0);
		copyTile(sTex, tTex, 2, 0, 5, 0, 1);
		copyTile(null, tTex, 2, 0, 5, 0, 2);
		copyTile(null, tTex, 2, 0, 5, 0, 3);

		copyTile(null, tTex, 2, 0, 5, 1, 0);
		copyTile(sTex, tTex, 2, 0, 5, 1, 1);
		copyTile(null, tTex, 2, 0, 5, 1, 2);
		copyTile(sTex, tTex, 2, 0, 5, 1, 3);

		copyTile(null, tTex, 2, 0, 5, 2, 0);
		copyTile(null, tTex, 2, 0, 5, 2, 1);
		copyTile(sTex, tTex, 2, 0, 5, 2, 2);
		copyTile(sTex, tTex, 2, 0, 5, 2, 3);

		copyTile(sTex, tTex, 2, 0, 5, 3, 0);
		copyTile(null, tTex, 2, 0, 5, 3, 1);
		copyTile(sTex, tTex, 2, 0, 5, 3, 2);
		copyTile(null, tTex, 2, 0, 5, 3, 3);

		copyTile(null, tTex, 2, 0, 3, 4, 0);
		copyTile(sTex, tTex, 2, 0, 3, 4, 1);
		copyTile(sTex, tTex, 2, 0, 3, 4, 2);
		copyTile(null, tTex, 2, 0, 3, 4, 3);

		copyTile(sTex, tTex, 2, 0, 3, 5, 0);
		copyTile(null, tTex, 2, 0, 3, 5, 1);
		copyTile(null, tTex, 2, 0, 3, 5, 2);
		copyTile(sTex, tTex, 2, 0, 3, 5, 3);

		copyTile(null, tTex, 2, 0, 6, 0, 0);
		copyTile(sTex, tTex, 2, 0, 6, 0, 1);
		copyTile(sTex, tTex, 2, 0, 6, 0, 2);
		copyTile(sTex, tTex, 2, 0, 6, 0, 3);

		copyTile(sTex, tTex, 2, 0, 6, 1, 0);
		copyTile(null, tTex, 2, 0, 6, 1, 1);
		copyTile(sTex, tTex, 2, 0, 6, 1, 2);
		copyTile(sTex, tTex, 2, 0, 6, 1, 3);

		copyTile(sTex, tTex, 2, 0, 6, 2, 0);
		copyTile(sTex, tTex, 2, 0, 6, 2, 1);
		copyTile(null, tTex, 2, 0, 6, 2, 2);
		copyTile(sTex, tTex, 2, 0, 6, 2, 3);

		copyTile(sTex, tTex, 2, 0, 6, 3, 0);
		copyTile(sTex, tTex, 2, 0, 6, 3, 1);
		copyTile(sTex, tTex, 2, 0, 6, 3, 2);
		copyTile(null, tTex, 2, 0, 6, 3, 3);

		// The remaining tiles are made by mixing quadrants of different source tiles, so one
		// target tile can join corners from several sources.
		copyTile(sTex, tTex, 2, 0, 7, 0, 0);
		copyTile(sTex, tTex, 2, 3, 7, 0, 1);
		copyTile(sTex, tTex, 2, 3, 7, 0, 2);
		copyTile(sTex, tTex, 2, 3, 7, 0, 3);

		copyTile(sTex, tTex, 0, 3, 7, 1, 0);
		copyTile(sTex, tTex, 2, 0, 7, 1, 1);
		copyTile(sTex, tTex, 0, 3, 7, 1, 2);
		copyTile(sTex, tTex, 0, 3, 7, 1, 3);

		copyTile(sTex, tTex, 2, 1, 7, 2, 0);
		copyTile(sTex, tTex, 2, 1, 7, 2, 1);
		copyTile(sTex, tTex, 2, 0, 7, 2, 2);
		copyTile(sTex, tTex, 2, 1, 7, 2, 3);

		copyTile(sTex, tTex, 0, 1, 7, 3, 0);
		copyTile(sTex, tTex, 0, 1, 7, 3, 1);
		copyTile(sTex, tTex, 0, 1, 7, 3, 2);
		copyTile(sTex, tTex, 2, 0, 7, 3, 3);

		copyTile(sTex, tTex, 2, 0, 0, 4, 0);
		copyTile(sTex, tTex, 2, 0, 0, 4, 1);
		copyTile(sTex, tTex, 1, 3, 0, 4, 2);
		copyTile(sTex, tTex, 1, 3, 0, 4, 3);

		copyTile(sTex, tTex, 0, 2, 0, 5, 0);
		copyTile(sTex, tTex, 2, 0, 0, 5, 1);
		copyTile(sTex, tTex, 0, 2, 0, 5, 2);
		copyTile(sTex, tTex, 2, 0, 0, 5, 3);

		copyTile(sTex, tTex, 1, 1, 0, 6, 0);
		copyTile(sTex, tTex, 1, 1, 0, 6, 1);
		copyTile(sTex, tTex, 2, 0, 0, 6, 2);
		copyTile(sTex, tTex, 2, 0, 0, 6, 3);

		copyTile(sTex, tTex, 2, 0, 0, 7, 0);
		copyTile(sTex, tTex, 2, 2, 0, 7, 1);
		copyTile(sTex, tTex, 2, 0, 0, 7, 2);
		copyTile(sTex, tTex, 2, 2, 0, 7, 3);

		copyTile(sTex, tTex, 2, 0, 1, 4, 0);
		copyTile(null, tTex, 2, 0, 1, 4, 1);
		copyTile(sTex, tTex, 1, 3, 1, 4, 2);
		copyTile(sTex, tTex, 1, 3, 1, 4, 3);

		copyTile(sTex, tTex, 0, 2, 1, 5, 0);
		copyTile(sTex, tTex, 2, 0, 1, 5, 1);
		copyTile(sTex, tTex, 0, 2, 1, 5, 2);
		copyTile(null, tTex, 2, 0, 1, 5, 3);

		copyTile(sTex, tTex, 1, 1, 1, 6, 0);
		copyTile(sTex, tTex, 1, 1, 1, 6, 1);
		copyTile(null, tTex, 2, 0, 1, 6, 2);
		copyTile(sTex, tTex, 2, 0, 1, 6, 3);

		copyTile(null, tTex, 2, 0, 1, 7, 0);
		copyTile(sTex, tTex, 2, 2, 1, 7, 1);
		copyTile(sTex, tTex, 2, 0, 1, 7, 2);
		copyTile(sTex, tTex, 2, 2, 1, 7, 3);

		copyTile(null, tTex, 2, 0, 2, 4, 0);
		copyTile(sTex, tTex, 2, 0, 2, 4, 1);
		copyTile(sTex, tTex, 1, 3, 2, 4, 2);
		copyTile(sTex, tTex, 1, 3, 2, 4, 3);

		copyTile(sTex, tTex, 0, 2, 2, 5, 0);
		copyTile(null, tTex, 2, 0, 2, 5, 1);
		copyTile(sTex, tTex, 0, 2, 2, 5, 2);
		copyTile(sTex, tTex, 2, 0, 2, 5, 3);

		copyTile(sTex, tTex, 1, 1, 2, 6, 0);
		copyTile(sTex, tTex, 1, 1, 2, 6, 1);
		copyTile(sTex, tTex, 2, 0, 2, 6, 2);
		copyTile(null, tTex, 2, 0, 2, 6, 3);

		copyTile(sTex, tTex, 2, 0, 2, 7, 0);
		copyTile(sTex, tTex, 2, 2, 2, 7, 1);
		copyTile(null, tTex, 2, 0, 2, 7, 2);
		copyTile(sTex, tTex, 2, 2, 2, 7, 3);

		copyTile(sTex, tTex, 1, 1, 3, 6, 0);
		copyTile(sTex, tTex, 1, 1, 3, 6, 1);
		copyTile(sTex, tTex, 1, 3, 3, 6, 2);
		copyTile(sTex, tTex, 1, 3, 3, 6, 3);

		copyTile(sTex, tTex, 0, 2, 3, 7, 0);
		copyTile(sTex, tTex, 2, 2, 3, 7, 1);
		copyTile(sTex, tTex, 0, 2, 3, 7, 2);
		copyTile(sTex, tTex, 2, 2, 3, 7, 3);

		// Tile (7, 7) is left fully transparent in all four quadrants.
		copyTile(null, tTex, 0, 0, 7, 7, 0);
		copyTile(null, tTex, 0, 0, 7, 7, 1);
		copyTile(null, tTex, 0, 0, 7, 7, 2);
		copyTile(null, tTex, 0, 0, 7, 7, 3);

		// Apply uploads the pixel changes so the renderer sees the composed texture.
		tTex.filterMode = sTex.filterMode;
		tTex.Apply();
		return tTex;
	}

	/// <summary>
	/// The quadrant offset QUAD[coner] is the same on both sides, so a quadrant keeps its corner
	/// position; with sTileX 2 and a QUAD x of 1 the source x is 2 * 20 + 10 = 50.
	/// </summary>
	private void copyTile(Texture2D sTex, Texture2D tTex, int sTileX, int sTileY, int tTileX, int tTileY, int coner) {
		if (sTex != null) {
			int sTexX = sTileX * 20 + QUAD[coner, 0] * 10;
			int sTexY = sTileY * 20 + QUAD[coner, 1] * 10;
			Color[] srcPixels = sTex.GetPixels(sTexX, sTexY, 10, 10);
			
			int tTexX = tTileX * 20 + QUAD[coner, 0] * 10;
			int tTexY = tTileY * 20 + QUAD[coner, 1] * 10;
			tTex.SetPixels(tTexX, tTexY, 10, 10, srcPixels);
		} else {
			// A transparent 10 by 10 block used when no source texture is given.
			Color[] c = new Color[10 * 10];
			for (int i = 0; i < c.Length; i++) {
				c[i] = new Color(0, 0, 0, 0);
			}
			int tTexX = tTileX * 20 + QUAD[coner, 0] * 10;
			int tTexY = tTileY * 20 + QUAD[coner, 1] * 10;
			tTex.SetPixels(tTexX, tTexY, 10, 10, c);
		}

	}

	public void setTexture(int index) {
	}

	/// <summary>
	/// Colours cells first, then picks tiles and finally UVs, so the tile choice is in place before
	/// UVs are written.
	/// </summary>
	public override void refresh(Rect rect) {
		// Rect bounds are truncated to ints and the end is exclusive, so rect (0, 0, 76, 76)
		// covers cells 0 to 75 on each axis.
		int minX = (int) rect.x;
		int minY = (int) rect.y;
		int maxX = (int) (rect.x + rect.width);
		int maxY = (int) (rect.y + rect.height);

		for (int y = minY; y < maxY; y++) {
			for (int x = minX; x < maxX; x++) {
				ushort index = mapIndexArr[x, y];
				Color32 color = Color.white;
				if (Map.isWall(index)) {
					color = Color.black;
				}
				setColor(x, y, color);
			}
		}

		refreshTileColor();
		refreshTile(rect);

		// The 8, 8 matches the 8 by 8 tile layout that buildTexture produces.
		float u = 0.0125f;
		refreshTileUV(rect,
		              8 , 8,
		              u);
	}

	/// <summary>
	/// For each cell in rect, marks which of the eight neighbours share a referenceIndex bit and
	/// picks a tile index from 0 to 63 from that pattern.
	/// </summary>
	private void refreshTile(Rect rect) {
		int minX = (int) rect.x;
		int minY = (int) rect.y;
		int maxX = (int) (rect.x + rect.width);
		int maxY = (int) (rect.y + rect.height);


		for (int y = minY; y < maxY; y++) {
			for (int x = minX; x < maxX; x++) {
				bool[] surround = new bool[8];
				int index = 0;
				int evenCount = 0;
				int oddCount = 0;
				for (int i = 0; i < 8; i++) {
					int xx = x + MyUtility.near_8[i,0];
					int yy = y + MyUtility.near_8[i,1];
					// Neighbours outside the map count as set, so cells on the map edge are tiled
					// as if the area went on.
					if (xx < 0 || yy < 0 || xx >= 76 || yy >= 76) {
						surround[index] = true;
					} else {
						surround[index] = (mapIndexArr[xx, yy] & referenceIndex) > 0;
					}
					index++;
				}
				// Even and odd neighbour slots are counted apart because the choice below is keyed
				// on even slots first.
				for (int i = 0; i < surround.Length; i++) {
					if (surround[i]) {
						if (i % 2 == 0) {
							evenCount++;
						} else {
							oddCount++;
						}
					}
				}
				int tile = 0;
				// A cell that is itself set ignores its neighbours and takes variant 0 or 1 from
				// randomIndexArr.
				if ((mapIndexArr[x, y] & referenceIndex) > 0) {
					tile = randomIndexArr[Map.getIndex(x, y)] ? 0 : 1;
				} else if (evenCount == 4) {
					tile = 17;
				} else if (evenCount == 3) {
					// With three even neighbours the missing one picks the tile; for example,
					// surround[2] unset gives 3.
					if (!surround[2]) {
						tile = 3;
					} else if (!surround[6]) {
						tile = 11;
					} else if (!surround[0]) {
						tile = 19;
					} else if (!surround[4]) {
						tile = 27;
					}
				} else if (evenCount == 2) {
					// Two adjacent even neighbours choose a base tile and the odd slot between
					// them picks the variant, for example 2 and 4 give 31 when slot 7 is set and 8
					// otherwise; opposite pairs (2 and 6, 0 and 4) take 59 and 51.
					if (surround[2] && surround[4]) {
						if (surround[7]) {
							tile = 31;
						} else {
							tile = 8;
						}
					} else if (surround[4] && surround[6]) {
						if (surround[1]) {
							tile = 23;
						} else {
							tile = 10;
						}
					} else if (surround[0] && surround[2]) {
						if (surround[5]) {
							tile = 15;
						} else {
							tile = 24;
						}
					} else if (surround[0] && surround[6]) {
						if (surround[3]) {
							tile = 7;
						} else {
							tile = 26;
						}
					} else if (surround[2] && surround[6]) {
						tile = 59;
					} else if (surround[0] && surround[4]) {
						tile = 51;
					}
				} else if (evenCount == 1) {
					// With one even neighbour, the two odd slots checked with it choose among four
					// tiles, for example slot 4 with 7 and 1 both set gives 48.
					if (surround[4]) {
						if (surround[7] && surround[1]) {
							tile = 48;
						} else if (surround[7]) {
							tile = 49;
						} else if (surround[1]) {
							tile = 50;
						} else {
							tile = 9;
						}
					} else if (surround[2]) {
						if (surround[5] && surround[7]) {
							tile = 40;
						} else if (surround[5]) {
							tile = 41;
						} else if (surround[7]) {
							tile = 42;
						} else {
							tile = 16;
						}
					} else if (surround[6]) {
						if (surround[1] && surround[3]) {
							tile = 56;
						} else if (surround[1]) {
							tile = 57;
						} else if (surround[3]) {
							tile = 58;
						} else {
							tile = 18;
						}
					} else if (surround[0]) {
						if (surround[3] && surround[5]) {
							tile = 32;
						} else if (surround[3]) {
							tile = 33;
						} else if (surround[5]) {
							tile = 34;
						} else {
							tile = 25;
						}
					}
				} else if (oddCount == 4) {
					tile = 2;
				} else if (oddCount == 3) {
					if (!surround[3]) {
						tile = 6;
					} else if (!surround[5]) {
						tile = 14;
					} else if (!surround[1]) {
						tile = 22;
					} else if (!surround[7]) {
						tile = 30;
					}
				} else if (oddCount == 2) {
					if (surround[3] && surround[5]) {
						tile = 5;
					} else if (surround[5] && surround[7]) {
						tile = 13;
					} else if (surround[7] && surround[1]) {
						tile = 21;
					} else if (surround[1] && surround[3]) {
						tile = 29;
					} else if (surround[1] && surround[5]) {
						tile = 35;
					} else if (surround[3] && surround[7]) {
						tile = 43;
					}
				} else if (oddCount == 1) {
					if (surround[3]) {
						tile = 4;
					} else if (surround[5]) {
						tile = 12;
					} else if (surround[1]) {
						tile = 20;
					} else if (surround[7]) {
						tile = 28;
					}
				} else {
					tile = 63;
				}
				setTile(x, y, tile);
			}
		}
	}
}
