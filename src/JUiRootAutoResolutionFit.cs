/*
 * Disables the UIRoot so it stops setting the scale itself, then multiplies the scale by current
 * aspect over target aspect: on all axes with hasScrollView, on x only otherwise. 1920x1080
 * against 1280x720 gives a factor of 1.
 */
using UnityEngine;

public class JUiRootAutoResolutionFit : MonoBehaviour
{
    public bool hasScrollView;
    public Vector2 targetResolution = new Vector2(1280, 720);
    
    void Start ()
    {
        GetComponent<UIRoot>().enabled = false;

        float targetScreenRatio = targetResolution.x / targetResolution.y;
        // Casting one operand keeps this from being integer division.
        float _currentScreenRatio = (float) Screen.width / Screen.height;

        if (hasScrollView)
        {
            transform.localScale = transform.localScale * _currentScreenRatio / targetScreenRatio;
        }
        else
        {
            transform.localScale = new Vector3(_currentScreenRatio / targetScreenRatio * transform.localScale.x, transform.localScale.y, transform.localScale.z);
        }
    }
}
