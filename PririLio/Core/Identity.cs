/*
 * Holds descriptive character data in plain fields; no behavior here reads or changes them.
 */
using UnityEngine;

namespace PririLio.Core {
[AddComponentMenu("PRIRILIO System/AI Core Modules/AI Identity")]
public class Identity : MonoBehaviour {
	public string charName = "Unnamed AI";
	public string biography = "This character's past is shrouded in mystery...";
	public string charClass = "Assault";
	public int age = 35;
	public string race = "Human";
	public string gender = "Male";
	
	public string[] otherInfo;

}
}
