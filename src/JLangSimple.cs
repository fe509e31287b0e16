using UnityEngine;
using System.Collections.Generic;

/*
 * 간단한 텍스트 뿌리기
 * 디버그 모드에서 텍스트 메쉬에 bind 하고
 * 실제 게임에서 다시 한번 바인드해서 초기화
 * 
 */
public class JLangSimple : FullInspector.BaseBehavior {

	public List<JLangData> datas;

	/// <summary>
	/// Edit-mode preview: with no play mode this always shows the first entry.
	/// </summary>
	void OnDrawGizmos(){
		string msg = JLang.GetString(datas);
		
		if(GetComponent<TextMesh>()){
			GetComponent<TextMesh>().text = msg;
		}
		if(GetComponent<UILabel>()){
			GetComponent<UILabel>().text = msg;
		}
		
	}
	
	/// <summary>
	/// App.Awake sets the locale, and for objects loaded together it runs before any Start. The
	/// component removes itself once the text is set.
	/// </summary>
	void Start () {
		string msg = JLang.GetString(datas);
		
		if(GetComponent<TextMesh>()){
			GetComponent<TextMesh>().text = msg;
		}
		if(GetComponent<UILabel>()){
			GetComponent<UILabel>().text = msg;
		}
		
		Destroy(this);
	}
}
