/*
 * Drives the configuration dialog's three tabs and its save, cancel and reset buttons. The current
 * tab is held in UIDialogController. Every frame, Update copies it onto the three toggles, and the
 * toggle events write the user's choice back. ignoreToggle is true only while this page sets the
 * toggles itself. On enable, setup waits one frame in a coroutine, and viewer mode switches to the
 * colors tab. Enter, Escape, Save and Cancel all close the dialog through ResetUI.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DialogConfig_Page : FSMPage<KatanaBuilderFSM> 
{
    #region UI Components

    public Toggle tabHotkeys;
    public Toggle tabColors;
    public Toggle tabControl;

    /// <summary>
    /// True only for the span of the programmatic toggle writes in Update and in the delayed setup.
    /// </summary>
    private bool ignoreToggle;

    [Bindable]
    public bool InvertY 
    {
        // Reads and writes the shared KeyBindings instance directly, so a change applies at once
        // and Save has nothing left to store.
        get { return KeyBindings.instance.invertY; }
        set { KeyBindings.instance.invertY = value; }
    }
    #endregion

    #region MonoBehaviour Methods

    private void Update()
    {
        ignoreToggle = true;
        UpdateTabs();
        ignoreToggle = false;
        HandleKeyboardInput();
    }

    private void OnEnable()
    {
        // OnEnable can run before UIMasterController has set its instance; in that case this
        // enable does no setup.
        if(UIMasterController.instance == null)
            return;
        InitializeDelayed();
    }

    #endregion

    #region Private Methods

    private void InitializeDelayed()
    {
        StartCoroutine(InitializeDelayedCoroutine());
    }

    private IEnumerator InitializeDelayedCoroutine()
    {
        // Resumes on the next frame, so tab setup runs after this enable has returned.
        yield return null;

        ignoreToggle = true;
        InitializeTabs();
        UpdateTabs();
        ignoreToggle = false;
    }

    private void InitializeTabs()
    {
        //if is viewer, open colors page
        if(UIMasterController.instance.isViewerMode)
        {
            UIDialogController.instance.ConfigTabToColors();
        }
    }

    private void UpdateTabs()
    {
        // If none of the three checks match, all toggles keep their current states.
        if(UIDialogController.instance.IsConfigTabHotkeys())
        {
            tabHotkeys.isOn = true;
            tabColors.isOn = false;
            tabControl.isOn = false;
        }
        else if(UIDialogController.instance.IsConfigTabColors())
        {
            tabHotkeys.isOn = false;
            tabColors.isOn = true;
            tabControl.isOn = false;
        }
        else if(UIDialogController.instance.IsConfigTabControl())
        {
            tabHotkeys.isOn = false;
            tabColors.isOn = false;
            tabControl.isOn = true;
        }
    }

    private void HandleKeyboardInput()
    {
        if(Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            OnFSM_Button_Save();
        }

        if(Input.GetKeyDown(KeyCode.Escape))
        {
            OnFSM_Button_Cancel();
        }
    }

    #endregion

    #region FSM Page Events
    [FSMToggleEvent]
    void OnFSM_Toggle_TabHotkeys(bool isset) 
    {
        // Only the toggle turning on switches the tab, so the off event from the previously active
        // toggle changes nothing.
        if(isset) 
        {
            UIDialogController.instance.ConfigTabToHotkeys();
        }
    }

    [FSMToggleEvent]
    void OnFSM_Toggle_TabColors(bool isset) 
    {
        if(isset) 
        {
            UIDialogController.instance.ConfigTabToColors();
        }
    }

    [FSMToggleEvent]
    void OnFSM_Toggle_TabControl(bool isset) 
    {
        if(isset) 
        {
            UIDialogController.instance.ConfigTabToControl();
        }
    }

    [FSMButtonEvent]
    private void OnFSM_Button_Save()
    {
        // Save and Cancel do the same thing, because edits already went into KeyBindings; both
        // only reset the dialog UI.
        UIDialogController.instance.ResetUI();
    }

    [FSMButtonEvent]
    private void OnFSM_Button_Cancel()
    {
        UIDialogController.instance.ResetUI();
    }

    #endregion 

    #region Buttons Callbacks
    [FSMButtonEvent]
    private void OnFSM_Button_ResetColors()
    {
        // Restores the default colors in the shared KeyBindings and leaves the dialog open.
        KeyBindings.instance.DefaultColors();
    }

    [FSMButtonEvent]
    private void OnFSM_Button_ResetHotkeys()
    {
        KeyBindings.instance.DefaultKeyBindings();
    }
    #endregion
}
