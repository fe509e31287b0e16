/*
 * Ship root that owns its equipment references and its serializable build S, and wires team
 * layers, detection and networking when Init runs. Remote copies rebuild S from the owner's Photon
 * custom properties in Start, and the workshop scene inits a local blue preview. In the editor the
 * build is regenerated from the assigned equipment whenever the object is selected.
 */
using FullInspector;
using J;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cynotia
{
    public class SpaceShip : BaseBehavior<FullSerializerSerializer>
    {
        [Serializable]
        public class S
        {
            /// <summary>
            /// Read back from the owner's "shipData" property with FullSerializer in Start; equips
            /// entries are matched to equipment by name.
            /// </summary>
            public string name;
            public List<Equipment.S> equips;
            public int lv = 1;
        }

        public S s;

        public int priceGold;
        public int priceCash;

        public Weapon selectedWeapon;

        public Detector detector;
        public Radar radar;
        public Body body;
        public Engine engine;
        public Shield shield;
        public List<Weapon> weapons;

        GameUiManager um;

        PhotonView pView;

        SpaceshipCam cam;

        void Awake()
        {
            base.Awake();

            pView = GetComponent<PhotonView>();

            cam = FindObjectOfType<SpaceshipCam>();
            um = FindObjectOfType<GameUiManager>();
        }

        void Start()
        {
            if (Application.loadedLevelName == "cynotia_3_workShop")
            {
                engine.gameObject.SetActive(false);
                Init(s, "blue");
            }
            else
            {
                if (pView.isMine == false)
                {
                    // Copies this client owns are not initialized here.
                    string json = (string)pView.owner.customProperties["shipData"];
                    print(json);
                    s = FullInspector.SerializationHelpers.DeserializeFromContent<S, FullInspector.FullSerializerSerializer>(json);
                    Init(s, (string)pView.owner.customProperties["team"]);
                }
            }
        }

        void OnDisable()
        {
            if (pView.isMine)
            {
                if (um)
                {
                    um.HideControlAndAttackUi();
                }
                if (cam)
                {
                    cam.Reset();
                }
            }
        }

        public void Init(S s, string teamName)
        {
            this.s = s;
            // Networking is set up first so interpolation is enabled only on remote copies.
            GetComponent<SpaceShipNetworking>().Init(pView.isMine);

            List<Equipment> equips = new List<Equipment>();
            equips.Add(radar);
            equips.Add(body);
            equips.Add(engine);
            equips.Add(shield);
            foreach (Weapon w in weapons)
            {
                equips.Add(w);
            }

            foreach (Equipment.S e in s.equips)
            {
                // Every name in s.equips must match an attached equipment's s.name; an unmatched
                // name leaves equip null and the Init call throws.
                Equipment equip = equips.Find(x => x.s.name == e.name);
                equip.Init(e);
            }

            // Blue puts the whole hierarchy on layer 8 with shield 20 and radar 24, red uses 9, 21
            // and 25; any other team name leaves layers and the detector untouched.
            if (teamName == "blue")
            {
                foreach (Transform go in this.GetComponentsInChildren<Transform>())
                {
                    go.gameObject.layer = 8;
                }
                shield.gameObject.layer = 20;
                radar.gameObject.layer = 24;

                detector.Init(24);
            }
            else if (teamName == "red")
            {
                foreach (Transform go in this.GetComponentsInChildren<Transform>())
                {
                    go.gameObject.layer = 9;
                }
                shield.gameObject.layer = 21;
                radar.gameObject.layer = 25;

                detector.Init(25);
            }

            if (pView.isMine)
            {
                radar.collider.enabled = true;
                detector.collider.enabled = true;

                // The owning client re-runs InitByEventCaster on every Detectable in the scene,
                // other ships included.
                var detectables = FindObjectsOfType<Detectable>();
                for (int i = 0; i < detectables.Length; i++)
                {
                    detectables[i].InitByEventCaster();
                }
            }
            else
            {
                // Workshop previews stop here and keep their Detectable uninitialized; other
                // remote ships also get their engine object switched off.
                if (Application.loadedLevelName == "cynotia_3_workShop")
                {
                    return;
                }

                GetComponent<Detectable>().InitByEventCaster();
                engine.gameObject.SetActive(false);
            }
        }

        void OnDrawGizmosSelected()
        {
            if (Application.isPlaying) return;

            gameObject.name = s.name;

            // Rebuilt in the same order Init lists the equipment, and the Destroyable takes its hp
            // and shieldHp from body and shield.
            s.equips.Clear();
            s.equips.Add(radar.s);
            s.equips.Add(body.s);
            s.equips.Add(engine.s);
            s.equips.Add(shield.s);
            foreach (Weapon w in weapons)
            {
                s.equips.Add(w.s);
            }

            var dest = GetComponent<Destroyable>();
            dest.shieldHp = shield.hp;
            dest.hp = body.hp;
            dest.canEditStat = false;
        }
    }
}
