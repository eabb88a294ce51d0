/*
 * Runs the login dialog. On each enable it clears both fields one frame later and focuses the
 * email field. Enter or the Login button sends the credentials to the server only when both fields
 * are non-empty, then closes the dialog and shows a wait overlay. Escape and Cancel only close the
 * dialog.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DialogLogin_Page : FSMPage<KatanaBuilderFSM> 
{
    #region UI Components

    public InputField email;
    public InputField password;

    #endregion 

    #region MonoBehaviour Methods

    private void Update()
    {
        HandleKeyboardInput();
    }

    private void OnEnable()
    {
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
        // Waits one frame, so the fields are cleared and focused after the enable has finished.
        yield return null;

        InitializeFields();
        InitializeFocus();
    }

    private void InitializeFocus()
    {
        email.Select();
        // Select only highlights the field; ActivateInputField also starts editing, so typing goes
        // straight into it.
        email.ActivateInputField();
    }

    private void InitializeFields()
    {
        email.text = string.Empty;
        password.text = string.Empty;
    }

    private void HandleKeyboardInput()
    {
        if(Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            OnFSM_Button_Login();
        }

        if(Input.GetKeyDown(KeyCode.Escape))
        {
            OnFSM_Button_Cancel();
        }
    }

        #endregion

    #region FSM Page Events
    private void Login()
    {
        if (ValidateData())
        {
            // The result of the call is not checked here: the dialog closes and the wait overlay
            // appears straight away.
            PMServer.Login(email.text, password.text);
            UIDialogController.instance.ResetUI();
            UIOverlayController.instance.ShowWaitForServer();
        }
    }

    private bool ValidateData()
    {
        var result = true;

        // An empty email or password blocks the login silently, with no message to the user.
        if(email.text.Length == 0)
            result = false;

        if(password.text.Length == 0)
            result = false;

        return result;
    }

    [FSMButtonEvent]
    private void OnFSM_Button_Login()
    {
        Login();
    }

    [FSMButtonEvent]
    private void OnFSM_Button_Cancel()
    {
        UIDialogController.instance.ResetUI();
    }

    #endregion
}
