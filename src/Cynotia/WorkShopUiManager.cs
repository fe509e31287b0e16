/*
 * Drives the workshop's ship info panel and the way back to the lobby. The nested panel rebuilds
 * one row per equipment piece for the chosen ship and shows either buy or select controls. The
 * first entry of User.ins.s1.myShips is the active ship: buying a ship inserts it at the front,
 * and selecting one moves it there. Start must call Init before the panel's buttons respond.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Cynotia {
	public class WorkShopUiManager : FullInspector.BaseBehavior {
		public ShipInfoPanel shipInfoPanel;
		[Serializable]
		public class ShipInfoPanel {
			public Transform root;
			public UILabel lb_shipName;
			public GameObject btn_buy;
			public GameObject btn_select;
			public GameObject btn_selected;
			public Transform equipLiRoot;
			public GameObject p_li_weapon;
			public List<GameObject> li_equips;
			public UITexture uiTex_goldOrCashIcon;
			public UILabel lb_price;

			private SpaceShip ship;

			public void Init() {
				UIEventListener.Get(btn_buy).onClick += OnClick_buy;
				UIEventListener.Get(btn_select).onClick += OnClick_select;
			}
			public void UpdateUi(SpaceShip ship) {
				this.ship = ship;
				lb_shipName.text = ship.name;
				var equips = new List<Equipment>();
				equips.Add(ship.radar);
				equips.Add(ship.body);
				equips.Add(ship.engine);
				equips.Add(ship.shield);
				foreach(var w in ship.weapons) {
                    equips.Add(w);
                }

				// Old rows are destroyed before new ones are built, so rows never pile up between
				// ships.
				li_equips.ForEach(x => Destroy(x));
				li_equips.Clear();
				var isMyShip = User.ins.s1.myShips.Exists(x => x.name == ship.s.name);
				for(int i = 0; i < equips.Count; i++) {
					var li = Instantiate(p_li_weapon) as GameObject;
					li.transform.parent = equipLiRoot;
					li.transform.localScale = Vector3.one;
					// Rows are spaced 90 units downward from 144, so five pieces sit at 144, 54,
					// -36, -126 and -216.
					li.transform.localPosition = new Vector3(0, 144 - i * 90, 0);
					li.GetComponent<LiWeapon>().Init(equips[i], isMyShip);

					li_equips.Add(li);
				}

				if(isMyShip) {
					// An owned ship shows the "selected" marker only when it is first in myShips.
					if(ship.s.name == User.ins.s1.myShips[0].name) {
						btn_select.SetActive(false);
						btn_selected.SetActive(true);
					} else {
						btn_select.SetActive(true);
						btn_selected.SetActive(false);
					}
					btn_buy.SetActive(false);
				} else {
					btn_buy.SetActive(true);
					btn_select.SetActive(false);
					btn_selected.SetActive(false);

					// 가격 표시
					if(ship.priceGold > 0) {
						uiTex_goldOrCashIcon.mainTexture = App.ins.r.gold.icon;
						lb_price.text = ship.priceGold.ToString("0");
					}
					// When both prices are set, the cash icon and price win, because this check
					// runs last.
					if(ship.priceCash > 0) {
						uiTex_goldOrCashIcon.mainTexture = App.ins.r.cash.icon;
						lb_price.text = ship.priceCash.ToString("0");
					}
				}
			}
			void OnClick_buy(GameObject go) {
				print("?????");
				Action Add = () => {
					// The bought ship goes to the front of myShips, which also makes it the active
					// ship.
					User.ins.s1.myShips.Insert(0, ship.s);
					User.ins.Save();
					UpdateUi(ship);
					JUi.instance.PopMessage(JUi.MsgType.Notice, ship.name + JLang.Get( " purchased.", " 구매됨"), 1.5f);
				};
				if(ship.priceGold > 0) {
					User.ins.ChangeGold(-ship.priceGold, Add);
				}
				if(ship.priceCash > 0) {
					User.ins.ChangeCash(-ship.priceCash, Add);
				}
			}
			void OnClick_select(GameObject go) {
				Debug.Log(ship.s.name);
				// The select button is shown only for owned ships, so the lookup finds the ship's
				// saved entry, which is then moved to the front.
				var myShip = User.ins.s1.myShips.Find(x => x.name == ship.s.name);
				User.ins.s1.myShips.Remove(myShip);
				User.ins.s1.myShips.Insert(0, myShip);
				User.ins.Save();
				UpdateUi(ship);
			}
		}

		public GameObject btn_back;
		void Start() {
			UIEventListener.Get(btn_back).onClick += OnClick_back;
			shipInfoPanel.Init();
		}

		void Update() {
			// Escape returns to the lobby the same way as the back button.
			if(Input.GetKeyDown(KeyCode.Escape)) {
				OnClick_back(null);
			}
		}

		public void OnClick_back(GameObject go) {
			App.ins.LoadLevel("cynotia_2_lobby");
		}
	}
}
