/*
 * Fades both trail renderers with the parent ship's forward speed. The speed comes from the local
 * movement component when one exists, and otherwise from the networked ship component.
 */
using UnityEngine;
using Cynotia;

public class TrailControl : MonoBehaviour
{
    public TronTrail trailL;
    public TronTrail trailR;
    JSpaceshipMovement move;
    SpaceShipNetworking net;
    void Start ()
    {
        this.move = GetComponentInParent<JSpaceshipMovement>();
        this.net = GetComponentInParent<SpaceShipNetworking>();
    }
    void FixedUpdate ()
    {
        if(this.move)
        {
            // Lerp clamps, so a speed of 200 gives alpha 0.6 and any speed of about 333 or above
            // gives full alpha.
            this.trailL.alpha = Mathf.Lerp(0,1, move.speedForward*0.003f);
            this.trailR.alpha = Mathf.Lerp(0,1, move.speedForward*0.003f);
        }
        else
        {
            this.trailL.alpha = Mathf.Lerp(0,1, net.speedForward*0.003f);
            this.trailR.alpha = Mathf.Lerp(0,1, net.speedForward*0.003f);
        }
    }
}
