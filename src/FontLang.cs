/*
 * Points the shared font's replacement at the font for langIndex.
 */
using UnityEngine;

public class FontLang : MonoBehaviour
{
    public UIFont font;
    public UIFont[] langFonts;

    public void setLang(int langIndex)
    {
        font.replacement = langFonts[langIndex];
    }
}
