/*
 * A panel type with no members of its own; it only inherits MyPanel.
 */
using UnityEngine;

public class ShortcutUI : MyPanel
{
}
