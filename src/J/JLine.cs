using UnityEngine;

namespace J
{
	/// <summary>
	/// Guide line drawn between waypoints (JWaypoint.p_guideLine); JPath does not activate it yet.
	/// </summary>
	public class JLine : MonoBehaviour
	{
	}
}
