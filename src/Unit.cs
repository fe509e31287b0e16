/*
 * Applies a unit's level at start. AI units get health and weapon power scaled by level, every
 * unit's gold reward is set to its level, and team is derived from layers 8 and 9.
 */
using UnityEngine;
using FullInspector;
using J;

public class Unit : BaseBehavior<FullSerializerSerializer>
{
    [UnityEngine.Range(1, 30)]
    public int lv = 1;
    public string unitName;
    public int prizeGold = 1;
    public bool isAi;
    public string team;
    void Start()
    {
        if (isAi)
        {
            var destroyable = GetComponentInChildren<J.Destroyable>();
            // Health grows 5% per level above 1. At level 11, hp is multiplied by 1.5 and weapon
            // power by 2.
            destroyable.hp*= (1+0.05f*(this.lv-1));
            var weapons = GetComponentsInChildren<Cynotia.Weapon>();
            foreach (var weapon in weapons)
            {
                weapon.pow *= (1+0.1f*(this.lv-1));	//공격력은 레벨당 10%씩 증가
            }
        }
        // The inspector value of prizeGold is always overwritten by the level.
        this.prizeGold = this.lv;
        // Objects on any other layer keep the team set in the inspector.
        if (this.gameObject.layer == 8) this.team = "blue";
        if (this.gameObject.layer == 9) this.team = "red";
    }
}
