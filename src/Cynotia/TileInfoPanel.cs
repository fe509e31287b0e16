/*
 * Drives the slide-in tile information panel. UpdatePanel is the single entry point for a newly
 * selected tile. It restarts a coroutine that slides the panel out, fills names, limits, costs and
 * buttons from that tile's Stage and the path finder's current route, slides it back in, and then
 * mirrors the tile's trial countdown. Button handlers act on the last selected tile: enter stamps
 * the play time, saves and fires the tile's start action, move defers to the lobby manager, and
 * the two upgrade buttons spend gold and then save.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using FullInspector;
using J;
using Newtonsoft.Json;
using ExitGames.Client.Photon;

namespace Cynotia
{
	public class TileInfoPanel : BaseBehavior<FullSerializerSerializer>
	{
		public Panel panel;
		[Serializable]
		public class Panel
		{
			public Transform root;
			public UILabel lb_tileName;
			public UILabel lb_description;
			public UILabel lb_leftTimeForNextTrial;
			public UILabel lb_missionTimeLimit;
			public UILabel lb_trialInterval;
            public GameObject btn_upgradeMissionTimeLimit;
            public GameObject btn_upgradeTrialInteval;
			public GameObject btn_enter;
			public GameObject btn_move;
			public UILabel lb_actionPoint;
            public UILabel lb_upCostMissionTimeLimit;
            public UILabel lb_upCostTrialInterval;
            public GameObject root_missionTimeLimt;
            public GameObject root_trialInterval;

		}
        SingleLobbyManager manager;
        PathFinder pathFinder;
        Tile selectedTile;
		void Start ()
		{
            // The lobby manager is expected on this same GameObject, while the path finder is
            // looked up anywhere in the scene.
            this.manager = GetComponent<SingleLobbyManager>();
            this.pathFinder = FindObjectOfType<PathFinder>();
            UIEventListener.Get(this.panel.btn_enter).onClick += this.OnClick_enter;
            UIEventListener.Get(this.panel.btn_move).onClick += this.OnClick_move;
			// Both upgrade buttons are optional and are wired only when assigned.
			if(this.panel.btn_upgradeTrialInteval)	UIEventListener.Get(this.panel.btn_upgradeTrialInteval).onClick += this.OnClick_upgradeTrialInterval;
            if(this.panel.btn_upgradeMissionTimeLimit)	UIEventListener.Get(this.panel.btn_upgradeMissionTimeLimit).onClick += this.OnClick_upgradeMissionTimeLimit;
        }
        /// <summary>
        /// Restarting by name cancels a previous update still waiting or polling the countdown, so
        /// only the newest selection fills the panel.
        /// </summary>
        public void UpdatePanel(Tile tile)
        {
            selectedTile = tile;
			StopCoroutine("IEnum_updatePanel");
            StartCoroutine("IEnum_updatePanel");
        }
		IEnumerator IEnum_updatePanel()
		{
			// While the player is moving, or for an unpurchased tile, the panel only slides out to
			// x 835 and stays there.
			if (this.manager.isPlayerMoving || !selectedTile.stage.s.isPurchased)
			{
				LeanTween.moveLocalX(this.panel.root.gameObject, 835, 0.5f).setEase(LeanTweenType.easeOutQuint);
			}
            else
            {
                // The enter button is offered only when the selected tile is the one the manager
                // treats as the current start tile.
                var isArrivedDestiny = selectedTile == this.manager.startTile;
				LeanTween.moveLocalX(this.panel.root.gameObject, 835, 0.5f).setEase(LeanTweenType.easeOutQuint);
				// The wait matches the 0.5 s slide-out, so the labels change while the panel is
				// out of position.
				yield return new WaitForSeconds(0.5f);
				this.panel.lb_tileName.text = JLang.GetString(selectedTile.tileNames);
				this.panel.lb_description.text = JLang.GetString(selectedTile.description);
                if(selectedTile.isWalkable)
                {
                    // Both rows are shown by default. The switch hides them per category, and
                    // categories without a case keep both.
                    this.panel.root_missionTimeLimt.SetActive(true);
                    this.panel.root_trialInterval.SetActive(true);
					switch(selectedTile.category)
					{
						case Tile.Category.Default: 
                            this.panel.root_missionTimeLimt.SetActive(true);
					        this.panel.root_trialInterval.SetActive(true);
						break;
						case Tile.Category.MultiPlayGame: 
                            this.panel.root_missionTimeLimt.SetActive(false);
					        this.panel.root_trialInterval.SetActive(true);
						break;

						case Tile.Category.Shop: 
                            this.panel.root_missionTimeLimt.SetActive(false);
					        this.panel.root_trialInterval.SetActive(false);
						break;
					}
                    LeanTween.moveLocalX(this.panel.root.gameObject, 443, 0.5f).setEase(LeanTweenType.easeOutQuint);
                    panel.btn_enter.SetActive(isArrivedDestiny);
                    // Move is offered only away from the start tile and only when the path finder
                    // holds a route.
                    panel.btn_move.SetActive(!isArrivedDestiny && this.pathFinder.finalPath.Count > 0);
                    // Example: a finalPath of 4 nodes shows 3 action points.
                    panel.lb_actionPoint.text = (this.pathFinder.finalPath.Count - 1).ToString();
					if(panel.lb_missionTimeLimit) panel.lb_missionTimeLimit.text = Methods.GetMinuteAndSecond(selectedTile.stage.timeLimit);
					if(panel.lb_upCostMissionTimeLimit) panel.lb_upCostMissionTimeLimit.text = selectedTile.stage.upCost_missionTimeLimt.ToString();
					if(panel.lb_upCostTrialInterval) panel.lb_upCostTrialInterval.text = selectedTile.stage.upCost_trialInterval.ToString();
					if(panel.lb_trialInterval) panel.lb_trialInterval.text = Methods.GetMinuteAndSecond(selectedTile.stage.trialInterval);
					yield return null;
					// Polls the tile's own countdown every 0.3 s. The Tile coroutine updates it
					// once per second, so this only mirrors it.
					while(panel.lb_leftTimeForNextTrial && selectedTile.leftTimeForTrial > 0)
					{
						panel.lb_leftTimeForNextTrial.text = Methods.GetMinuteAndSecond(selectedTile.leftTimeForTrial);	
						yield return new WaitForSeconds(0.3f);
					}
					// Reached once the countdown is zero, or right away when the tile has none.
					if(panel.lb_leftTimeForNextTrial) panel.lb_leftTimeForNextTrial.text = "00 : 00";
				}
				else
				{
					// Non-walkable tiles show only their name and description, with no rows and no
					// buttons.
					this.panel.root_missionTimeLimt.SetActive(false);
					this.panel.root_trialInterval.SetActive(false);
					panel.btn_enter.SetActive(false);
					panel.btn_move.SetActive(false);
					LeanTween.moveLocalX(this.panel.root.gameObject, 443, 0.5f).setEase(LeanTweenType.easeOutQuint);
				}
            }
		}
        void OnClick_move(GameObject go)
        {
            this.manager.OnClick_btnMove(null);
        }
        /// <summary>
        /// The play time is stamped first, then Init restarts the tile's countdown from it, and the
        /// save happens before the start action fires so the new stamp is stored.
        /// </summary>
        void OnClick_enter(GameObject go)
        {
			selectedTile.stage.s.lastPlayTime = J.Methods.now;
			selectedTile.Init();
			this.manager.SaveAllTiles();
            selectedTile.action_onClickStart.Invoke(selectedTile.stage);
        }

		void OnClick_upgradeMissionTimeLimit(GameObject go)
		{
			// The cost is passed as a negative gold change. The label refresh and the save happen
			// in the callback handed to ChangeGold, not right after the call.
			User.ins.ChangeGold(-selectedTile.stage.upCost_missionTimeLimt, 
				()=>
				{
					panel.lb_missionTimeLimit.text = Methods.GetMinuteAndSecond(selectedTile.stage.Invest_missionTimeLimit());
					manager.SaveAllTiles();
				}
			);			
		}
		void OnClick_upgradeTrialInterval(GameObject go)
		{
			User.ins.ChangeGold(-selectedTile.stage.upCost_trialInterval,
				()=>
				{
					// The label shows the new interval returned by Invest_trialInterval.
					panel.lb_trialInterval.text = Methods.GetMinuteAndSecond(selectedTile.stage.Invest_trialInterval());
					manager.SaveAllTiles();
				}
			);
		}


	}

}
