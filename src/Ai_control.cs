/*
 * Empty behaviour: its Start and Update methods do nothing.
 */
using UnityEngine;
using J;

public class Ai_control : MonoBehaviour {

	private void Start () {
	}
	
	// Update is called once per frame
	private void Update () {
	}
}
