/*
 * Pairs one awarded medal with the index of the player who received it and a type byte; ToString
 * prints them as "medal : index".
 */
using UnityEngine;
using UnityEngine.Networking; 
public class FinalMetalOwenr {
	public byte playerIndex;
	public DungeonMedal medal;
	public byte type;
	public override string ToString(){
		return medal+" : "+playerIndex;
	}
}
