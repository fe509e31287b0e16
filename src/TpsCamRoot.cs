/*
 * Orbit pivot for the third-person camera, and it does nothing until Init supplies the TpsInput to
 * follow. Yaw x and pitch y build up from the joystick look input. While sprinting, move.x steers
 * instead and pitch eases back to level. The position trails the target smoothly at a rotated
 * offset, and a short raycast from head height pulls the pivot in front of obstacles. TpsCam and
 * TpsInput read this transform's position, forward and right.
 */
using UnityEngine;

public class TpsCamRoot : MonoBehaviour
{
	public float followSpeed = 10f;
	public float x { get; private set; }
	public float y {get; private set;}

	public float distance = 10.0f;
	public float rotationSensitivity = 3.5f;

	public float yMinLimit = -20f;
	public float yMaxLimit = 80f;

	public Vector3 offset = new Vector3(0, 1.5f, 0.5f);

	private Quaternion rotation = Quaternion.identity;
	private float finalDist = 1.8f;

	private Vector3 smoothPosition;
	private TpsInput characterInput;
	private Joystic joystick;
	private Transform target;
	public LayerMask layerMask_forCam;
	RaycastHit hit;
	public AnimationCurve curve;

	void Awake()
	{
		joystick = FindObjectOfType<Joystic>();
		Vector3 angles = transform.eulerAngles;
		x = angles.y;
		y = angles.x;
		smoothPosition = transform.position;
	}

	void Start()
	{
	}

	public void Init (TpsInput tpsInput)
	{
		target = tpsInput.transform;
		characterInput = tpsInput;
		x = target.eulerAngles.y;
	}

	void LateUpdate()
	{
		if (target) {
			if (characterInput.isSprint) {
				// Sprint steering is scaled by deltaTime × 0.3, while the look path below adds raw
				// look input each frame.
				x += joystick.move.x * rotationSensitivity * Time.deltaTime * 0.3f;
				y = Mathf.Lerp(y, 0, Time.deltaTime * 3);
			}else{
				x += joystick.look.x * rotationSensitivity;
				// ClampAngle wraps the angle by 360 at most once, then clamps it to
				// yMinLimit..yMaxLimit.
				y = ClampAngle(y - joystick.look.y * rotationSensitivity, yMinLimit, yMaxLimit);
			}
			rotation = Quaternion.AngleAxis(x, Vector3.up) * Quaternion.AngleAxis(y, Vector3.right);

			transform.rotation = rotation;
			// Overwrites followSpeed every frame, so following tightens from 10 to 25 as zoom
			// rises.
			followSpeed = Mathf.Lerp(10, 25, joystick.zoomVal);
			smoothPosition = Vector3.Lerp(smoothPosition, target.position, Time.deltaTime * followSpeed);
			// With offset (0, 1.5, 0.5), subtracting 1.8 forward gives a local point 1.5 up and
			// 1.3 behind, rotated by the orbit.
			Vector3 posWithoutSmoothing = target.position + (rotation * (offset - Vector3.forward * 1.8f));
			Vector3 headPos = target.position + Vector3.up * offset.y;
			Ray ray = new Ray(headPos, posWithoutSmoothing - headPos);
			Debug.DrawRay(headPos, (posWithoutSmoothing - headPos).normalized * 2, Color.blue);

			// Only obstacles within 2 units count. The pulled-in point sits at 90% of the hit
			// distance, and the curve, read at half that distance, blends it with the smoothed
			// position. A hit at 1 unit gives a 0.9 pull-in with the curve read at 0.5.
			if (Physics.Raycast(ray, out hit, 2, layerMask_forCam)) {
				finalDist = Vector3.Distance(ray.origin, hit.point) * 0.9f;
				Vector3 pulledInPos = ray.origin + ray.direction  * finalDist;
				Vector3 smoothedPos = smoothPosition + (rotation * (offset - Vector3.forward * 1.8f));
				float alpha = curve.Evaluate(Vector3.Distance(ray.origin, hit.point) * 0.5f);
				transform.position = Vector3.Lerp(pulledInPos, smoothedPos, alpha);
			}else{
				transform.position = smoothPosition + (rotation * (offset - Vector3.forward * 1.8f));
			}
		}
	}

	private float ClampAngle(float angle, float min, float max) {
		if (angle < -360) {
			angle += 360;
		}
		if (angle > 360) {
			angle -= 360;
		}
		return Mathf.Clamp(angle, min, max);
	}
}
