/*
 * Picks the text for App.ins.locale out of a list of per-locale JLangData entries.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class JLangData{
    public App.Locale locale;
    [FullInspector.InspectorTextArea(30)]public  string text;
	public JLangData(){
	}

	public JLangData(App.Locale locale, string text){
		this.locale = locale;
		this.text = text;
	}

}

public class JLang {

	/// <summary>
	/// Gives "null" for a null list, "no text data!" for an empty one, the first entry outside play
	/// mode, and in play mode the current locale's entry or else the first: Eng then Kor entries
	/// with locale Jap give the Eng text.
	/// </summary>
	public static string GetString(List<JLangData> datas){
		if(datas == null){
			return "null";
		}
		if(datas.Count <= 0){
			return "no text data!";
		}
		if(!Application.isPlaying){
			return datas[0].text;
		}
		
		JLangData jData = datas.Find(x=>x.locale == App.ins.locale);
		
		if(jData == null){
			return datas[0].text;
		}
		return jData.text;
	}
	
	public static string GetString(JLangData[] array){
		List<JLangData> datas = array == null ? null : array.ToList();
		if(datas == null){
			return "null";
		}
		if(datas.Count <= 0){
			return "no text data!";
		}
		if(!Application.isPlaying){
			return datas[0].text;
		}
		
		JLangData jData = datas.Find(x=>x.locale == App.ins.locale);

		if(jData == null){
			return datas[0].text;
		}
		return jData.text;
	}

	/// <summary>
	/// Only Kor gets kor; every other locale gets eng.
	/// </summary>
	public static string Get(string eng, string kor){
		if(App.ins.locale == App.Locale.Kor){
			return kor;
		} else {
			return eng;
		}
	}
}
