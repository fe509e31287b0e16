using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SingleGameManager : MonoBehaviour
{
    [System.Serializable]
	public class AllowedItem
	{
		public ItemInfo.Type type;
		public int initBulletQuantity;
	}
	
    public List<AllowedItem> allowedItems;

    IEnumerator Start()
    {
        // A step of 0.04 s gives 25 physics updates per second.
        Time.fixedDeltaTime = 0.04f;

        // Two frames pass first, so the Start methods of scene objects have already run.
        yield return null;yield return null;

        // An item stays enabled only if some allowed entry's type equals its index; a kind the
        // player has no item of is left empty.
        for (int i = 0; i < TpsUser.ins.equipedItems.Count; i++)
        {
            if (TpsUser.ins.equipedItems[i] == null) continue;
            if (allowedItems.Exists(x => { return (int)x.type == i; }))
            {
                TpsUser.ins.equipedItems[i].isDisabled = false;
                TpsUser.ins.equipedItems[i].bulletQuantity = allowedItems.Find(x => (int)x.type == i).initBulletQuantity;
            }
            else
                TpsUser.ins.equipedItems[i].isDisabled = true;
        }

        ItemSelector.ins.Init();
    }

    void Update()
    {
    }
}
