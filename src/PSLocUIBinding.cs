using UnityEngine;

public abstract class PSLocUIBinding : PSMonoBehaviour {
      
        
    protected virtual void Start () {       
        Loc.instance.InitializeUIBinding(this);
        OnLangugageCHanged();
    }


    public abstract void OnLangugageCHanged();

    void OnDestroy()
	{
        Loc.instance.UninitializeUIBinding(this);
    }
}
