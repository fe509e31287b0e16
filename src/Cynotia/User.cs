/*
 * Keeps one persistent player object across scene loads and persists its ship list through
 * PlayerPrefs. The first instance becomes User.ins and loads saved data. Any later copy destroys
 * its own GameObject. Ship state lives in S1, which is serialized with FullSerializer under the
 * project name plus "UserS1". When no save exists, it is rebuilt from the scene ships at level 1.
 */
using UnityEngine;
using System.Collections.Generic;
using J;
using FullInspector;
namespace Cynotia
{
    public class User : J.User
    {
        public S1 s1;
        public List<SpaceShip> myShips;
        public class S1
        {
            public List<SpaceShip.S> myShips;
        }
        public Stage selectedStage;
        public static User ins;
        /// <summary>
        /// base.Awake and Load run only for the surviving instance, after it is registered as ins.
        /// </summary>
        protected override void Awake()
        {
            if (ins)
            {
                Destroy(gameObject);
            }
            else
            {
                User.ins = this;
                DontDestroyOnLoad(gameObject);
                base.Awake();
                Load();
            }
        }
        public override void Save()
        {
            base.Save();
            // The key must match the one built in Load, where the App is found by scene lookup
            // rather than App.ins.
            string json = SerializationHelpers.SerializeToContent<S1, FullInspector.FullSerializerSerializer>(this.s1);
            PlayerPrefs.SetString(App.ins.projectName + "UserS1", json);
        }
        public override void Load()
        {
            base.Load();
            string key = FindObjectOfType<App>().projectName + "UserS1";
            if (PlayerPrefs.HasKey(key))
            {
                this.s1 = SerializationHelpers.DeserializeFromContent<S1, FullInspector.FullSerializerSerializer>(PlayerPrefs.GetString(key));
            }
            else
            {
                print("키없음...");
                // With no save key, s1 and its list must already be set, for example by the
                // inspector, because they are not created here.
                s1.myShips.Clear();
                foreach (var ship in this.myShips)
                {
                    this.s1.myShips.Add(ship.s);
                    
                    // Every part, weapon and equip level is reset to 1 for a fresh profile.
                    ship.radar.s.lv = 1;
                    ship.body.s.lv = 1;
                    ship.shield.s.lv = 1;
					ship.engine.s.lv = 1;
                    foreach (var weapon in ship.weapons)
                    {
                        weapon.s.lv = 1;
                    }

                    foreach (var equip in ship.s.equips)
                    {
                        equip.lv = 1;
                    }
                }
            }
        }

		/// <summary>
		/// Inspector button that rebuilds s1 from the scene's ships, naming each ship's state after
		/// its GameObject.
		/// </summary>
		[InspectorButton("UpdateUser")]
		void UpdateUser()
		{
			s1 = new S1();
			s1.myShips = new List<SpaceShip.S>();
			foreach(var ship in myShips)
			{
				ship.s.name = ship.gameObject.name;
				s1.myShips.Add(ship.s);
			}
		}
    }
}
