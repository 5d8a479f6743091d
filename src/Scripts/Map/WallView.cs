/*
 * Holds a wall tile's sprite renderers and tints all of them together through a write-only color.
 */
using UnityEngine;

public class WallView : MonoBehaviour
{
    public SpriteRenderer[] srArr;
    public Color color
    {
        set
        {
            for (int i = 0; i < srArr.Length; i++)
            {
                srArr[i].color = value;
            }
        }
    }
}
