/*
 * Routes the ship's collisions by the other collider's tag. A "RedBean" hit fires every UnityEvent
 * in actions_onRedbeanAcquired in list order. Any other tag deals 10 damage through the ship's
 * Destroyable, using the first contact's normal as the direction.
 */
using J;
using J.RadarEvent;
using J.RadarEvent.ActiveEvent;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Cynotia
{
    public class JEventChecker : FullInspector.BaseBehavior
    {
        public List<UnityEvent> actions_onRedbeanAcquired;

        Destroyable destroyable;

        protected override void Awake()
        {
            base.Awake();
        }

        /// <summary>
        /// Must run before the first non-RedBean collision, since destroyable is only assigned
        /// here.
        /// </summary>
        public void Init(SpaceShip ship)
        {
            destroyable = ship.GetComponent<Destroyable>();
        }

        void OnCollisionEnter(Collision col)
        {
            switch (col.collider.tag)
            {
                case "RedBean":
                    foreach (var action in actions_onRedbeanAcquired)
                    {
                        action.Invoke();
                    }
                    break;
                default:
                    destroyable.ApplyDmg(new DamageInfo(col.contacts[0].normal, 10));
                    break;
            }
        }

        void ApplyDmg(DamageInfo dmgInfo)
        {
            destroyable.ApplyDmg(dmgInfo);
        }
    }
}
