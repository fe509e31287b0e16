/*
 * Runs the single-player lobby map, where a short tap on a tile can select a move target or a
 * purchase. Update raycasts the tap and SelectNode sorts the tile into one of these cases, asking
 * J.PathFinder for a route when the tile is a move target. LateUpdate then pins the matching
 * indicator over that tile. The move button starts a coroutine that walks the player icon along
 * the route, spends action points and saves the user. Tile state is kept in PlayerPrefs under
 * "cynotia_tile", one string per tile, each starting with the tile coordinate before a '/'. Awake
 * must run before Start, because Start wires up the buttons that Awake finds.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Cynotia {
	public class SingleLobbyManager : FullInspector.BaseBehavior<FullInspector.FullSerializerSerializer> {
		public LayerMask layerMask_forInput;
		public Tile startTile;
		public Transform playerIcon;

		public delegate void TileEventHandler(Tile tile);
		public event TileEventHandler onTileSelected;

		public R r;
		[Serializable]
		public class R {
			public AudioClip audio_tileSelected;
			public AudioClip audio_playerMoving;
			public AudioClip audio_playerArrived;
			public GameObject indicator_move;
			public GameObject indicator_buy;
			public UILabel lb_userName;
			public UILabel lb_lv;
			public UILabel lb_userInfo;
			public UILabel lb_indicatorBuy_price;
			public UITexture uiTex_indicator_goldOrCash;
		}

		[HideInInspector]
		public bool isPlayerMoving = false;
		[HideInInspector]
		public List<Tile> tiles;

		/// <summary>
		/// These are found in Awake as the "btn" and "lb_actionPoints" children of the two
		/// indicators.
		/// </summary>
		private GameObject btn_move;
		private GameObject btn_buyTile;
		private UILabel lb_indicatorMoveAp;

		private TileInfoPanel tileInfoPanel;
		/// <summary>
		/// Scales screen pixels to the 1280x720 UI space; on a 1920x1080 screen this is (1.5, 1.5).
		/// </summary>
		private Vector2 resolutionRatio;
		private J.PathFinder pathFinder;
		public Vector2 targetResolution = new Vector2(1280, 720);

		private Stage selectedStage;
		/// <summary>
		/// Kept as a field and filled by Physics.Raycast in Update.
		/// </summary>
		private RaycastHit hit;
		/// <summary>
		/// Time of the last press, used to tell a short tap from a hold.
		/// </summary>
		private float inputStartTime;
		/// <summary>
		/// At most one of the move target and the buy target is non-null after a tap, and
		/// LateUpdate shows the indicator for whichever is set.
		/// </summary>
		private Tile selectedTile_forMove;
		private Tile selectedTile_forBuy;
		/// <summary>
		/// Lets repeated taps on the same tile skip refreshing the info panel.
		/// </summary>
		private Tile lastSelectedTile;

		protected override void Awake() {
			base.Awake();
			resolutionRatio = new Vector2(Screen.width / targetResolution.x, Screen.height / targetResolution.y);
			pathFinder = FindObjectOfType<J.PathFinder>();
			tileInfoPanel = GetComponent<TileInfoPanel>();

			// Collects every Tile in the scene once; Load, SaveAllTiles and the coordinate lookups
			// all search this list.
			tiles = FindObjectsOfType<Tile>().ToList();

			btn_move = r.indicator_move.transform.FindChild("btn").gameObject;
			btn_buyTile = r.indicator_buy.transform.FindChild("btn").gameObject;
			lb_indicatorMoveAp = r.indicator_move.transform.FindChild("lb_actionPoints").GetComponent<UILabel>();
		}

		IEnumerator Start() {
			UIEventListener.Get(btn_move).onClick += OnClick_btnMove;
			UIEventListener.Get(btn_buyTile).onClick += OnClick_btnBuyTile;

			// Resumes after one frame, so the Start methods of other objects already in the scene
			// have run before User data is read and tiles are loaded.
			yield return null;
			r.lb_userName.text = User.ins.s.userName;
			r.lb_lv.text = "Lv. " + User.ins.s.lv;
			r.lb_userInfo.text = User.ins.s.kills + " kills\n" + User.ins.s.deaths + " deaths";
			Load();
		}
		public void SaveAllTiles() {
			List<string> list = new List<string>();
			foreach(var tile in tiles) {
				list.Add(tile.GetDataToBeSaved());
			}
			// Tile order in the array follows the tiles list, but Load matches entries by
			// coordinate, so the order does not matter.
			PlayerPrefsX.SetStringArray("cynotia_tile", list.ToArray());
		}
		void Load() {
			if( PlayerPrefs.HasKey( "cynotia_tile" ) ) {
				var list = PlayerPrefsX.GetStringArray( "cynotia_tile" ).ToList();

				foreach(var data in list) {
					// The coordinate is the text before the first '/', so "A3/..." is applied to
					// the tile whose coordinate is "A3".
					var cordinate = data.Split('/')[0];
					var targetTile = tiles.Find(x => x.node.tileCordinate == cordinate);
					targetTile.SetDataFromSaved(data);
				}
			} else {
				// With nothing saved yet, every tile gets an empty string so that it sets up its
				// default state.
				foreach(var tile in tiles) {
					tile.SetDataFromSaved(string.Empty);
				}
			}

			// Without a saved tile, the Inspector's startTile and the icon's scene position stay
			// as they are.
			if(User.ins.s.tileNameBelowPlayer != null) {
				startTile = tiles.Find(x => x.node.tileCordinate == User.ins.s.tileNameBelowPlayer);
				this.playerIcon.position = new Vector3(startTile.transform.position.x, 0.05f, startTile.transform.position.z);
				tileInfoPanel.UpdatePanel(startTile);
			}
		}
		public void OnClick_btnMove(GameObject go) {
			// Starting it by name lets StopCoroutine cancel a walk that is still running before a
			// new one begins.
			StopCoroutine("IEnum_MovePlayer");
			StartCoroutine("IEnum_MovePlayer");
		}
		IEnumerator IEnum_MovePlayer() {
			// A route of N nodes costs N-1 points, so a 4-node route needs at least 3 AP; the same
			// count is shown on the move indicator.
			if(User.ins.s.actionPoint >= pathFinder.finalPath.Count - 1) {
				isPlayerMoving = true;
				tileInfoPanel.UpdatePanel(startTile);
				selectedTile_forMove = null;
				audio.loop = true;
				audio.clip = r.audio_playerMoving;
				audio.volume = 0.3f;
				audio.Play();

				for(int i = 0; i < pathFinder.finalPath.Count; i++) {
					var targetPos = Vector3.Scale(pathFinder.finalPath[i].transform.position, new Vector3(1, 0, 1)) + new Vector3(0, playerIcon.position.y, 0);
					// The direction is the full leg vector, taken once per leg, and each fixed
					// step moves by that vector times fixedDeltaTime, so each leg takes about one
					// second whatever its length.
					var targetDir = (targetPos - playerIcon.position);
					while(Vector3.Distance(playerIcon.transform.position, targetPos) > 0.01f) {
						playerIcon.rotation = Quaternion.Lerp(playerIcon.rotation, Quaternion.LookRotation(targetDir), Time.fixedDeltaTime * 8f);
						playerIcon.position += (targetDir * Time.fixedDeltaTime * 1f);
						yield return new WaitForFixedUpdate();
					}
				}

				audio.Stop();
				audio.loop = false;
				audio.volume = 1;
				audio.PlayOneShot(r.audio_playerArrived);

				this.startTile = pathFinder.finalPath.Last().GetComponent<Tile>();
				isPlayerMoving = false;
				tileInfoPanel.UpdatePanel(startTile);

				// The regeneration timer is restarted from now only when AP was full before this
				// move spends any.
				if(User.ins.s.actionPoint >= User.ins.s.maxActionPoint) {
					User.ins.s.nextApArchiveTime = J.Methods.now + User.apRegenInterval;
				}
				// The new tile is stored before Save, so the next Load puts the icon back here.
				User.ins.s.tileNameBelowPlayer = startTile.node.tileCordinate;

				User.ins.ChangeActionPoint(-(pathFinder.finalPath.Count-1));
				User.ins.Save();
				// Clearing the route makes LateUpdate hide the move indicator, because its path
				// count drops to zero.
				pathFinder.ResetPath();
			} else {
				JUi.instance.PopMessage(JUi.MsgType.Error, JLang.Get("Short AP", "AP가 부족합니다."), 1.5f);
			}
		}
		void OnClick_btnBuyTile( GameObject go ) {
			// Passed as the callback to ChangeGold or ChangeCash, so the tile is bought, the
			// selection cleared and all tiles saved from inside that call.
			Action purchase = () => {
				JUi.instance.PopMessage(JUi.MsgType.Notice, JLang.Get("Purchase Success", "구입 성공"), 1.5f);
				selectedTile_forBuy.Purchase();
				selectedTile_forBuy = null;
				SaveAllTiles();
			};

			var stage = selectedTile_forBuy.stage;
			if(stage.openPrice_gold > 0) {
				User.ins.ChangeGold(-stage.openPrice_gold, purchase);
			}
			if(stage.openPrice_cash > 0) {
				User.ins.ChangeCash(-stage.openPrice_cash, purchase);
			}
		}
		void Update() {
			// 탭 시점
			if(Input.GetMouseButtonDown(0)) {
				inputStartTime = Time.time;
			}
			// 탭 끝나는 시점. 200ms가 넘었으면 무시
			if(Input.GetMouseButtonUp(0) && Time.time -inputStartTime < 0.2f) {
				var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				if(Physics.Raycast(ray, out hit, 100, layerMask_forInput)) {
					SelectNode(hit.transform.gameObject);
				}
			}
		}

		void SelectNode(GameObject go) {
			if(UICamera.isOverUI) { return; }
			if(isPlayerMoving) { return; }

			audio.PlayOneShot(r.audio_tileSelected);
			// Tiles that are neither purchased nor purchasable still play the sound and set
			// selectedStage, but change nothing else.
			var tile = go.gameObject.GetComponent<Tile>();
			selectedStage = tile.stage;

			// 이미 구입한 타일이다.
			if(tile.stage.s.isPurchased) {
				if(tile.isWalkable) {
					// Tapping the tile the player is on clears the route and the move target.
					if(tile == startTile) {
						this.pathFinder.ResetPath();
						selectedTile_forMove = null;
					} else {
						pathFinder.GetPath(startTile.GetComponent<J.JNode>(), tile.GetComponent<J.JNode>());
						selectedTile_forMove = tile;
						// The route is computed from the player's tile, and its cost is written to
						// the indicator before LateUpdate shows it.
						lb_indicatorMoveAp.text = (pathFinder.finalPath.Count - 1).ToString();
					}
					onTileSelected(tile);
					selectedTile_forBuy = null;
				} else {    // 이동 불가능한 타일이면 풀린다. 
					onTileSelected(tile);
					pathFinder.ResetPath();
					selectedTile_forMove = null;
					selectedTile_forBuy = null;
				}
				if(lastSelectedTile != tile) {
					lastSelectedTile = tile;
					tileInfoPanel.UpdatePanel(tile);
				}
			} else {
				// 아직 구입하지 않은 타일이고 구입 가능한 타일
				if(tile.canPurchase) {
					selectedTile_forMove = null;
					selectedTile_forBuy = tile;
					pathFinder.ResetPath();
					onTileSelected(tile);
					if(lastSelectedTile != tile) {
						lastSelectedTile = tile;
						tileInfoPanel.UpdatePanel(tile);
					}
				}
			}
		}
		
		void LateUpdate() {
			// Checking activeSelf first avoids calling SetActive every frame.
			if(selectedTile_forMove) {
				if(pathFinder.finalPath.Count <= 0) {
					if(r.indicator_move.activeSelf)
						r.indicator_move.SetActive(false);
				} else {
					if(!r.indicator_move.activeSelf)
						r.indicator_move.SetActive(true);

					var worldToView = Camera.main.WorldToScreenPoint(selectedTile_forMove.transform.position);
					// The screen point is shifted so that the screen centre is the origin, then
					// divided by the ratio; at 1920x1080 a tile at (1440, 540) lands at (320, 0).
					r.indicator_move.transform.localPosition = new Vector3((worldToView.x - Screen.width * 0.5f) / resolutionRatio.x, (worldToView.y - Screen.height * 0.5f) / resolutionRatio.y, 0);
				}
			} else {
				if(r.indicator_move.activeSelf)
					r.indicator_move.SetActive(false);
			}
			if(selectedTile_forBuy) {
				if(!r.indicator_buy.activeSelf)
					r.indicator_buy.SetActive(true);

				var worldToView = Camera.main.WorldToScreenPoint(selectedTile_forBuy.transform.position);
				r.indicator_buy.transform.localPosition = new Vector3((worldToView.x - Screen.width * 0.5f) / resolutionRatio.x, (worldToView.y - Screen.height * 0.5f) / resolutionRatio.y, 0);
				if(selectedTile_forBuy.stage.openPrice_gold > 0) {
					r.uiTex_indicator_goldOrCash.mainTexture = App.ins.r.gold.icon;
					r.lb_indicatorBuy_price.text = selectedTile_forBuy.stage.openPrice_gold.ToString();
				}
				// If a stage has both prices, the cash icon and price are shown, since this branch
				// runs last.
				if(selectedTile_forBuy.stage.openPrice_cash > 0) {
					r.uiTex_indicator_goldOrCash.mainTexture = App.ins.r.cash.icon;
					r.lb_indicatorBuy_price.text = selectedTile_forBuy.stage.openPrice_cash.ToString();
				}
			} else {
				if(r.indicator_buy.activeSelf)
					r.indicator_buy.SetActive(false);
			}
		}
		public void OnClick_enterSinglePlayGame(Stage stage) {
			// The chosen stage is stored on User before the scene changes, so the next scene can
			// read it.
			User.ins.selectedStage = stage;
			App.ins.LoadLevel(stage.s1.sceneName);
		}
	}
}
