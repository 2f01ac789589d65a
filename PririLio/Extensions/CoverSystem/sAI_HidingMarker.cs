using UnityEngine;

using PririLio.Core;
using PririLio.Extensions.CoverSystem;

namespace PririLio.Extensions.CoverSystem {
	/// <summary>
	/// PririLio Extension CoverSystem dependent class. This is a marker script which has no other purpose than marking 
	/// the location on the scene window that might be used as the cover spot.
	/// </summary>
	[AddComponentMenu("PRIRILIO System/Extensions/Cover System/Hiding Marker")]
	public class sAI_HidingMarker : sAI_CoverBase {
		
		/// <summary>
		/// Draws a 1.5-unit cube at the marker so the spot is visible in the scene view. The
		/// HidingPlace tag decides whether a spot is used as cover, not this component.
		/// </summary>
		void OnDrawGizmos () {
			Gizmos.DrawCube(transform.position, new Vector3(1.5f, 1.5f, 1.5f));
		}
	}
}
