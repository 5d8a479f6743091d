/*
 * Empty panel type with only the behaviour inherited from MyPanel.
 */
using UnityEngine;

public class MultiRoomStateUI : MyPanel
{
}
