/*
 * Builds a single mesh of 76×76 unit quads, one per grid cell, centred on integer coordinates, and
 * lets subclasses choose a texture tile and a colour for each cell. Subclasses change per-cell
 * data with setTile or setColor and then push it to the mesh with refreshTileUV or
 * refreshTileColor; refresh(Rect) is the hook they override. Cell i, as given by Map.getIndex,
 * owns vertices 4i..4i+3 and triangle entries 6i..6i+5.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class MeshPlane : MyMonoObject
{
    private Mesh mesh;

    private int[] tileIndexArr;
    private Color32[] tileColorArr;
    /// <summary>
    /// Two triangles per quad, built from the QUAD corner order (0 bottom-left, 1 bottom-right, 2
    /// top-left, 3 top-right).
    /// </summary>
    protected readonly int[] TRI_INDEX = new int[]{ 0, 2, 3, 0, 3, 1 };
    protected readonly int[,] QUAD = new int[,]{ { 0, 0 }, { 1, 0 }, { 0, 1 }, { 1, 1 } };

    protected Vector2[] uv;

    public string sortingLayerName;
    public int sortingOrder;

    protected override void _awake()
    {
        base._awake();
        GetComponent<Renderer>().sortingLayerName = sortingLayerName;
        GetComponent<Renderer>().sortingOrder = sortingOrder;

        // The mesh is built before awake() so subclasses find it ready.
        buildMesh();
        awake();
    }

    private void buildMesh()
    {
        int gridLen = 76 * 76;
        int vertCount = gridLen * 4;
        int triCount = gridLen * 2;
        Vector3[] vertArr = new Vector3[vertCount];
        Vector3[] normArr = new Vector3[vertCount];
        uv = new Vector2[vertCount];
        int[] triArr = new int[triCount * 3];
        for (int gridY = 0; gridY < 76; gridY++)
        {
            for (int gridX = 0; gridX < 76; gridX++)
            {
                // The arrays are sized for 76*76 cells, so each index from Map.getIndex must be
                // unique and below that.
                int index = Map.getIndex(gridX, gridY);
                for (int i = 0; i < 4; i++)
                {
                    int vertIndex = index * 4 + i;

                    float x = gridX + QUAD[i, 0];
                    float y = gridY + QUAD[i, 1];

                    // The half-unit shift makes cell (gx, gy) span gx-0.5..gx+0.5, matching the
                    // integer-centred grid in MapModule.
                    vertArr[vertIndex] = new Vector3(x - 0.5f, y - 0.5f);
                    normArr[vertIndex] = Vector3.up;
                }
            }
        }
        for (int gridY = 0; gridY < 76; gridY++)
        {
            for (int gridX = 0; gridX < 76; gridX++)
            {
                int index = Map.getIndex(gridX, gridY);
                int triangleIndex = index * 6;
                for (int i = 0; i < 6; i++)
                {
                    triArr[triangleIndex + i] = index * 4 + TRI_INDEX[i];
                }
            }
        }
        mesh = new Mesh();
        mesh.name = "FloorMesh";
        mesh.vertices = vertArr;
        mesh.triangles = triArr;
        mesh.normals = normArr;
        tileIndexArr = new int[gridLen];
        for (int i = 0; i < gridLen; i++)
        {
            // Tile indices start cycling 0..63 over the cell indices until setTile overrides them.
            tileIndexArr[i] = i % 64;
        }
        tileColorArr = new Color32[vertCount];
        for (int colorIndex = 0; colorIndex < vertCount; colorIndex++)
        {
            tileColorArr[colorIndex] = Color.white;
        }
        MeshFilter filter = GetComponent<MeshFilter>();
        filter.mesh = mesh;

        // uv is still all zero here, so every vertex samples the texture origin until
        // refreshTileUV fills it.
        refreshUV();
    }

    /// <summary>
    /// 设置该点的纹理(该点（256*256）的左下角是该纹理0）
    /// 纹理布局要左对齐
    /// </summary>
    protected void setTile(int x, int y, int tex)
    {
        int index = Map.getIndex(x, y);
        tileIndexArr[index] = tex;
    }

    /// <summary>
    /// Recomputes UVs for cells in [x, x+w) × [y, y+h), truncated to integers, and then reassigns
    /// the whole uv array to the mesh.
    /// </summary>
    protected void refreshTileUV(Rect rect, int tileNumX, int tileNumY, float offset)
    {
        Vector2[] uvArr = new Vector2[4];

        int xMin = (int)rect.x;
        int yMin = (int)rect.y;
        int xMax = (int)(rect.x + rect.width);
        int yMax = (int)(rect.y + rect.height);

        for (int gridY = yMin; gridY < yMax; gridY++)
        {
            for (int gridX = xMin; gridX < xMax; gridX++)
            {
                int index = Map.getIndex(gridX, gridY);
                int tileIndex = tileIndexArr[index];
                getUV(tileIndex, ref uvArr, tileNumX, tileNumY, offset);
                for (int i = 0; i < 4; i++)
                {
                    int vertIndex = index * 4 + i;
                    uv[vertIndex] = uvArr[i];
                }
            }
        }
        refreshUV();
    }

    protected void refreshUV()
    {
        mesh.uv = uv;
    }
    private void getUV(int tileIndex, ref Vector2[] _uv, int texNumX, int texNumY, float offset)
    {
        // Tiles are numbered row by row from the bottom-left. Example: texNumX=texNumY=4, index 6
        // → column 2, row 1, u 0.5..0.75, v 0.25..0.5, each edge pulled inward by offset.
        int indexX = tileIndex % texNumX;
        int indexY = Mathf.FloorToInt(tileIndex / texNumX);
        for (int i = 0; i < 4; i++)
        {
            int tX = indexX + QUAD[i, 0];
            int tY = indexY + QUAD[i, 1];
            Vector2 v2 = new Vector2((float)tX / (float)texNumX, (float)tY / (float)texNumY);
            if (QUAD[i, 0] == 0)
            {
                v2.x += offset;
            }
            else
            {
                v2.x -= offset;
            }
            if (QUAD[i, 1] == 0)
            {
                v2.y += offset;
            }
            else
            {
                v2.y -= offset;
            }
            _uv[i] = v2;
        }
    }

    /// <summary>
    /// All four vertices get the same colour, so the cell is uniformly tinted. The change shows
    /// only after refreshTileColor.
    /// </summary>
    protected void setColor(int x, int y, Color color)
    {
        int index = Map.getIndex(x, y);
        for (int i = 0; i < 4; i++)
        {
            tileColorArr[index * 4 + i] = color;
        }
    }
    protected void refreshTileColor()
    {
        mesh.colors32 = tileColorArr;
    }

    /// <summary>
    /// Does nothing here. MapModule.refresh calls it with the region to repaint.
    /// </summary>
    public virtual void refresh(Rect rect)
    {

    }
}
