/*
 * Grid tile for pathfinding: on Awake it snaps its local position to a 0.5 step in x and a 0.3
 * step in z, sets y to 0, and builds a zero-padded "x_z" coordinate from the snapped step counts.
 * On Start it fills its neighbour lists by scanning every JNode in the scene, unless the lists
 * already hold entries. In the editor, selecting a tile outside play mode re-runs the snapping.
 */
using UnityEngine;
using System.Collections.Generic;

namespace J {
public class JNode : FullInspector.BaseBehavior {
	public enum Type {
		Hex, Squre
	}
	
	public bool showAllFields = true;
	[FullInspector.InspectorShowIf("showAllFields")] public Type type;
	[FullInspector.InspectorShowIf("showAllFields")] public bool isWalkable = true;
	
	[HideInInspector] public float f, g, h;
	[HideInInspector] public JNode parent;

	[FullInspector.InspectorShowIf("showAllFields")] public List<JNode> adjacents_cross;
	[FullInspector.InspectorShowIf("showAllFields")] public List<JNode> adjacents_diagonal;
	[FullInspector.InspectorShowIf("showAllFields")] public bool isUnwalkableDiagonal;//대각선으로 이동불가능

	[FullInspector.InspectorShowIf("showAllFields")] public bool isOpen, isClosed;

	[FullInspector.InspectorShowIf("showAllFields")] public string tileCordinate;
	
	protected override void Awake() {
		Init();	}
	
	void Start ()
	{
		// Lists filled beforehand are kept as they are, and the scene-wide search is skipped.
		if (adjacents_cross.Count > 0 || adjacents_diagonal.Count > 0) return;
		
		JNode[] existingTiles = FindObjectsOfType<JNode>();
		
		switch (type)
		{
		case Type.Hex:
			
			for (int i=0; i<existingTiles.Length;i++) {
				if (Vector3.Distance(existingTiles[i].transform.position, transform.position) < 1.0f && existingTiles[i] != this) {
					adjacents_cross.Add(existingTiles[i]);
				}
			}

			break;
		case Type.Squre:
			
			for (int i=0; i<existingTiles.Length;i++) {
				// Square tiles count any other tile under 2 units away; e.g. one 1.2 away goes to
				// the cross list, one 1.8 away to the diagonal list, and one 2.5 away to neither.
				if (Vector3.Distance(existingTiles[i].transform.position, transform.position) < 2.0f && existingTiles[i] != this) {
					
					//십자
					if (Vector3.Distance(existingTiles[i].transform.position, transform.position) < 1.5f) {
						adjacents_cross.Add(existingTiles[i]);
					//대각선
					} else {
						adjacents_diagonal.Add(existingTiles[i]);	
					}
				}
			}
			
			break;
		default:
			break;
		}
		
	}
	
	void Init () {
		// If x rounds to 1.5, then 1.5 / 0.5 = 3, which formats as "003".
		tileCordinate = ((Methods.RoundToNearestMultiple(transform.localPosition.x, 0.5f))/0.5f).ToString("000")
			+"_"+((Methods.RoundToNearestMultiple(transform.localPosition.z, 0.3f)) / 0.3f).ToString("000");
		
		transform.localPosition = new Vector3(Methods.RoundToNearestMultiple(transform.localPosition.x, 0.5f)
											 ,0f, Methods.RoundToNearestMultiple(transform.localPosition.z, 0.3f));
	}
	
	void OnDrawGizmosSelected() {
		if (Application.isPlaying) return;
		Init();
	}
}

}
