using UnityEngine;

/// <summary>
/// On-screen controls of both games. In touch mode the left half of the screen is a floating
/// stick (move: offset in pixels from where the finger landed, up to maxRadius) and a finger on
/// the right half looks (look: its movement this frame). Otherwise move comes from the
/// Horizontal/Vertical axes (full tilt = maxRadius) and look from "Mouse X"/"Mouse Y"; the mouse
/// wheel drives the zoom bar. look is scaled by deltaPosScale. zoomVal and crouchVal follow their
/// scroll bars whenever a bar's value changes.
/// </summary>
public class Joystic : MonoBehaviour
{
	public Vector2 move;
	public Vector2 look;
	public float zoomVal;
	public float crouchVal = 1;
	public float deltaPosScale = 1;
	const float maxRadius = 150;
	const float touchLookScale = 0.02f;
	public bool isTouchMode;
	public int fingerIdL = -1;

	public UIScrollBar scrollBar_zoom;
	public UIScrollBar scrollBar_crouch;
	public GameObject btn_fire;
	public GameObject btn_reload;
	public GameObject btn_sprint;
	public GameObject btn_jump;
	public UIWidget btn_crouchBg;
	public UIWidget btn_dodge;

	int fingerIdR = -1;
	Vector2 leftClickPos;
	Vector2 leftFingerPos;
	Vector2 lastRightPos;
	float lastZoomBar = -1, lastCrouchBar = -1;

	void Awake()
	{
		if (Application.platform == RuntimePlatform.Android) isTouchMode = true;
		// The crouch button steps the crouch bar stand (1) -> crouch (0.5) -> prone (0) -> stand before the
		// character's own handler reads crouchVal.
		if (btn_crouchBg) UIEventListener.Get(btn_crouchBg.gameObject).onClick += go =>
		{
			crouchVal = crouchVal > 0.7f ? 0.5f : crouchVal > 0.3f ? 0 : 1;
			if (scrollBar_crouch) scrollBar_crouch.value = lastCrouchBar = crouchVal;
		};
	}

	void Update()
	{
		if (isTouchMode) UpdateTouch();
		else
		{
			move = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical")) * maxRadius;
			look = new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y")) * deltaPosScale;
			float wheel = Input.GetAxis("Mouse ScrollWheel");
			if (wheel != 0 && scrollBar_zoom) scrollBar_zoom.value += wheel;
		}
		if (scrollBar_zoom && scrollBar_zoom.value != lastZoomBar) zoomVal = lastZoomBar = scrollBar_zoom.value;
		if (scrollBar_crouch && scrollBar_crouch.value != lastCrouchBar) crouchVal = lastCrouchBar = scrollBar_crouch.value;
	}

	void UpdateTouch()
	{
		Touch[] touches = Input.touches;
		int l = -1, r = -1;
		for (int i = 0; i < touches.Length; i++)
		{
			if (touches[i].position.x < Screen.width * 0.5f) { if (l < 0) l = i; }
			else if (r < 0) r = i;
		}
		if (l < 0) move = Vector2.zero;
		else
		{
			leftFingerPos = touches[l].position;
			if (fingerIdL < 0) leftClickPos = leftFingerPos;
			move = Vector2.ClampMagnitude(leftFingerPos - leftClickPos, maxRadius);
		}
		fingerIdL = l;
		look = r >= 0 && fingerIdR >= 0 ? (touches[r].position - lastRightPos) * touchLookScale * deltaPosScale : Vector2.zero;
		if (r >= 0) lastRightPos = touches[r].position;
		fingerIdR = r;
	}

	public void SetZoomZero()
	{
		zoomVal = 0;
		if (scrollBar_zoom) scrollBar_zoom.value = 0;
	}

	/// <summary>
	/// Sprint start: the stick origin moves one full radius below the finger, so the stick reads
	/// full forward and sideways finger movement steers.
	/// </summary>
	public void ResetLeftClickPos()
	{
		if (fingerIdL >= 0) leftClickPos = leftFingerPos - Vector2.up * maxRadius;
	}

	/// <summary>
	/// Sprint end: the stick re-centres under the finger.
	/// </summary>
	public void ResetLeftClickPos_afterSprint()
	{
		if (fingerIdL >= 0) leftClickPos = leftFingerPos;
	}

	public void SetActive_crouchScrollBar(bool isActive)
	{
		scrollBar_crouch.gameObject.SetActive(isActive);
	}
}
