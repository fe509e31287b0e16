/*
 * Represents one lobby map tile: whether it is purchased, walkable or purchasable, its material
 * and price icons, and a countdown until its stage can be tried again. State comes from the tile's
 * Stage and the neighbours reached through its JNode's cross adjacents. Init is the central
 * refresh, and Start, saved-data loading and Purchase all lead into it. Purchase also re-runs Init
 * on the neighbours so their purchasability is recomputed. The lobby manager's selection event
 * swaps materials between Init calls, and an editor-only gizmo hook previews the same look outside
 * play mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using FullInspector;
using J;

namespace Cynotia
{
    public class Tile : BaseBehavior<FullSerializerSerializer>
    {
        public Category category;
        public Texture2D icon;
        public List<JLangData> tileNames;
        public List<JLangData> description;
        public bool isWalkable = true;
        public bool canPurchase = true;
        /// <summary>
        /// Invoked with this tile's stage when the info panel's enter button is clicked.
        /// </summary>
        public UnityEvent<Stage> action_onClickStart;
        public Stage stage;
        public R r;
        /// <summary>
        /// Groups the materials, icons and text meshes the tile switches between to show its state.
        /// </summary>
        [System.Serializable]
        public class R
        {
            public Material mat_selected;
            public Material mat_deselected;
            public Material mat_forUnwalkable;		
            public Material mat_forCanPurchased;
            public Material mat_forCanNotPurchsed;
            public Material mat_forEnemyTerritory;
            public Material mat_underConstruction;
            public GameObject icon_gold;
            public GameObject icon_cash;
            public GameObject icon_main;
            public TextMesh text_costGold;
            public TextMesh text_costCash;
            public TextMesh text_main;
			public TextMesh text_leftTime;
			public Transform leftTimeSlideBar;
            public Color color_mainIcon;
        }
        public enum Category
        {
            UnderConstruction,
            Default,
            Shop,
            MultiPlayGame,
        }
		[HideInInspector]
		public float leftTimeForTrial;
		[HideInInspector]
		public J.JNode node;
		SingleLobbyManager manager;
		Material tempMat_icon;
        /// <summary>
        /// Subscribes to the lobby manager's selection event and hides the countdown UI. Init is
        /// deferred one frame.
        /// </summary>
        IEnumerator Start()
        {
            this.manager = FindObjectOfType<SingleLobbyManager>();
            this.node = GetComponent<JNode>();
            this.manager.onTileSelected += this.OnAnyTileSelected;
			r.leftTimeSlideBar.parent.gameObject.SetActive(false);
			r.text_leftTime.gameObject.SetActive(false);
            yield return null;
            this.Init();
        }
        /// <summary>
        /// Save format is the node coordinate, a slash, then the stage's own save string.
        /// </summary>
        public string GetDataToBeSaved()
        {
            return this.node.tileCordinate +"/" + this.stage.GetSaveData();
        }
        /// <summary>
        /// The coroutine is started by name, so the data string is passed as its single argument.
        /// </summary>
        public void SetDataFromSaved(string data)
        {
            this.StartCoroutine("IEnum_setDataFromSaved", data);
        }
        IEnumerator IEnum_setDataFromSaved(string data)
        {
            this.stage.InitFromSavedData(data);
            // Init waits one frame after the stage has absorbed the saved data.
            yield return null;
            this.Init();
        }
        /// <summary>
        /// The purchased flag is set before the neighbours refresh because their Init reads this
        /// tile's flag to decide whether they may be bought.
        /// </summary>
        public void Purchase()
        {
            this.stage.s.isPurchased = true;
            this.Init();
            foreach (JNode adjacent in this.node.adjacents_cross)	//현재 스테이지와 연결된, 구매되있지 않던 스테이지들도 구매 가능하게 리프레쉬 시킴.
            {
                adjacent.GetComponent<Tile>().Init(); 
            }
        }
		/// <summary>
		/// Shows a shrinking bar and mm:ss text, refreshed once per second, until the trial
		/// interval has elapsed, then hides both again.
		/// </summary>
		IEnumerator IEnum_checkLeftTimeForNextTrial()
		{
			r.leftTimeSlideBar.parent.gameObject.SetActive(true);
			r.text_leftTime.gameObject.SetActive(true);
			while(true)
			{
				// Example: lastPlayTime 1000, trialInterval 300, now 1100 gives 200 seconds left,
				// and the bar below scales to 200/300 ≈ 0.67 wide. The clamp keeps it from going
				// negative once the interval has passed.
				this.leftTimeForTrial = Mathf.Max(0, (float)(stage.s.lastPlayTime + stage.trialInterval - J.Methods.now));
				r.leftTimeSlideBar.localScale = new Vector3(this.leftTimeForTrial/stage.trialInterval, 1, 1);
				r.text_leftTime.text = J.Methods.GetMinuteAndSecond(this.leftTimeForTrial);
				if(this.leftTimeForTrial <= 0)
				{
					break;
				}
				yield return new WaitForSeconds(1);
			}
			r.leftTimeSlideBar.parent.gameObject.SetActive(false);
			r.text_leftTime.gameObject.SetActive(false);
		}
        /// <summary>
        /// Only swaps the material, so the highlight lasts until the next selection event or Init.
        /// </summary>
        void OnAnyTileSelected(Tile selectedTile)
        {
            switch (this.category)
            {
                case Category.UnderConstruction:
                    break;
                default: 
                    // Tiles left non-purchasable by Init ignore selection entirely and keep their
                    // current material.
                    if (!this.canPurchase) return;
                    if (this.stage.s.isPurchased)
                    {
                        if (selectedTile == this)
                        {
                            this.renderer.material = this.r.mat_selected;
                        }
                        else
                        {
                            // Walkable purchased tiles return to the plain deselected look.
                            // Blocked ones keep the unwalkable material.
                            this.renderer.material = this.isWalkable ? this.r.mat_deselected : this.r.mat_forUnwalkable;
                        }
                    }
                    else
                    {
                        if (selectedTile == this)
                        {
                            this.renderer.material = this.r.mat_selected;
                        }
                        else
                        {
                            this.renderer.material = this.canPurchase ? this.r.mat_forCanPurchased : this.r.mat_forCanNotPurchsed;
                        }
                    }
                    break;
            }	
        }
        /// <summary>
        /// Hides all three icons first, so each branch only needs to turn on what applies.
        /// </summary>
        public void Init() {
            if(this.r.icon_main) this.r.icon_main.SetActive(false);
            if(this.r.icon_gold) this.r.icon_gold.SetActive(false);
            if(this.r.icon_cash) this.r.icon_cash.SetActive(false);
            switch (this.category)
            {
                case Category.UnderConstruction:
                    // Under-construction tiles are never purchasable and never reach the countdown
                    // check below.
                    this.canPurchase = false;
                    this.renderer.material = this.r.mat_underConstruction;
                    break;
                default:
                    if (this.stage.s.isPurchased)
                    {
                        if (this.isWalkable)
                        {
                            // The JNode's walkability mirrors this tile's flag only once the tile
                            // is purchased.
                            GetComponent<JNode>().isWalkable = true;
                            this.renderer.material = this.r.mat_deselected;			//걸을수있는 타일인데 구매 된 상태
                        }
                        else
                        {
                            GetComponent<JNode>().isWalkable = false;
                            this.renderer.material = this.r.mat_forUnwalkable;			//구매는 됬지만 못 걸을수 있는 타일.			(e.g. 우주라던가 막혀있는 공간)
                        }
                        if (icon)
                        {
                            if(this.r.icon_main) this.r.icon_main.SetActive(true);
                            this.r.icon_main.GetComponent<Renderer>().material.mainTexture = icon;
                            this.r.icon_main.GetComponent<Renderer>().material.color = this.r.color_mainIcon;
                        }
                        this.r.text_main.text = JLang.GetString(this.tileNames);
						// Mathf.Lerp clamps its factor, so names of 5 characters or fewer get size
						// 1. A 10-character name gives factor 0.5 and size 0.7.
						this.r.text_main.characterSize = Mathf.Lerp(0.4f, 1, 5f/JLang.GetString(this.tileNames).Length);
                    }
                    else//구매 되지 않은 타일입니다..
                    {
                        // A tile becomes purchasable when at least one cross-adjacent tile is both
                        // purchased and walkable. Find returns null when none matches, and the
                        // null result gives false.
                        this.canPurchase = node.adjacents_cross.Find(x => x.GetComponent<Tile>().stage.s.isPurchased && x.GetComponent<Tile>().isWalkable) ? true : false;
                        if (this.canPurchase)
                        {
                            this.renderer.material = this.r.mat_forCanPurchased;	//타일을 구매 할 수 있음.
                            if (this.r.icon_gold && this.stage.openPrice_gold > 0)
                            {
                                this.r.text_costGold.text = this.stage.openPrice_gold.ToString("0");
                                // The icon moves left as the price text grows. For "120" (3
                                // characters) the x position is -0.035 - 0.066 = -0.101.
                                this.r.icon_gold.transform.localPosition = new Vector3(-0.035f + this.r.text_costGold.text.Length * -0.022f, 0, 0);
                                this.r.icon_gold.SetActive(true);
                            }
                            if (this.r.icon_cash && this.stage.openPrice_cash > 0)
                            {
                                this.r.text_costCash.text = this.stage.openPrice_cash.ToString("0");
                                this.r.icon_cash.transform.localPosition = new Vector3(-0.035f+ this.r.text_costCash.text.Length * -0.022f, 0, 0);
                                this.r.icon_cash.SetActive(true);
                            }
                        }
                        else    //그냥 지나 갈 수 없는 길임.
                        {
                            this.renderer.material = this.r.mat_forCanNotPurchsed;
                        }
                    }
					// The countdown runs only on purchased walkable tiles whose stage has a
					// positive time limit.
					if(this.stage.s.isPurchased && this.isWalkable && this.stage.timeLimit > 0)
					{
						// Stopping first by name keeps a single countdown running when Init is
						// called again, for example after a purchase or after entering the stage.
						StopCoroutine("IEnum_checkLeftTimeForNextTrial");
						StartCoroutine("IEnum_checkLeftTimeForNextTrial");
					}
                    break;
            }	
        }
        /// <summary>
        /// Editor preview while the tile is selected outside play mode. It renames the GameObject
        /// to "coordinate_firstName" and applies the same state visuals as Init.
        /// </summary>
        void OnDrawGizmosSelected()
        {
            if (Application.isPlaying) return;
            if (this.tileNames.Count > 0)
            {
                this.gameObject.name = this.GetComponent<JNode>().tileCordinate + "_" + this.tileNames[0].text;
            }
            // Walkability is first set from the purchase flag, then overridden below when a
            // purchased tile is marked unwalkable.
            this.GetComponent<JNode>().isWalkable = this.stage.s.isPurchased;
            switch (this.category)
            {
                case Category.UnderConstruction:
                    this.renderer.material = this.r.mat_underConstruction;
                    if(this.r.icon_main) this.r.icon_main.SetActive(false);
                    if(this.r.icon_gold) this.r.icon_gold.SetActive(false);
                    break;
                default:
                    if (this.icon)
                    {
                        if (this.r.icon_main.activeSelf == false) this.r.icon_main.SetActive(true);
                        // The first call copies the icon's shared material and assigns the copy,
                        // so icon edits do not alter the shared asset. The texture and colour are
                        // written into the copy on later calls.
                        if (!this.tempMat_icon)
                        {
                            this.tempMat_icon = new Material(this.r.icon_main.renderer.sharedMaterial);
                            this.r.icon_main.renderer.sharedMaterial = this.tempMat_icon;
                        }
                        else
                        {
                            this.tempMat_icon.mainTexture = this.icon;
                            this.tempMat_icon.color = this.r.color_mainIcon;
                        }
                    }
                    else
                    {
                        if (this.r.icon_main.activeSelf) this.r.icon_main.SetActive(false);
                    }	
                    if (this.stage.s.isPurchased)
                    {
                        if (this.isWalkable)
                        {
                            GetComponent<JNode>().isWalkable = true;
                            this.renderer.material = this.r.mat_deselected;			//걸을수있는 타일인데 구매 된 상태
                        }
                        else
                        {
                            GetComponent<JNode>().isWalkable = false;
                            this.renderer.material = this.r.mat_forUnwalkable;			//구매는 됬지만 못 걸을수 있는 타일.			(e.g. 우주라던가 막혀있는 공간)
                        }
                        if(this.r.icon_main) this.r.icon_main.SetActive(true);
                        if(this.r.icon_gold) this.r.icon_gold.SetActive(false);
                    }
                    else if (this.canPurchase)
                    {
						if(this.isWalkable)	this.renderer.material = this.r.mat_forCanPurchased;	//타일을 구매 할 수 있음.
						else this.renderer.material = this.r.mat_forUnwalkable;				//지나갈 수 없는 타일. 정말로 막혀있음.
						
						if(this.r.icon_main) this.r.icon_main.SetActive(true);
						
                        if (this.r.icon_gold)
                        {
                            // Positions the gold icon from whatever cost text is already present.
                            // This preview does not rewrite the text.
                            this.r.icon_gold.transform.localPosition = new Vector3(-0.035f + this.r.text_costGold.text.Length * -0.022f, 0, 0);
                            this.r.icon_gold.SetActive(true);
                        }
                    }
                    else
                    {
                        this.renderer.material = this.r.mat_forCanNotPurchsed;
                        if(this.r.icon_main) this.r.icon_main.SetActive(false);
                        if(this.r.icon_gold) this.r.icon_gold.SetActive(false);
                    }
                    this.r.text_main.text = JLang.GetString(this.tileNames);
					// The preview uses a smaller range than Init: 0.3 to 1, full size at 4
					// characters or fewer.
					this.r.text_main.characterSize = Mathf.Lerp(0.3f, 1, 4f/JLang.GetString(this.tileNames).Length);
                    break;
            }
        }
    }
}
