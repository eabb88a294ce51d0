/*
 * Loads gettext .po catalogs from the Localization resources folder and looks up translations for
 * the current language. It also pushes language changes to the registered UI bindings. The
 * language is read from PlayerPrefs in Awake and written back on pause and on quit. The static
 * instance is set in Awake, so static lookups need Awake to have run.
 */
using UnityEngine;
using System;
using GNU.Gettext;
using System.IO;
using System.Collections.Generic;

public sealed class Loc : PSMonoBehaviour
{
    private List<PSLocUIBinding> uiBindings = new List<PSLocUIBinding>();

    public static Loc instance { get; private set; }

    Dictionary<string, Catalog> catalogs = new Dictionary<string, Catalog>();

    public delegate string PostTranslateDelegate(string translation, string msgId, string language);
    /// <summary>
    /// Optional hook applied to every translation that is found; it receives the translation, its
    /// msgId and the current language.
    /// </summary>
    public static PostTranslateDelegate postTranslate;


    /// <summary>
    /// Built from the inspector list in Awake; a duplicate language name throws there.
    /// </summary>
    private Dictionary<string, LocInfo> languageDict = new Dictionary<string, LocInfo>();
    public  List<LocInfo> languages;

    private string _currentLanguage = "en";

    public bool refreshBindingsInEveryFrame;
    

    [Serializable]
    public class LocInfo
	{
        public string name;
        public Font replacementFont;
        public float fontSizeCorrection = 1;
	}

    public string currentLanguage
	{
        get
		{
            return _currentLanguage;
		}
        set
		{
            _currentLanguage = value;
            RefreshBindings();
		}
	}

    private void RefreshBindings()
	{
        foreach (var binding in uiBindings)
        {           
            binding.OnLanguageChanged();
        }
    }
	
	protected override void Awake() 
	{
        base.Awake();

        currentLanguage = PlayerPrefs.GetString("language", "en");

        instance = this;


        foreach (var lang in languages)
        {
            languageDict.Add(lang.name, lang);
        }


        var assets =  Resources.LoadAll("Localization");

        foreach (var textAsset in assets)
		{
            string path = Application.persistentDataPath + "/" + textAsset.name + ".po";

            // Catalog is loaded from a file path here, so each asset's bytes are first written to
            // persistent storage as <asset name>.po.
            File.WriteAllBytes(path, ((TextAsset)textAsset).bytes);

            Catalog catalog = new Catalog();
            catalog.Load(path);

            // Catalogs are keyed by the locale code inside each file, not by the asset name, and
            // two files with the same code throw.
            catalogs.Add(catalog.LocaleCode, catalog);

            Resources.UnloadAsset(textAsset);
        }
    }

    void Update()
	{
        if (refreshBindingsInEveryFrame)
        {
            RefreshBindings();
        }
	}


    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            PlayerPrefs.SetString("language", currentLanguage);
            PlayerPrefs.Save();
        }
    }

    void OnApplicationQuit()
    {
        PlayerPrefs.SetString("language", currentLanguage);
        PlayerPrefs.Save();
    }


    internal void InitializeUIBinding(PSLocUIBinding binding)
	{
        uiBindings.Add(binding);
	}

    internal void UninitializeUIBinding(PSLocUIBinding binding)
    {
        uiBindings.Remove(binding);
    }

    public static string GetTranslation(string msgId)
	{
        Catalog catalog;
        // A missing catalog for the current language and a missing message both end up as item ==
        // null.
        var item = instance.catalogs.TryGetValue(instance._currentLanguage, out catalog) ? catalog.FindItem(msgId, null) : null;
        if(item == null)
		{
            Debug.LogError("No translation for: " + msgId);
            // Falls back to returning the msgId itself.
            return msgId;
		}
        var translation = item.GetTranslation(0);
        if (postTranslate != null)
            translation = postTranslate(translation, msgId, instance.currentLanguage);
        return translation;
    }

    public static LocInfo GetCurrentLocInfo()
	{
        // Throws when the current language has no entry in the languages list.
        return instance.languageDict[instance._currentLanguage];
	}
}
