/*
 * Checks that localized text and images show the translation for the saved language after one
 * frame. It then checks that switching the language re-translates the text and scales its font
 * size by that language's correction. An image with no entry for the new language falls back to
 * its own sprite.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The catalogs are the test's Resources/Localization/en.po and de.po.
public class LocTests
{
	[Fact]
	public void TextBindingShowsTheCatalogTranslationAndFollowsALanguageSwitch()
	{
		Scene.Reset();
		Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
		PlayerPrefs.SetString("language", "en");
		var locObject = new GameObject("Localization");
		// The object stays inactive while the component is added so that the language list is in
		// place before the component wakes on activation.
		locObject.SetActive(false);
		var loc = locObject.AddComponent<Loc>();
		loc.languages = new List<Loc.LocInfo> { new Loc.LocInfo { name = "en" }, new Loc.LocInfo { name = "de", fontSizeCorrection = 0.5f } };
		locObject.SetActive(true);
		var text = new GameObject("start").AddComponent<Text>();
		text.fontSize = 20;
		text.gameObject.AddComponent<PSLocTextBinding>().msgId = "menu.start";
		var image = new GameObject("flag").AddComponent<Image>();
		var original = image.sprite = new Sprite();
		image.gameObject.AddComponent<PSLocImageBinding>().languages = new List<PSLocImageBinding.LocInfo> { new PSLocImageBinding.LocInfo { name = "en", replacementSprite = new Sprite() } };
		// One frame lets the bindings read the current language "en", which comes from
		// PlayerPrefs.
		PlayerLoop.Frame();
		Assert.Equal("Start", text.text);
		Assert.NotSame(original, image.sprite);

		loc.currentLanguage = "de";
		Assert.Equal("Los geht's", text.text);
		// The font size of 20 times the "de" correction of 0.5 gives 10.
		Assert.Equal(10, text.fontSize);
		// an image with no entry for the language shows its own sprite
		Assert.Same(original, image.sprite);
	}
}
