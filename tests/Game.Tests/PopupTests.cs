/*
 * Writes a 1,500,000-byte file into the image cache and builds the cache cleaner on the setting
 * page; its label shows 1.5M. A click opens the choice popup with the cleaner's text, and choosing
 * option 1 deletes the file, closes the popup and resets the label to 0.0M.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class PopupTests : SceneTest {
	[Fact]
	public void ChoicePopupShowsTheCallersTextAndItsConfirmReachesTheCaller() {
		Launch();
		string cache = Path.Combine(Application.persistentDataPath, "imagecache");
		Directory.CreateDirectory(cache);
		File.WriteAllBytes(Path.Combine(cache, "img_a"), new byte[1500000]);
		CleanMemory cleaner = null;
		PlayerLoop.Build(() => cleaner = Host.Script<CleanMemory>("CleanMemory", Page("SettingPage").transform));
		Assert.Equal("清除缓存(1.5M)", cleaner.memory.text);

		cleaner.Click();
		PW_Choice choice = PopupManager.GetInstance().choice;
		Assert.True(choice.Container.activeInHierarchy);
		Assert.Equal("确定要清除缓存？", choice.messagetext.text);
		Assert.Equal("确定", choice.positive.text);
		choice.Choose(1);
		PlayerLoop.RunUntil(() => cleaner.memory.text == "清除缓存(0.0M)", 5);

		Assert.False(choice.gameObject.activeSelf);
		Assert.False(File.Exists(Path.Combine(cache, "img_a")));
		Assert.Equal("清除缓存(0.0M)", cleaner.memory.text);
	}
}
