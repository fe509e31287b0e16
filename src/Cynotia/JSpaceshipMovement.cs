/*
 * Drives the player ship's flight state. Init binds it to a SpaceShip and starts a 0.1 s loop that
 * turns the joystick zoom value into accelVal, boost state and booster-recharge audio. The Spawn
 * methods, Reset and IEnum_follow switch the ship between controllable, idle and follow modes.
 * Boost energy lives on ship.engine and is drained and refilled only by that loop, which needs
 * ship, joystic and the audio source set first.
 */
using FullInspector;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Cynotia
{
    public partial class JSpaceshipMovement : BaseBehavior
    {
        public float maxSpeed;
        public float speedDamp;
        public Vector2 velLocalXY;
        public ParticleSystem ptc_speedEffect;
        /// <summary>
        /// Acceleration command written every 0.1 s by IEnum_updateBoostControl; negative values
        /// come from the zoom band below 0.2.
        /// </summary>
        public float accelVal;

        [HideInInspector]
        public Vector2 lookLerp;
        [HideInInspector]
        public Vector2 lookLerp2;
        [HideInInspector]
        public bool canControl;
        [HideInInspector]
        public Transform shipBodyRoot;
        [HideInInspector]
        public SpaceShip ship;
        [HideInInspector]
        public float speedForward;

        float t;

        float x;
        float y;

        /// <summary>
        /// Sent to remote copies by SpaceShipNetworking along with speedForward.
        /// </summary>
        public Vector2 input;
        private Vector2 delayedJoysticMove;

        Vector3 pos;
        Quaternion rot;

        Vector3 vel = Vector3.zero;

        Vector3 velTarget;

        Joystic joystic;
        GameUiManager um;

        Engine.R engine;

        public bool isOnBoost;
        bool isOnPlayAudioBoostRecharge;
        public AudioClip sound_boosterRecharge;

        public GameObject p_warpOut;

        protected override void Awake()
        {
            base.Awake();
            joystic = FindObjectOfType<Joystic>();
            um = FindObjectOfType<GameUiManager>();
        }

        public void Init(SpaceShip ship)
        {
            enabled = true;
            this.ship = ship;
            shipBodyRoot = ship.transform;
            engine = ship.engine.r;

            Reset(true);

            StopAllCoroutines();
            StartCoroutine("IEnum_updateBoostControl");
        }

        public void Reset(bool isEnable)
        {
            StopCoroutine("IEnum_follow");
            speedForward = 0;
            lookLerp = Vector2.zero;
            lookLerp2 = Vector2.zero;
            // 0.3 lies between the 0.2 and 0.4 thresholds that the boost loop applies to the zoom
            // value.
            joystic.scrollBar_zoom.value = 0.3f;

            if (isEnable)
            {
                ptc_speedEffect.Play();
            }
            else
            {
                ptc_speedEffect.Stop();
            }
            audio.mute = !isEnable;
            enabled = isEnable;
        }

        /// <summary>
        /// Reset stops this by name, so it has to be started with the string form of
        /// StartCoroutine; it never ends on its own. The goal point 100 units behind the target is
        /// fixed at the start, while rotation follows the target's live position.
        /// </summary>
        public IEnumerator IEnum_follow(Transform target)
        {
            enabled = false;
            canControl = false;
            Vector3 pos = target.position;
            Vector3 targetFwd = target.forward;
            while (true)
            {
                rigidbody.MovePosition(Vector3.Lerp(rigidbody.position, pos - targetFwd * 100, Time.fixedDeltaTime * 3));
                rigidbody.MoveRotation(Quaternion.Lerp(rigidbody.rotation, Quaternion.LookRotation(target.position - rigidbody.position), Time.fixedDeltaTime * 3));
                yield return new WaitForFixedUpdate();
            }
        }

        public void Spawn_inBase()
        {
            this.pos = rigidbody.position;
            x = transform.eulerAngles.y;
            y = transform.eulerAngles.x;
            speedForward = 0;
            accelVal = 0;
            canControl = true;
        }

        public void Spawn_inAir()
        {
            // The body starts offset 20 units down and 5 back and eases to rest over 3 s after a 1
            // s delay, while control is granted at once.
            this.shipBodyRoot.transform.localPosition = new Vector3(0, -20, -5);
            LeanTween.moveLocal(shipBodyRoot.gameObject, Vector3.zero, 3)
                .setEase(LeanTweenType.easeOutExpo)
                .setDelay(1);
            this.pos = rigidbody.position;
            x = transform.eulerAngles.y;
            y = transform.eulerAngles.x;
            speedForward = 500;
            canControl = true;
        }

        IEnumerator IEnum_updateBoostControl()
        {
            // For controling boost from joystic.
            float leftTimeForBoostAvailable = 3;
            bool canControlBoost = true;
            while (true)
            {
                if (canControlBoost)
                {
                    // Bands of zoomVal: above 0.8 boosts, 0.4 to 0.8 accelerates, 0.2 to 0.4
                    // coasts, below 0.2 brakes. For example 0.9 gives accelVal (0.9-0.4)*1.1 =
                    // 0.55 and drains 0.63 energy per tick, 0.6 gives 0.16, and 0.1 gives -0.1.
                    if (joystic.zoomVal > 0.4f)
                    {
                        if (joystic.zoomVal > 0.8f)
                        {
                            leftTimeForBoostAvailable = 3;
                            isOnBoost = true;
                            ship.engine.boostEnergy -= joystic.zoomVal * 0.7f;
                            // Running dry locks boost control; leftTimeForBoostAvailable was just
                            // reset to 3, so the lockout below lasts about 30 ticks if the bar
                            // stays high.
                            if (ship.engine.boostEnergy <= 0)
                            {
                                ship.engine.boostEnergy = 0;
                                isOnBoost = false;
                                canControlBoost = false;
                            }
                            accelVal = (joystic.zoomVal - 0.4f) * 1.1f;
                        }
                        else
                        {
                            isOnBoost = false;
                            accelVal = (joystic.zoomVal - 0.4f) * 0.8f;
                        }
                    }
                    else if (joystic.zoomVal < 0.2f)
                    {
                        isOnBoost = false;
                        accelVal = joystic.zoomVal - 0.2f;
                    }
                    else
                    {
                        isOnBoost = false;
                        accelVal = 0;
                    }

                    // Recharge starts only after 3 s without boosting: the timer loses 0.1 per 0.1
                    // s tick, then energy gains 0.4 per tick, clamped to initBoostEnergy.
                    if (joystic.zoomVal <= 0.8f)
                    {
                        leftTimeForBoostAvailable -= 0.1f;
                        if (leftTimeForBoostAvailable <= 0)
                        {
                            if (ship.engine.boostEnergy < ship.engine.initBoostEnergy)
                            {
                                // Pitch and volume ramp up but their caps drop once energy passes
                                // 90% of the maximum; at 95% the pitch cap is 0.6-0.25 = 0.35 and
                                // the volume cap 0.75.
                                audio.pitch = Mathf.Min(audio.pitch + Time.fixedDeltaTime * 0.5f,
                                        0.6f - Mathf.Max(0, (ship.engine.boostEnergy / ship.engine.initBoostEnergy - 0.9f) * 5));
                                audio.volume = Mathf.Min(audio.volume + 0.2f,
                                        1 - Mathf.Max(0, (ship.engine.boostEnergy / ship.engine.initBoostEnergy - 0.9f) * 5));
                                ship.engine.boostEnergy += 0.4f;
                                ship.engine.boostEnergy = Mathf.Clamp(ship.engine.boostEnergy, 0, ship.engine.initBoostEnergy);
                            }
                            else
                            {
                                audio.volume = Mathf.Lerp(audio.volume, 0, 0.2f);
                                audio.pitch = 0.2f;
                                ship.engine.boostEnergy = ship.engine.initBoostEnergy;
                            }
                        }
                    }
                    else
                    {
                        audio.volume = Mathf.Lerp(audio.volume, 0, 0.2f);
                        audio.pitch = 0.2f;
                    }
                }
                else
                {
                    leftTimeForBoostAvailable -= 0.1f;
                    // While locked out with the bar still above 0.8, accelVal, the bar and zoomVal
                    // ease toward 0.4 and 0.8 each tick and snap there when the timer runs out; a
                    // bar at 0.8 or below restores control at once.
                    if (joystic.scrollBar_zoom.value > 0.8f)
                    {
                        accelVal = Mathf.Lerp(accelVal, 0.4f, 0.1f);
                        joystic.scrollBar_zoom.value = Mathf.Lerp(joystic.scrollBar_zoom.value, 0.8f, 0.1f);
                        joystic.zoomVal = Mathf.Lerp(joystic.zoomVal, 0.8f, 0.1f);

                        if (leftTimeForBoostAvailable <= 0)
                        {
                            accelVal = 0.4f;
                            joystic.zoomVal = 0.8f;
                            joystic.scrollBar_zoom.value = 0.8f;
                            canControlBoost = true;
                        }
                    }
                    else
                    {
                        canControlBoost = true;
                    }
                }

                yield return new WaitForSeconds(0.1f);
            }
        }
    }
}
