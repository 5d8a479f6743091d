using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;

using LitJson;


public enum ExpelType{
	disconnect,
	exit,
	kickOut,
	alreadyStarted,
}
