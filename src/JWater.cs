/*
 * Finds the water's top surface height once at start, by casting a ray straight down from 1000
 * units above this object against only the chosen layers.
 */
using UnityEngine;

public class JWater : MonoBehaviour
{
    public GameObject p_ptcWaterSplash;
    public AudioClip audip_splashBig, audio_underWater;
    public LayerMask layerMask_forTopSurfacePosY;
    RaycastHit hit;
    public float topSurfacePosY;

    void Start()
    {
        if (Physics.Raycast(transform.position + Vector3.up * 1000f, Vector3.down,
            out hit, Mathf.Infinity, layerMask_forTopSurfacePosY))
        {
            // If nothing is hit, topSurfacePosY keeps whatever value it already had.
            topSurfacePosY = hit.point.y;
        }
    }
}
