/*
 * Swaps an Image's sprite for each language, using that language's replacement sprite. Otherwise
 * it falls back to the sprite the Image had in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

[AddComponentMenu("RenraTo/Localization/Image Binding")]
[RequireComponent(typeof(Image))]
public class PSLocImageBinding : PSLocUIBinding 
{
    private Dictionary<string, LocInfo> languageDict = new Dictionary<string, LocInfo>();

    [Serializable]
    public class LocInfo
    {
        public string name;
        public Sprite replacementSprite;
    }

    public List<LocInfo> languages;

    private Sprite originalSprite;

    Image image;


    protected override void Awake() 
	{
        base.Awake(); //only needed if awake is declared

        image = GetComponent<Image>();
        originalSprite = image.sprite;
    }

    /// <summary>
    /// Editor reset: finds the object named Localization and adds an empty entry for each of its
    /// languages not yet listed, keeping existing entries.
    /// </summary>
    void Reset()
	{
        var loc = GameObject.Find("Localization").GetComponent<Loc>();

        foreach (var lang in loc.languages)
        {
            LocInfo langInfo = null;
            foreach (var info in languages)
            {
                if (info.name == lang.name)
                {
                    langInfo = info;
                    break;
                }
            }

            if (langInfo == null)
            {
                langInfo = new LocInfo();
                langInfo.name = lang.name;
                languages.Add(langInfo);
            }
        }
    }
	

    /// <summary>
    /// The lookup must be filled before base.Start, which registers with Loc and calls
    /// OnLanguageChanged at once. Duplicate names throw here.
    /// </summary>
    protected override void Start() 
	{             
        foreach(var info in languages)
        {
            languageDict.Add(info.name,info);
        }
        
        base.Start();
	}

   public override void OnLanguageChanged()
	{
        LocInfo langInfo;
        // A language with no entry, or with no replacement sprite, shows the original sprite.
        if(!languageDict.TryGetValue(Loc.instance.currentLanguage, out langInfo) || langInfo.replacementSprite == null)
		{
            image.sprite = originalSprite;
		}
		else
		{
            image.sprite = langInfo.replacementSprite;
        }
	}
}
