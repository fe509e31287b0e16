using System;
using System.Collections.Generic;
using UnityEngine;

// Small helpers the scene builders use: objects, components, labels, buttons, prefabs and placeholder art.
public static class Build
{
	public static GameObject Go(string name, Transform parent = null, params Type[] comps)
	{
		var go = new GameObject(name);
		if (parent)
		{
			go.transform.parent = parent;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;
			go.layer = parent.gameObject.layer;
		}
		foreach (var t in comps) go.AddComponent(t);
		return go;
	}

	// Gets the component if the object has one already (RequireComponent may have added it), else adds it.
	public static T Add<T>(GameObject go, Action<T> set = null) where T : Component
	{
		var c = go.GetComponent<T>();
		if (!c) c = go.AddComponent<T>();
		set?.Invoke(c);
		return c;
	}

	public static T Add<T>(string name, Transform parent, Action<T> set = null) where T : Component => Add(Go(name, parent), set);

	public static UILabel Label(string name, Transform parent, string text) => Add<UILabel>(name, parent, l => l.text = text);

	/// <summary>A label whose text JLangSimple sets by locale on Start.</summary>
	public static UILabel LangLabel(string name, Transform parent, string eng, string kor)
	{
		var l = Label(name, parent, "");
		Add<JLangSimple>(l.gameObject, j => j.datas = Lang(eng, kor));
		return l;
	}

	/// <summary>A UIButton whose click calls target.method (as wired in the inspector), with a child "Label" when text is given.</summary>
	public static GameObject Button(string name, Transform parent, MonoBehaviour target, string method, string text = null)
		=> Wire(Go(name, parent), new EventDelegate(target, method), text);

	public static GameObject Button(string name, Transform parent, EventDelegate.Callback act, string text = null)
		=> Wire(Go(name, parent), act == null ? null : new EventDelegate(act), text);

	public static GameObject Wire(GameObject go, EventDelegate del, string text = null)
	{
		Add<UISprite>(go);
		var b = Add<UIButton>(go);
		if (del != null) b.onClick.Add(del);
		if (text != null) Label("Label", go.transform, text);
		return go;
	}

	public static GameObject Hidden(GameObject go) { go.SetActive(false); return go; }

	/// <summary>Marks a tree as a prefab (asset). Call inside a scene builder, before its Awake would run.</summary>
	public static GameObject Asset(GameObject root) { PlayerLoop.Asset(root); return root; }

	/// <summary>A prefab the code loads with Resources.Load(path).</summary>
	public static GameObject Prefab(string resourcesPath, GameObject root) { Resources.RegisterPrefab(resourcesPath, root); return root; }

	public static Texture2D Tex(string name) => new Texture2D(2, 2) { name = name };

	public static AudioClip Clip(string name) => new AudioClip(name, 1);

	public static List<JLangData> Lang(string eng, string kor) =>
		new List<JLangData> { new JLangData(App.Locale.Eng, eng), new JLangData(App.Locale.Kor, kor) };
}
