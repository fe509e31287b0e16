using System.Collections;
using UnityEngine;

namespace Cynotia
{
	/// <summary>
	/// Sits on the player root (with JSpaceshipMovement). Init builds the selected ship
	/// (User.ins.s1.myShips[0]) from Resources prefabFolder + its name through PhotonNetwork, so
	/// other players get a copy, parents it to the root and sets up movement, controls, collision
	/// checks and the camera's warp-in. Called again on every respawn.
	/// </summary>
	public class SpaceShipCustomizer : MonoBehaviour
	{
		const string prefabFolder = "spaceShips/";

		public void Init(string teamName)
		{
			var old = GetComponentInChildren<SpaceShip>();
			if (old) PhotonNetwork.Destroy(old.gameObject);

			SpaceShip.S s = User.ins.s1.myShips[0];
			GameObject go = PhotonNetwork.Instantiate(prefabFolder + s.name, transform.position, transform.rotation, 0);
			go.transform.parent = transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			SpaceShip ship = go.GetComponent<SpaceShip>();
			ship.Init(s, teamName);

			var move = GetComponent<JSpaceshipMovement>();
			move.Init(ship);
			move.Spawn_inAir();
			GetComponentInChildren<SpaceShipController>().Init(ship);
			GetComponentInChildren<JEventChecker>().Init(ship);

			StopCoroutine("IEnum_warpIn");
			StartCoroutine("IEnum_warpIn", ship);
		}

		/// <summary>
		/// The camera's warp-in (about 8 s), then its chase update, unless the ship is gone by then.
		/// </summary>
		IEnumerator IEnum_warpIn(SpaceShip ship)
		{
			var cam = GetComponentInChildren<SpaceshipCam>();
			cam.StopAllCoroutines();
			cam.ptc_warp.gameObject.SetActive(true);
			yield return cam.StartCoroutine("IEnum_warpIn");
			if (ship) cam.UpdateCam();
		}
	}
}
