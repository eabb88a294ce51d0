using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("RenraTo/Localization/Text Binding")]
[RequireComponent(typeof(Text))]
public class PSLocTextBinding : PSLocUIBinding 
{
    public string msgId;

	Text text;

    Font originalFont;
    /// <summary>
    /// Fonts and size corrections always apply to these base values, so repeated language changes
    /// do not compound.
    /// </summary>
    int originalFontSize;

    protected override void Awake() 
	{
        base.Awake(); //only needed if awake is declared

        text = GetComponent<Text>();

        originalFont = text.font;
        originalFontSize = text.fontSize;
    }

    public override void OnLanguageChanged()
	{
        if (text == null) //Maybe there is a better technique for the problem that Awake is called after OnLanguageChanged (which appears to be a bug in the console?)
            Awake();

        text.text = Loc.GetTranslation(msgId);

        var loc = Loc.GetCurrentLocInfo();
        var font = loc.replacementFont;
        if(font == null)
            text.font = originalFont;
        else
            text.font = font;


        // Example: base size 20 with a correction of 1.1 gives 22.
        text.fontSize = Mathf.RoundToInt(originalFontSize * loc.fontSizeCorrection);
    }

    public void SetMsgId(string msgId)
	{
        this.msgId = msgId;
        // Applies the new message at once with the current language's font settings.
        OnLanguageChanged();
	}
}
