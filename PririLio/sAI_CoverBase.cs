/*
 * Empty MonoBehaviour base from which the cover behavior and hiding marker components derive.
 */
using UnityEngine;

using PririLio.Core;
using PririLio.Extensions.CoverSystem;


public class sAI_CoverBase : MonoBehaviour {

	


	void Start () {
		
	
	}
	

	void Update () {
	
	}
}
