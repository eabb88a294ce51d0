/*
 * Base for localized UI: registers with Loc in Start, applies the language at once, and
 * unregisters on destroy.
 */
using UnityEngine;

public abstract class PSLocUIBinding : PSMonoBehaviour {
      
        
    protected virtual void Start () {       
        Loc.instance.InitializeUIBinding(this);
        OnLanguageChanged();
    }


    public abstract void OnLanguageChanged();

    void OnDestroy()
	{
        Loc.instance.UninitializeUIBinding(this);
    }
}
