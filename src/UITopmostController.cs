/*
 * Owns the topmost branch of the Katana FSM, which only ResetAllUI in UIMasterController resets.
 * It shows the update-available notice unless the application is in viewer mode.
 */
using UnityEngine;
using BestHTTP;
using Vectrosity;
using System.Security.Cryptography;
using System.Diagnostics;
using UnityEngine.UI;

using Debug = UnityEngine.Debug;

public class UITopmostController : FSMPage<KatanaBuilderFSM> {

    #region Singleton

    public static UITopmostController instance { get; private set; }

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

        instance = this;
    }
    
    #endregion
    
    public void ResetUI()
    {
        fsmHierarchy.Katana.topmost.None.node.TraverseHerePersistent(fsm);
    }

    public bool IsClosed()
    {
        return fsm.GetState(fsmHierarchy.Katana.topmost.None.node).isActive;
    }

    public void ShowUpdateAvailable()
    {
        // Reads UIMasterController.instance, so that controller must have run Awake first; in
        // viewer mode the call does nothing.
        if(!UIMasterController.instance.isViewerMode)
            fsmHierarchy.Katana.topmost.UpdateAvailable.node.TraverseHereNonPersistent(fsm);
    }
}
