/*
 * Popup that loads the user's two look settings into its sliders on start and keeps slider changes
 * in private fields. It writes them to the user only when save is clicked; closing just hides the
 * panel.
 */
using UnityEngine;
using FullInspector;

namespace Cynotia {
	public class PopupOption : BaseBehavior{
		public UISlider slider_lookSpeed;
		public UISlider slider_lookSmooth;
		
		private float lookSpeed;
		private float lookSmooth;
		public J.User user;
		
		void Start(){
			user = FindObjectOfType<User>();
			slider_lookSpeed.value = user.s.option.lookSpeed;
			slider_lookSmooth.value = user.s.option.lookSmooth;
		}
		
		public void Show(){
			JPopup.instance.ShowCustomPopup(GetComponent<UIPanel>(),false);
		}
		
		public void Hide(){
			JPopup.instance.HideCustomPopup(GetComponent<UIPanel>());
		}
		
		public void OnValueChange_lookSpeed(float val){
			lookSpeed = val;
		}
		public void OnValueChange_lookSmooth(float val){
			lookSmooth = val;
		}
		
		/// <summary>
		/// Copies the kept values into the user's option, saves, then hides.
		/// </summary>
		public void OnClick_save(){
			user.s.option.lookSpeed = lookSpeed;
			user.s.option.lookSmooth = lookSmooth;
			user.Save();
			Hide();
		}
		
		public void OnClick_close(){
			Hide();
		}
		
	}

}
