/*
 * Empty behaviour: its Start and Update methods do nothing.
 */
using UnityEngine;

public class AI_verticalMissileShip : MonoBehaviour {

	private void Start () {
	
	}
	
	// Update is called once per frame
	private void Update () {
	
	}
}
