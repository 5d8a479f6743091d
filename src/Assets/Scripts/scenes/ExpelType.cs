/*
 * Four expel reasons numbered 0 to 3, with disconnect as the default.
 */
using UnityEngine;
using UnityEngine.Networking;

using LitJson;


public enum ExpelType{
	disconnect,
	exit,
	kickOut,
	alreadyStarted,
}
