/*
 * Waypoint that, in Awake, takes its JPath from the parent transform and its Detectable from its
 * own object; prevWp and nextWp link waypoints into a chain.
 */
using FullInspector;
using UnityEngine;

namespace J
{
    public class JWaypoint : BaseBehavior
    {
        public GameObject p_guideLine;


        JPath manager;
        public Detectable detectable;
        public JWaypoint prevWp;
        public JWaypoint nextWp;
        [HideInInspector]
        public JLine guideLine;
        public bool isControledByJPath = true; // JPath에서 조정하느냐 아니냐

        protected override void Awake()
        {
            manager = transform.parent.GetComponent<JPath>();
            detectable = GetComponent<Detectable>();
        }

        void Start()
        {
        }
    }
}
