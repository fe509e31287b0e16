/*
 * Hooks the scene's "btn_fire" button so each click calls StartFire on the weapon selected on the
 * ship at Init; each further Init adds another click handler.
 */
using UnityEngine;

namespace Cynotia
{
    public class SpaceShipController : FullInspector.BaseBehavior
    {
        public Weapon selectedWeapon;
        GameObject btn_fire;

        public void Init(SpaceShip ship)
        {
            btn_fire = GameObject.Find("btn_fire");
            UIEventListener.Get(btn_fire).onClick += OnClick_fire;

            selectedWeapon = ship.selectedWeapon;
        }

        void OnClick_fire(GameObject go)
        {
            selectedWeapon.StartFire();
        }
    }
}
