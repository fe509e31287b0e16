/*
 * Radar equipment whose detection radius starts from the inspector value captured in Init and
 * grows by 2 per level above 1. UpdateStat writes it to the SphereCollider, e.g. 1600 at lv 3
 * gives 1604.
 */
using UnityEngine;

public class Radar : Equipment
{
    public float rangeRadius = 1600;

    float initRangeRadius;

    public override void Init(S s)
    {
        base.Init(s);
        initRangeRadius = rangeRadius;
        UpdateStat(s);
    }

    public override void UpdateStat(S s)
    {
        base.UpdateStat(s);
        rangeRadius = initRangeRadius + (s.lv - 1) * 2;
        GetComponent<SphereCollider>().radius = rangeRadius;
    }

    public override string GetDescription()
    {
        return JLang.Get("Detection Range : ", "탐색 범위 : ") + rangeRadius.ToString("N0");
    }

    public override void Upgrade()
    {
        base.Upgrade();
    }

    public void SetAsDetectedObj(GameObject go)
    {
        
    }
}
