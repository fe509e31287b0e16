/*
 * Builds the workshop's column of ships and keeps the ship info panel in step with the camera.
 * Start uses the ship list from Static when there is one. It spawns each ship 10 units below the
 * previous one, swaps in the player's saved state for owned ships, and sets the camera's lower
 * bound. RtsCam then reports selections through OnItemSelected, which uses the vertical index to
 * choose which spawned ship the panel shows.
 */
using UnityEngine;
using System.Collections.Generic;
using J;

namespace Cynotia {
	public class WorkShopManager : FullInspector.BaseBehavior {
		public List<SpaceShip> ships;
		[HideInInspector]
		public List<SpaceShip> ins_ships;

		WorkShopUiManager ui;
		Vector2 lastPosIndex = new Vector2(0.5f, 0.5f);
		void Start() {
			var cam = FindObjectOfType<J.RtsCam>();
			cam.onItemSelected += OnItemSelected;
			// This runs before minPos is computed, so the bound uses the count of the ships shown.
			if(Static.ships_inShop != null) { ships = Static.ships_inShop; }
			// With 3 ships the bound becomes 10 - 2*10 = -10, while the ships sit at y 0, -10 and
			// -20.
			cam.minPos = new Vector2(cam.minPos.x, 10 - (ships.Count - 1) * 10);
			ui = GetComponent<WorkShopUiManager>();

			var shipsParent = (GameObject.Find("ships")).transform;
			for(int i = 0; i < ships.Count; i++) {
				var ship = Instantiate(ships[i]) as SpaceShip;
				ship.gameObject.name = ships[i].name;
				ship.transform.parent = shipsParent;
				ship.transform.localPosition = new Vector3(0, -10 * i, 0);
				var findShip = User.ins.s1.myShips.Find(x => x.name == ship.s.name);
				if(findShip != null) {
					ship.s = User.ins.s1.myShips.Find(x => x.name == ship.s.name);
				} 
				ins_ships.Add(ship);
			}
		}

		void OnItemSelected(float distRatioFromTarget, Vector2 posIndex) {
			// The panel slides from x 375 to 915 as the ratio goes from 0 to 0.5; a ratio of 0.25
			// gives 645, and Lerp clamps anything from 0.5 up at 915.
			ui.shipInfoPanel.root.localPosition = Vector3.Lerp(new Vector3(375, -62, 0), new Vector3(915, -62, 0), distRatioFromTarget * 2f);
			// The starting value (0.5, 0.5) differs from an index such as (0, 0), so the first
			// report refreshes the panel.
			if(posIndex != lastPosIndex)
				ui.shipInfoPanel.UpdateUi(ins_ships[(int)posIndex.y]);

			lastPosIndex = posIndex;
		}
	}
}
