/*
 * Builds one list row per character from LockerManager's sorted list and shows or hides itself as
 * a JPopup custom popup.
 */
using UnityEngine;

public class PopupCharacterList : MonoBehaviour {
	public GameObject p_listItem;
	LockerManager manager;

	Transform listRoot;

	System.Collections.Generic.List<TpsCharacterInfo>characters;
	void Awake()
	{
		manager = FindObjectOfType<LockerManager> ();
		listRoot = transform.FindChild ("Scroll View");
	}

	void Start()
	{
		// This relies on LockerManager.Awake having filled characters before this Start runs.
		characters = manager.characters;

		for (int i = 0; i < characters.Count; i++) {
			GameObject go = Instantiate (p_listItem) as GameObject;
			go.transform.parent = listRoot;
			go.transform.localScale = Vector3.one;
			// Rows step down by 110 units from 180: 180, 70, -40.
			go.transform.localPosition = new Vector3 (0, 180 - 110 * i, 0);

			go.GetComponent<ListItemCharacter> ().UpdateUi (characters [i]);
		}
	}

	public void Show()
	{
		JPopup.instance.ShowCustomPopup (GetComponent<UIPanel>(), false);
	}

	public void Hide()
	{
		JPopup.instance.HideCustomPopup (GetComponent<UIPanel>());
	}
}
