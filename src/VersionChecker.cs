using UnityEngine;

/// <summary>
/// Placeholder component that only logs on start.
/// </summary>
public class VersionChecker : MonoBehaviour {

	// Use this for initialization
	void Start () {
		print ("todo - version checker..");
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
