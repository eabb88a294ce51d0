/*
 * Closes the configuration dialog from its button or from the Escape key, and restores the default
 * key-binding colors on request.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfigureEdit_Page : FSMPage<KatanaBuilderFSM>
{
    #region Unity Functions

    void Start ()
    {
    }
	
	void Update ()
    {
        // Checked every frame while the page object is active, so Escape takes the same path as
        // the close button.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnFSM_Button_Close();
        }
    }

   

    #endregion
    #region FSM State Transition Methods

    /// <summary>
    /// Close dialog
    /// </summary>
    [FSMButtonEvent]
    private void OnFSM_Button_Close()
    {
        fsmHierarchy.App.dialogs.None.node.TraverseHereNonPersistent(fsm);
    }

    [FSMButtonEvent]
    private void OnFSM_Button_ResetColor()
    {
        KeyBindings.instance.DefaultColors();
    }
    #endregion
}
