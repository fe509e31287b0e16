/*
 * Photon sync for a ship: the owner streams position, rotation, movement input and speedForward.
 * Remote copies snap rotation and slide position toward the last received value. RPCs received on
 * the ship are dispatched to a child weapon looked up by GameObject name or to the Destroyable.
 */
using FullInspector;
using J;
using J.RadarEvent;
using System.Collections.Generic;
using UnityEngine;

namespace Cynotia
{
    public class SpaceShipNetworking : BaseBehavior
    {
        public Vector2 input;
        public float speedForward;

        Dictionary<string, Weapon> dic_weapons;

        Vector3 latestCorrectPos;
        Vector3 onUpdatePos;
        float fraction;

        Destroyable destroyable;
        JSpaceshipMovement move;

        void Awake()
        {
            base.Awake();

            // Keys are GameObject names, so two child weapons with the same name make Add throw,
            // and an RPC naming a missing weapon throws KeyNotFoundException.
            dic_weapons = new Dictionary<string, Weapon>();
            Weapon[] weapons = GetComponentsInChildren<Weapon>();
            for (int i = 0; i < weapons.Length; i++)
            {
                dic_weapons.Add(weapons[i].name, weapons[i].GetComponent<Weapon>());
            }
        }

        public void Init(bool isPViewMine)
        {
            // Disabled on the owner so FixedUpdate only interpolates remote copies; both positions
            // start at the current one so the first steps stay put.
            enabled = !isPViewMine;
            destroyable = GetComponent<Destroyable>();
            move = GetComponentInParent<JSpaceshipMovement>();
            latestCorrectPos = transform.position;
            onUpdatePos = transform.position;
        }

        public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            if (stream.isWriting)
            {
                Vector3 pos = transform.position;
                Quaternion rot = transform.rotation;

                stream.Serialize(ref pos);
                stream.Serialize(ref rot);

                // The reader must read the same four values in this order, and move must already
                // be set by Init.
                stream.Serialize(ref move.input);
                stream.Serialize(ref move.speedForward);
            }
            else
            {
                Vector3 pos = Vector3.zero;
                Quaternion rot = Quaternion.identity;

                // Received input and speedForward go into these fields, not into a
                // JSpaceshipMovement.
                input = Vector2.zero;
                speedForward = 0;

                stream.Serialize(ref pos);
                stream.Serialize(ref rot);

                stream.Serialize(ref input);
                stream.Serialize(ref speedForward);

                latestCorrectPos = pos;
                onUpdatePos = transform.position;
                fraction = 0;
                transform.rotation = rot;
            }
        }

        void FixedUpdate()
        {
            // fraction grows 0.1 per physics step, reaching the received position after 10 steps;
            // Lerp clamps at 1, so the body rests there until the next packet restarts from the
            // current spot.
            fraction += 0.1f;
            rigidbody.MovePosition(Vector3.Lerp(onUpdatePos, latestCorrectPos, fraction));
        }

        #region RPC

        [RPC]
        void StartFire(string weaponName)
        {
            dic_weapons[weaponName].OnRpc_startFire();
        }

        [RPC]
        void StopFire(string weaponName)
        {
            dic_weapons[weaponName].OnRpc_endFire();
        }

        [RPC]
        void Rpc_fireGuidedShot(string weaponName, Vector3 spawnPos, Quaternion spawnRot, int targetPViewId)
        {
            dic_weapons[weaponName].OnRpc_fireGuidedShot(spawnPos, spawnRot, targetPViewId);
        }

        [RPC]
        void Rpc_applyDmg(PhotonPlayer attacker, float dmg, Vector3 attackDir)
        {
            destroyable.OnRpc_applyDmg(attacker, dmg, attackDir);
        }

        [RPC]
        void Rpc_destroyThis(PhotonPlayer attacker)
        {
            destroyable.OnRpc_destroyThis(attacker);
        }

        #endregion
    }
}
