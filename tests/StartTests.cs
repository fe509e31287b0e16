using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests : TestBase
{
	[Fact]
	public void SpaceTitleStartsLocalisedAndKeepsSavedShips()
	{
		Host.Start("cynotia_1_title", RuntimePlatform.WindowsPlayer, SystemLanguage.Korean);
		Assert.Equal(App.Locale.Kor, App.ins.locale);
		var fade = Object.FindObjectOfType<UIRoot>().GetComponentsInChildren<UIPanel>().Single(p => p.name.StartsWith("Panel_fadeScreen"));
		PlayerLoop.Run(0.5f);
		Assert.InRange(fade.alpha, 0.3f, 0.7f);
		PlayerLoop.Run(1);
		Assert.False(fade);
		Assert.Equal("Falcon", Cynotia.User.ins.s1.myShips.Single().name);

		Cynotia.User.ins.s1.myShips[0].name = "Saved";
		Cynotia.User.ins.Save();
		Host.Start("cynotia_1_title");
		Assert.Equal("Saved", Cynotia.User.ins.s1.myShips.Single().name);
	}
}
