/*
 * Draws a waypoint route as gizmos, always in the editor and in play mode only when isDebugMode is
 * set: a line joins each pair of consecutive waypoints, and a wire sphere marks the first (radius
 * 100) and the rest (radius 60).
 */
using UnityEngine;
using System.Collections.Generic;

namespace J {
public class JPath : FullInspector.BaseBehavior {
	public bool isDebugMode;
	public bool isLoop;
	public Color color_gizmos;
	public List<JWaypoint> wps;

    private int index;
	
	public void ActivateStartWp () {
		
	}
	
	public void ActivateNextWp () {
		
	}
	
	public void ActivateEndWp () {
		
	}

	void OnDrawGizmos () {
		if (Application.isPlaying) { if (!isDebugMode) return; }
					
		Gizmos.color = color_gizmos;
		for (int i=0; i<wps.Count; i++) {
			
			if(i < wps.Count-1){
				Gizmos.DrawLine(wps[i].transform.position, wps[i+1].transform.position);
				
				if (i<=0)	Gizmos.DrawWireSphere(wps[i].transform.position, 100);
				else	Gizmos.DrawWireSphere(wps[i].transform.position, 60);
				
			}else{
				// With isLoop, the last waypoint links back to the first and gets a radius-30
				// sphere; otherwise it gets no sphere.
				if (isLoop) {	
					Gizmos.DrawLine(wps[i].transform.position, wps[0].transform.position);
					Gizmos.DrawWireSphere(wps[i].transform.position, 30);
				}
			}
		}
	}
}

}
