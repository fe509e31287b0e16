using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Cynotia;
using FullInspector;

public class Collectable : BaseBehavior {

	public Collider collectTrigger;

	public List<JLangData> itemNames;
	
	GameUiManager um;
	ScoreManager sc;
	bool isCollected;

	void Start()
	{
		um = FindObjectOfType<GameUiManager>();
		sc = FindObjectOfType<ScoreManager>();
		// Moves the pickup trigger to the default layer.
		collectTrigger.gameObject.layer = 0;
	}

	void OnTriggerEnter(Collider col)
	{
		if(col.gameObject.layer == 8 || col.gameObject.layer == 9)
		{
			print (col.tag);
			// Checked on the root because the entering collider can be a child part of the ship.
			if(col.transform.root.tag == "Player" && !isCollected)
			{
				isCollected = true;
				um.PlayAudio_collectItem();

				User.ins.ChangeGold(1, () => {
				
				});

				sc.goldEarning++;

				JLangData[] tails = new JLangData[]
				{
					new JLangData(App.Locale.Eng, " collected"),
					new JLangData(App.Locale.Kor, " 획득"),
				};

				JUi.instance.ShowTextList (JLang.GetString (itemNames) + JLang.GetString (tails.ToList ()));
				// Destroyed only at the end of the frame, so isCollected keeps a second collider of the
				// same ship, entering in the same step, from collecting it twice.
				Destroy(gameObject);
			}
		}
	}
}
