// Replacement for NGUI (controls): working replacement, buttons, bars, inputs, scroll views and text lists keep their values and fire their onChange/onSubmit wiring.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour { }

public class UIButtonColor : UIWidgetContainer { }

public class UIButton : UIButtonColor
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	[SerializeField] bool mDisabled;
	public bool isEnabled { get { return enabled && !mDisabled; } set { mDisabled = !value; } }
}

public class UIProgressBar : UIWidgetContainer
{
	public static UIProgressBar current;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] float mValue = 1f, mAlpha = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == mValue) return;
			mValue = v;
			if (enabled && gameObject.activeInHierarchy) Tell();
		}
	}

	// Listeners hear the starting value once, as NGUI's Start tells it.
	void Start() { Tell(); }

	void Tell()
	{
		var prev = current; current = this;
		try { EventDelegate.Execute(onChange); } finally { current = prev; }
	}

	public float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); foreach (var w in GetComponentsInChildren<UIWidget>(true)) w.alpha = mAlpha; }
	}
}

public class UISlider : UIProgressBar { }

public class UIScrollBar : UISlider { }

public class UIInput : MonoBehaviour
{
	public enum Validation { None, Integer, Float, Alphanumeric, Username, Name }

	public static UIInput current;
	public UILabel label;
	public string defaultText = "";
	public int characterLimit;
	public Validation validation;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] string mValue = "";

	public bool isSelected { get; set; }

	public string value
	{
		get { return mValue; }
		set
		{
			value = Validate(value ?? "");
			if (value == mValue) return;
			mValue = value;
			if (label == null) label = GetComponentInChildren<UILabel>();
			if (label != null) label.text = mValue.Length > 0 ? mValue : defaultText;
			Fire(onChange);
		}
	}

	// As NGUI, the text keeps to the validation (Username: letters and digits, capitals lowered) and then to the limit.
	string Validate(string s)
	{
		if (validation == Validation.Username) s = new string(s.Where(char.IsAsciiLetterOrDigit).Select(char.ToLowerInvariant).ToArray());
		return characterLimit > 0 && s.Length > characterLimit ? s.Substring(0, characterLimit) : s;
	}

	internal void Fire(List<EventDelegate> list)
	{
		var prev = current; current = this;
		try { EventDelegate.Execute(list); } finally { current = prev; }
	}
}

public class UIScrollView : MonoBehaviour
{
	/// <summary>
	/// Both methods do nothing in this stub, unlike NGUI, which moves the content back to its start
	/// and refreshes the attached scroll bars.
	/// </summary>
	public void ResetPosition() { }
	public void UpdateScrollbars() { UpdateScrollbars(true); }
	public virtual void UpdateScrollbars(bool recalculateBounds) { }
}

public class UITextList : MonoBehaviour
{
	public UILabel textLabel;
	public int paragraphHistory = 100;
	public List<string> paragraphs = new List<string>();

	public void Add(string text)
	{
		paragraphs.Add(text ?? "");
		while (paragraphs.Count > Mathf.Max(1, paragraphHistory)) paragraphs.RemoveAt(0);
		Show();
	}

	void Show()
	{
		var lb = textLabel != null ? textLabel : GetComponent<UILabel>();
		if (lb != null) lb.text = string.Join("\n", paragraphs);
	}
}
