/*
 * Room setup popup. Show records the chosen stage and fills the defaults, and the slider and
 * password toggle adjust the form. Next hides the popup, writes title, password and player cap
 * into the stage, then hands the stage to each listener in actions_onClickNext in list order.
 */
using FullInspector;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;

public class PopupCreateRoom : BaseBehavior {
	
	public UILabel lb_map;
	public UILabel lb_mode;
	public UILabel lb_maxPlayers;
	public UIInput input_roomTitle;
	public UIInput input_roomPw;
	
	public List<UnityEvent<Cynotia.Stage>> actions_onClickNext;//CreateRoom클릭시, 연쇄할 행동
	
	private Cynotia.Stage stage;
	private int maxPlayer;
	
	public void Show(Cynotia.Stage stage){
		this.stage = stage;
		lb_map.text = stage.s1.sceneName;
		input_roomTitle.value = "Come On!";
		JPopup.instance.ShowCustomPopup(GetComponent<UIPanel>(),false);
	}
	
	public void Hide(){
		JPopup.instance.HideCustomPopup(GetComponent<UIPanel>());
	}
	
	public void OnClick_changeMode(){
		JPopup.instance.ShowPopupOk("Sorry", "Now only TDM mode availablbe.",()=>{});
	}
	
	public void OnValChanged_maxPlayers(float val){ 
		// Maps slider 0..1 to 2^(3v+1) and truncates: 0 gives 2, 0.5 gives 5 (from 5.66), and 1
		// gives 16.
		maxPlayer = (int)Mathf.Pow(2,((val*3)+1));
		if(stage!=null)
			stage.s1.maxPlayers = maxPlayer;
		lb_maxPlayers.text = maxPlayer.ToString();
	}
	
	public void OnValChange_pwToggle(bool isOn){
		UIWidget wid = input_roomPw.GetComponent<UIWidget>();
		// The collider switches at once while the alpha fades over half a second, so a hidden
		// field stops taking input immediately.
		if(isOn){
			wid.collider.enabled = true;
			LeanTween.value(wid.gameObject, (float t)=>{
				wid.alpha = t;
			},0,1,0.5f);
		}else{
			wid.collider.enabled = false;
			LeanTween.value(wid.gameObject, (float t)=>{
				wid.alpha = t;
			},1,0,0.5f);
		}
	}
	
	public void OnClick_next(){
		
		Hide();
		stage.s1.roomTitle = input_roomTitle.value;
		stage.s1.pw = input_roomPw.value;
		stage.s1.maxPlayers = maxPlayer;
		
		actions_onClickNext.ForEach(e=>{
			e.Invoke(stage);
		});
	}
}
