/*
 * Empty panel type; all of its behaviour comes from MyPanel.
 */
using UnityEngine;

public class LoginUI : MyPanel
{

}
