/*
 * Builds and textures the wall sprites for tiles whose map value has the referenceIndex bit set.
 * start cuts each wall texture into quadrant sprites; refresh works out, inside a rectangle, which
 * wall tiles border non-wall tiles and creates or destroys a WallView for each; updateWallTex then
 * picks, for each of a view's four quadrants, a sprite variant from the wall pattern around that
 * quadrant's corner. setTexture swaps the texture set and retextures Map.RECT.
 */
using UnityEngine;

public class WallTile : MonoBehaviour
{
    /// <summary>
    /// Sprites indexed by texture, variant 0–5 and quadrant 0–3 (top-left, top-right, bottom-left,
    /// bottom-right).
    /// </summary>
    Sprite[,,]  srcSpriteArr;
    /// <summary>
    /// The array passed to start, held by reference, so refresh sees later edits made to it.
    /// </summary>
    ushort[,] mapIndexArr;
    WallView[,] wallArr;
    /// <summary>
    /// True for wall tiles whose in-map neighbours are all walls; such tiles get no view.
    /// </summary>
    bool[,]     isInsideWallArr;

    public Texture2D[] wallTex;
    public WallView wallPrefab;
    int texIndex = 0;
    /// <summary>
    /// Offsets from a corner to its four sharing tiles: lower-left, lower-right, upper-left,
    /// upper-right.
    /// </summary>
    readonly int[,] near_4 = new int[,] { { -1, -1 }, { 0, -1 }, { -1, 0 }, { 0, 0 } };
    readonly int[,] near_8 = new int[,] { { 0, 1 }, { -1, 1 }, { -1, 0 }, { -1, -1 }, { 0, -1 }, { 1, -1 }, { 1, 0 }, { 1, 1 } };
    /// <summary>
    /// Bit mask tested against mapIndexArr; a tile is a wall for this layer when any of its bits
    /// match.
    /// </summary>
    public int referenceIndex;

    /// <summary>
    /// Allocates the per-tile arrays for the full map size, so it must run before refresh, setColor
    /// or isInsideWall.
    /// </summary>
    public void start(ushort[,] mapIndexArr)
    {
        wallArr = new WallView[Map.WIDTH, Map.HEIGHT];
        isInsideWallArr = new bool[Map.WIDTH, Map.HEIGHT];
        this.mapIndexArr = mapIndexArr;

        setupSprite();
    }

