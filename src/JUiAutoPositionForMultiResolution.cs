/*
 * Once, at Start, scales the object's local x by the current aspect ratio divided by the target
 * aspect ratio, leaving y and z as they are. A 2560x1080 screen against 1280x720 gives 2.370 /
 * 1.778 ≈ 1.333, so x 300 becomes about 400.
 */
using UnityEngine;

public class JUiAutoPositionForMultiResolution : MonoBehaviour {

    public Vector2 _targetResolution = new Vector2(1280f, 720f);

	void Start () {

        Vector2 _currentResolution = new Vector2(Screen.width, Screen.height);
        float _targetScreenRatio = _targetResolution.x / _targetResolution.y;
        float _currentScreenRatio = _currentResolution.x / _currentResolution.y;
        float _screenRatioRate = _currentScreenRatio / _targetScreenRatio;

        Vector3 curPos = transform.localPosition;
        transform.localPosition = new Vector3( curPos.x * _screenRatioRate, transform.localPosition.y, transform.localPosition.z);

	}
}
