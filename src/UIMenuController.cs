/*
 * Owns the menus branch of the Katana FSM. ResetUI returns it to None with a persistent traversal,
 * IsClosed reports whether None is active, and each Show method opens one menu under Menu with a
 * non-persistent traversal. Other code reaches it through the static instance that Awake sets.
 */
using UnityEngine;

public class UIMenuController : FSMPage<KatanaBuilderFSM> {

    #region Singleton

    public static UIMenuController instance { get; private set; }

    #endregion

    #region Unity Functions

    /// <summary>
    /// Unity Awake
    /// </summary>
    protected override void Awake() {
        #region Framework Initiation

        // Base
        base.Awake();

        #endregion

        // Set after base.Awake; ResetAllParallelUI and IsAllParallelUIClosed in UIMasterController
        // go through it.
        instance = this;
    }
    
    #endregion
    
    public void ResetUI()
    {
        fsmHierarchy.Katana.menus.None.node.TraverseHerePersistent(fsm);
    }

    public bool IsClosed()
    {
        return fsm.GetState(fsmHierarchy.Katana.menus.None.node).isActive;
    }

    public void ShowProfile()
    {
        fsmHierarchy.Katana.menus.Menu.Profile.node.TraverseHereNonPersistent(fsm);
    }
    public void ShowFilter()
    {
        fsmHierarchy.Katana.menus.Menu.Filter.node.TraverseHereNonPersistent(fsm);
    }
    public void ShowNotes()
    {
        fsmHierarchy.Katana.menus.Menu.Notes.node.TraverseHereNonPersistent(fsm);
    }
    public void ShowCamera()
    {
        fsmHierarchy.Katana.menus.Menu.Camera.node.TraverseHereNonPersistent(fsm);
    }
    public void ShowSpeed()
    {
        fsmHierarchy.Katana.menus.Menu.Speed.node.TraverseHereNonPersistent(fsm);
    }
}