    void setupSprite()
    {
        // Sprites are built once and reused on later starts.
        if (srcSpriteArr != null) return;
        int count = wallTex.Length;
        // Each texture holds six variants in a 3×2 grid of 24×34-pixel blocks, and each variant is
        // cut into four quadrants.
        srcSpriteArr = new Sprite[count, 6, 4];
        for (int m = 0; m < count; m++)
        {
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    Rect oldRect;
                    oldRect = new Rect();
                    // Worked example: variant 4, quadrant 1 gives x = 1 × 24 + 12 = 36 and y = 0 +
                    // 23 = 23, an 11-pixel-high top-right piece of the bottom-middle block.
                    oldRect.x = i % 3 * 24 + j % 2 * 12;
                    // Sprite rects count y from the texture bottom, so variants 0–2 come from the
                    // upper row at y = 34.
                    oldRect.y = (1 - Mathf.FloorToInt(i / 3)) * 34;
                    oldRect.width = 12;
                    oldRect.height = 11;
                    // Bottom quadrants are 23 pixels tall from the block base; top quadrants are
                    // 11 tall and start at 23.
                    if (j >= 2)
                    {
                        oldRect.height = 23;
                    }
                    else
                    {
                        oldRect.y += 23;
                    }
                    // Bottom-left pivot at 16 pixels per unit, so a full variant is 1.5 units
                    // wide.
                    Sprite oldObj = Sprite.Create(wallTex[m], oldRect, Vector2.zero, 16);
                    srcSpriteArr[m, i, j] = oldObj;
                }
            }
        }
    }

    /// <summary>
    /// Destroys every wall view but leaves isInsideWallArr as it was.
    /// </summary>
    public void clear()
    {
        for (int y = 0; y < Map.HEIGHT; y++)
        {
            for (int x = 0; x < Map.WIDTH; x++)
            {
                if (wallArr[x, y] != null)
                {
                    Destroy(wallArr[x,y].gameObject);
                    wallArr[x, y] = null;
                }
            }
        }
    }

    /// <summary>
    /// Does nothing for tiles with no view, such as open tiles or inside walls.
    /// </summary>
    public void setColor(int x, int y, Color color)
    {
        if (wallArr[x, y] != null)
        {
            wallArr[x, y].color = color;
        }
    }

    public bool isInsideWall(int x, int y)
    {
        return isInsideWallArr[x, y];
    }

    /// <summary>
    /// Only tiles within rect are re-evaluated; neighbours just outside keep their previous inside
    /// flags, views and sprites.
    /// </summary>
    public void refresh(Rect rect)
    {
        // Edges are truncated to integers, and right and top are exclusive; Rect(2.7, 3, 4, 2)
        // covers x 2–5 and y 3–4.
        int left = (int)rect.xMin;
        int bottom = (int)rect.yMin;
        int right = (int)(rect.xMax);
        int top = (int)(rect.yMax);

        for (int y = bottom; y < top; y++)
        {
            for (int x = left; x < right; x++)
            {
                if ((mapIndexArr[x, y] & referenceIndex) == 0)
                {
                    isInsideWallArr[x, y] = false;
                    continue;
                }
                bool b = false;
                // Unlike texturing, out-of-map neighbours are skipped here, so a wall along the
                // map edge can still count as inside.
                for (int i = 0; i < 8; i++)
                {
                    int px = x + near_8[i, 0];
                    int py = y + near_8[i, 1];
                    if (px < 0 || py < 0 || px >= Map.WIDTH || py >= Map.HEIGHT)
                        continue;
                    if ((mapIndexArr[px, py] & referenceIndex) == 0)
                    {
                        b = true;
                    }
                }
                isInsideWallArr[x, y] = b ? false : true;
            }
        }

        // Views are kept only for boundary walls: created where missing and destroyed where the
        // tile is no longer a boundary wall.
        for (int y = bottom; y < top; y++)
        {
            for (int x = left; x < right; x++)
            {
                bool b = (mapIndexArr[x, y] & referenceIndex) > 0 && !isInsideWallArr[x, y];
                if (b && wallArr[x, y] == null)
                {
                    WallView view = Instantiate(wallPrefab);
                    view.transform.parent = transform;
                    view.transform.localPosition = new Vector3(x, y, 0);
                    wallArr[x, y] = view;
                }
                else if (!b && wallArr[x, y] != null)
                {
                    Destroy(wallArr[x, y].gameObject);
                    wallArr[x, y] = null;
                }
            }
        }
        // Sprites are chosen from the final view set, so retexturing must follow the create and
        // destroy pass.
        updateWallTex(rect);
    }

    /// <summary>
    /// For each view quadrant, examines the four tiles around that quadrant's outer corner; tiles
    /// off the map count as walls.
    /// </summary>
    void updateWallTex(Rect rect)
    {
        int left = (int)rect.xMin;
        int bottom = (int)rect.yMin;
        int right = (int)(rect.xMax);
        int top = (int)(rect.yMax);

        for (int y = bottom; y < top; y++)
        {
            for (int x = left; x < right; x++)
            {
                WallView v = wallArr[x, y];
                if (v)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        int wallCount = 0;
                        bool[] b = new bool[4];
                        for (int j = 0; j < 4; j++)
                        {
                            int px = x + near_4[j, 0];
                            int py = y + near_4[j, 1];
                            // Quadrant 0 uses the tile's top-left corner, 1 top-right, 2
                            // bottom-left and 3 bottom-right.
                            if (i == 0)
                            {
                                py++;
                            }
                            else if (i == 1)
                            {
                                px++;
                                py++;
                            }
                            else if (i == 3)
                            {
                                px++;
                            }
                            if (px < 0 || py < 0 || px >= Map.WIDTH || py >= Map.HEIGHT)
                            {
                                b[j] = true;
                            }
                            else
                            {
                                b[j] = (mapIndexArr[px, py] & referenceIndex) > 0;
                            }
                            if (b[j])
                                wallCount++;
                        }

                        // Variant choice: 4 walls gives 5; 1 wall gives 3; 2 walls in one column
                        // gives 4, in one row gives 1, and diagonal gives 3. For 3 walls, the
                        // result depends on which of the quadrant's two side tiles is open: 1 or
                        // 4, else 0.
                        int index = 2;
                        if (wallCount == 4)
                            index = 5;
                        else if (wallCount == 1)
                            index = 3;
                        else if (wallCount == 2)
                        {
                            if (b[0] == b[2])
                                index = 4;
                            else if (b[0] == b[1])
                                index = 1;
                            else
                                index = 3;
                        }
                        else if (wallCount == 3)
                        {
                            index = 0;
                            if (i == 0)
                            {
                                if (!b[3])
                                    index = 1;
                                else if (!b[0])
                                    index = 4;
                            }
                            else if (i == 1)
                            {
                                if (!b[2])
                                    index = 1;
                                else if (!b[1])
                                    index = 4;
                            }
                            else if (i == 2)
                            {
                                if (!b[1])
                                    index = 1;
                                else if (!b[2])
                                    index = 4;
                            }
                            else
                            {
                                if (!b[0])
                                    index = 1;
                                else if (!b[3])
                                    index = 4;
                            }
                        }
                        // An out-of-range texture index clears every quadrant sprite instead of
                        // failing.
                        if (texIndex < srcSpriteArr.GetLength(0))
                        {
                            v.srArr[i].sprite = srcSpriteArr[texIndex, index, i];
                        }
                        else
                        {
                            v.srArr[i].sprite = null;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds sprites over Map.RECT using the new texture set without creating or destroying
    /// views.
    /// </summary>
    public void setTexture(int index)
    {
        texIndex = index;
        updateWallTex(Map.RECT);
    }
}
