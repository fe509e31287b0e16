using UnityEngine;

/// <summary>
/// isVisible: whether the character is on the main camera's screen, so remote IK can be skipped
/// while it is off-screen. Polls the body centre since the root carries no renderer.
/// </summary>
public class CullingChecker : MonoBehaviour
{
	public bool isVisible;
	const float centerHeight = 1f;

	void Update()
	{
		Camera cam = Camera.main;
		if (!cam)
		{
			isVisible = false;
			return;
		}
		Vector3 p = cam.WorldToScreenPoint(transform.position + Vector3.up * centerHeight);
		// A tenth of the screen as margin keeps a body whose centre just left the edge counted as seen.
		float mx = Screen.width * 0.1f, my = Screen.height * 0.1f;
		isVisible = p.z > 0 && p.x > -mx && p.x < Screen.width + mx && p.y > -my && p.y < Screen.height + my;
	}
}
