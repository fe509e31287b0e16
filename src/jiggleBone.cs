/*
 * Makes a bone trail its rest direction like a damped spring. A simulated point starts at boneAxis
 * times targetDistance from the bone; each LateUpdate pulls it toward that rest point, aims the
 * bone at it, adds extraRotation, and can squash or stretch the bone by how far the point lags.
 */
using UnityEngine;

public class jiggleBone : MonoBehaviour
{
	public bool debugMode = true;

	Vector3 targetPos;
	Vector3 dynamicPos;
	public Vector3 boneAxis = new Vector3(0,0,1);
	public float targetDistance = 2;
	public Vector3 upDirection = new Vector3(0,1,0);
	public Vector3 extraRotation = new Vector3(0,0,0);

	public float bStiffness = 0.1f;
	public float bMass = 0.9f;
	public float bDamping = 0.75f;
	public float bGravity = 0.75f;

	Vector3 force = new Vector3();
	Vector3 acc = new Vector3();
	Vector3 vel = new Vector3();

	public bool SquashAndStretch = true;
	public float sideStretch = 0.15f;
	public float frontStretch = 0.2f;

	void Awake()
	{
		Vector3 targetPos = transform.position + transform.TransformDirection(new Vector3(boneAxis.x*targetDistance,boneAxis.y*targetDistance,boneAxis.z*targetDistance));
		dynamicPos = targetPos;
	}
	
	void LateUpdate() {
		// LookAt and Rotate below replace this rotation, so the bone's final orientation is
		// rebuilt each frame.
		transform.rotation = new Quaternion();

		Vector3 boneAxisAbs = transform.TransformDirection(new Vector3(boneAxis.x*targetDistance,boneAxis.y*targetDistance,boneAxis.z*targetDistance));
		Vector3 upDirectionAbs = transform.TransformDirection(upDirection);

		Vector3 targetPos = transform.position + transform.TransformDirection(new Vector3(boneAxis.x*targetDistance,boneAxis.y*targetDistance,boneAxis.z*targetDistance));

		// Spring step runs once per frame, not scaled by Time.deltaTime, and bMass must be
		// nonzero. With defaults and an x gap of 1: force 0.1, acc about 0.111, vel gains about
		// 0.028, so the point moves about 0.128 in the first frame.
		force.x = (targetPos.x - dynamicPos.x) * bStiffness;
		acc.x = force.x / bMass;
		vel.x += acc.x * (1.0f-bDamping);

		force.y = (targetPos.y - dynamicPos.y) * bStiffness;
		// Gravity is a constant downward pull of bGravity/10, 0.075 with the default.
		force.y -= (bGravity / 10);
		acc.y = force.y / bMass;
		vel.y += acc.y * (1.0f-bDamping);

		force.z = (targetPos.z - dynamicPos.z) * bStiffness;
		acc.z = force.z / bMass;
		vel.z += acc.z * (1.0f-bDamping);
		
		dynamicPos += vel + force;
		transform.LookAt( dynamicPos, upDirectionAbs);
		Debug.DrawRay (transform.position, transform.forward * 10, Color.green);

		transform.Rotate(extraRotation,Space.Self);


		if (SquashAndStretch == true)
		{
			// Lag distance drives scale: axes where boneAxis is 0 shrink by lag times sideStretch,
			// the others grow by lag times frontStretch. With boneAxis (0,0,1), lag 0.5 and
			// defaults, scale becomes (0.925, 0.925, 1.1), replacing any authored localScale.
			Vector3 dynamicPosScalingCheck = dynamicPos - targetPos;
			float scalingAmount = dynamicPosScalingCheck.magnitude;
			float scalingAmountX;
			float scalingAmountY;
			float scalingAmountZ;
			
			if (boneAxis.x == 0) 
			{
				scalingAmountX = ( 1 + (-scalingAmount*sideStretch) );
			} 
			else 
			{
				scalingAmountX = ( 1 + (scalingAmount*frontStretch) );
			}
			
			if (boneAxis.y == 0) 
			{
				scalingAmountY = ( 1 + (-scalingAmount*sideStretch) );
			} 
			else 
			{
				scalingAmountY = ( 1 + (scalingAmount*frontStretch) );
			}
			
			if (boneAxis.z == 0) 
			{
				scalingAmountZ = ( 1 + (-scalingAmount*sideStretch) );
			} 
			else 
			{
				scalingAmountZ = ( 1 + (scalingAmount*frontStretch) );
			}
			
			
			
			transform.localScale = new Vector3(scalingAmountX,scalingAmountY,scalingAmountZ);
		}

		
		if (debugMode == true)
		{
			Debug.DrawRay(transform.position, boneAxisAbs, Color.blue);
			Debug.DrawRay(transform.position, upDirectionAbs, Color.green);
			Debug.DrawRay(targetPos, Vector3.up*0.2f, Color.yellow);
			Debug.DrawRay(dynamicPos, Vector3.up*0.2f, Color.red);
		}
		
	}

	/// <summary>
	/// Builds a frame at eye whose x axis points from target to eye, with z = up × x and y = z × x,
	/// and returns its inverse, which maps world points into that frame.
	/// </summary>
	public static Matrix4x4 LookAtFromX ( Vector3 eye, Vector3 target, Vector3 up ) {
		
		Vector3 xAxis = eye - target;
		xAxis.Normalize();
		
		Vector3 zAxis = Vector3.Cross( up, xAxis );
		Vector3 yAxis = Vector3.Cross( zAxis, xAxis );
		
		Matrix4x4 lookAt = new Matrix4x4();
		lookAt.SetColumn( 0, new Vector4( xAxis.x, xAxis.y, xAxis.z, 0 ) );
		lookAt.SetColumn( 1, new Vector4( yAxis.x, yAxis.y, yAxis.z, 0 ) );
		lookAt.SetColumn( 2, new Vector4( zAxis.x, zAxis.y, zAxis.z, 0 ) );
		lookAt.SetColumn( 3, new Vector4( eye.x, eye.y, eye.z, 1 ) );
		
		return lookAt.inverse;
	}

	public static Quaternion QuaternionFromMatrix(Matrix4x4 m) {
		Quaternion q = new Quaternion();
		// Component sizes come from the diagonal, clamped at 0 so rounding cannot feed Sqrt a
		// negative; x, y and z then take signs from the off-diagonal differences, and w stays
		// nonnegative. The identity gives (0,0,0,1).
		q.w = Mathf.Sqrt( Mathf.Max( 0, 1 + m[0,0] + m[1,1] + m[2,2] ) ) / 2; 
		q.x = Mathf.Sqrt( Mathf.Max( 0, 1 + m[0,0] - m[1,1] - m[2,2] ) ) / 2; 
		q.y = Mathf.Sqrt( Mathf.Max( 0, 1 - m[0,0] + m[1,1] - m[2,2] ) ) / 2; 
		q.z = Mathf.Sqrt( Mathf.Max( 0, 1 - m[0,0] - m[1,1] + m[2,2] ) ) / 2; 
		q.x *= Mathf.Sign( q.x * ( m[2,1] - m[1,2] ) );
		q.y *= Mathf.Sign( q.y * ( m[0,2] - m[2,0] ) );
		q.z *= Mathf.Sign( q.z * ( m[1,0] - m[0,1] ) );
		return q;
	}


}
