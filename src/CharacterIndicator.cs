using UnityEngine;

/// <summary>
/// Overhead marker of another character: its name and hp bar, kept above its head on screen.
/// The marker is p_indicator (children "lb_name", "slide_hp") put under "Panel_indicators", as
/// Detectable does for ships.
/// </summary>
public class CharacterIndicator : Photon.MonoBehaviour
{
	public GameObject p_indicator;
	public float height = 2.2f;

	JCharacterHealth health;
	GameObject ins_indicator;
	UILabel lb_name;
	UISlider slider_hp;
	float maxHp;

	void Start()
	{
		health = GetComponent<JCharacterHealth>();
		// The player's own character gets no marker.
		if (GetComponent<JCharacter>().isLocal)
		{
			enabled = false;
			return;
		}
		ins_indicator = Instantiate(p_indicator) as GameObject;
		ins_indicator.name = "indicator_" + gameObject.name;
		ins_indicator.transform.parent = GameObject.Find("Panel_indicators").transform;
		ins_indicator.transform.localScale = Vector3.one;
		lb_name = ins_indicator.transform.FindChild("lb_name").GetComponent<UILabel>();
		slider_hp = ins_indicator.transform.FindChild("slide_hp").GetComponent<UISlider>();
		lb_name.text = PhotonNetwork.inRoom ? photonView.owner.name : gameObject.name;
	}

	void LateUpdate()
	{
		maxHp = Mathf.Max(maxHp, health.hp);
		slider_hp.value = maxHp > 0 ? health.hp / maxHp : 0;

		Vector3 p = Camera.main.WorldToScreenPoint(transform.position + Vector3.up * height);
		bool isShown = p.z > 0 && health.hp > 0;
		if (ins_indicator.activeSelf != isShown)
			ins_indicator.SetActive(isShown);
		if (isShown)
		{
			// Screen pixels to the UI layout, centred, as Detectable does.
			Vector2 res = App.ins.targetResolution;
			ins_indicator.transform.localPosition = new Vector3((p.x - Screen.width * 0.5f) * res.x / Screen.width, (p.y - Screen.height * 0.5f) * res.y / Screen.height, 0);
		}
	}

	void OnDestroy()
	{
		if (ins_indicator)
			Destroy(ins_indicator);
	}
}
