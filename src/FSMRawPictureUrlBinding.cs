/*
 * Loads a picture from a bound URL string into the sibling RawImage using Unity's WWW download. On
 * success it shows the image's GameObject, and on failure it hides it. Coroutines cannot start
 * while the component is inactive, so a URL bound then is kept and loaded on the next OnEnable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

[RequireComponent(typeof(RawImage))]
[AddComponentMenu("RenraTo/FSM/Raw picture url data binding")]
public class FSMRawPictureUrlBinding : FSMDataBindingBase {

    RawImage image;

    void Start()
    {
        image = GetComponent<RawImage>();

        UpdateBindingSource();
    }

    void OnEnable()
    {
        if (urlToLoad != null)
        {
            StartCoroutine(LoadImageFromUrl(image, urlToLoad)); 
            // Clearing it makes each deferred URL load once. Only the latest pending URL is kept.
            urlToLoad = null;
        }
    }

    protected override void UpdateBinding(object value)
    {
        // Non-string values are ignored.
        if (value is string)
        {
            string str = (string)value;
            if (this.isActiveAndEnabled)
                StartCoroutine(LoadImageFromUrl(image, str));
            else 
                urlToLoad = str;
                
        }
    }

    string urlToLoad = null;

    IEnumerator LoadImageFromUrl(RawImage image, string url)
    {
        // The holder carries the texture out of the nested coroutine, which cannot return a value.
        var spriteHolder = new SpriteHolder();
        yield return StartCoroutine(GetSpriteFromUrl(url, spriteHolder));
        // should have applied the changes
        if (spriteHolder.sprite != null)
        {
            image.texture = spriteHolder.sprite;
            image.gameObject.SetActive(true);
        }
        else {
            image.gameObject.SetActive(false);
        }
    }

    public class SpriteHolder {
        public Texture sprite;
    }

    /// <summary>
    /// Leaves spriteHolder.sprite null when the request reports an error, which makes the caller
    /// hide the image.
    /// </summary>
    internal static IEnumerator GetSpriteFromUrl(string url, SpriteHolder spriteHolder)
    {
        WWW www = new WWW(url);
        yield return www;
        // check for any erros
        if (www.error != null && www.error != string.Empty)
        {
            Debug.LogError("Server error: url: " + url + " error: " + www.error);
            www.Dispose();
            yield break;
        }
        
        spriteHolder.sprite = www.textureNonReadable;
        www.Dispose();
    }
}
