/*
 * Creates a new map callout or edits the text and link of the selected one. When the page is
 * enabled, a coroutine waits one frame. It then fills the fields (blank in add mode, otherwise
 * from the selected callout), resets the validation tint and focuses the text field. Enter saves
 * or updates, chosen by the same add-mode check, and Escape cancels. Both save and update validate
 * first and close through ResetUI only on success.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using BestHTTP;

public class DialogNote_Page : FSMPage<KatanaBuilderFSM>
{
	public InputField note_text;
	public InputField note_url;
	public Image noteTextValiImage;

	private void Update() {

		HandleKeyboardInput();
	}

	private void OnEnable() {	
		
		// Do nothing when true.
		if (UIMasterController.instance == null) return;
		
		// Start coroutine to have correct initialization
		InitializeTextDelayed();
	}

	private void InitializeTextDelayed() {
		StartCoroutine(InitializeTextDelayedCoroutine());
	}

	private IEnumerator InitializeTextDelayedCoroutine() {
		
		// Itentionally wait one frame for the layout system to build up all inputs.
		yield return null;
		
		InitializeFields();
		InitializeValidFieldsColor();
		InitializeFocus();
	}

	private void InitializeFocus() {

		// Focus the first input field.
		note_text.Select();
		note_text.ActivateInputField();
	}

	private void InitializeValidFieldsColor() {
		noteTextValiImage.color = Color.white;
	}

	private void InitializeFields() {

		// Add mode starts blank; otherwise the selected callout is read without a null check.
		if(UIDialogController.instance.IsNoteAdd()) {

			note_text.text = string.Empty;
			note_url.text = string.Empty;
		} else {

			note_text.text = StrategyManager.instance.selectedCallout.text;
			note_url.text = StrategyManager.instance.selectedCallout.link;
		}
	}

	private void HandleKeyboardInput() {

		if(Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) {
			if(UIDialogController.instance.IsNoteAdd()) {
				OnFSM_Button_Save();
			} else {
				OnFSM_Button_Update();
			}
		}

		if(Input.GetKeyDown(KeyCode.Escape)) {
			OnFSM_Button_Cancel();
		}
	}

	
	private void SaveNote() {

		if(ValidateData()) {
			
			// The callout is placed at the point of the hit stored in UIDataAccess, so that hit
			// must be set before saving.
			StrategyManager.instance.AddCallout(UIDataAccess.instance.hitValue.point, note_text.text, note_url.text);
			UIDialogController.instance.ResetUI();
		}
	}

	private void UpdateNote() {

		if(ValidateData()) {

			StrategyManager.instance.selectedCallout.text = note_text.text;
			StrategyManager.instance.selectedCallout.link = note_url.text;
			UIDialogController.instance.ResetUI();
		}
	}

	/// <summary>
	/// Only an empty note text fails, and it tints the field light red; a non-empty text restores
	/// white. The link never fails, but it is normalised here even when the text is invalid.
	/// </summary>
	private bool ValidateData() {
		
		bool isValid = true;

		if(note_text.text.Length == 0) {
			isValid = false;
			noteTextValiImage.color = new Color(1f, 0.84f, 0.84f);
		} else {
			noteTextValiImage.color = Color.white;
		}

		if(note_url.text.Length > 0 && !isValidUrl(note_url.text)) {
			note_url.text = "http://" + note_url.text;
		}

		return isValid;
	}

	private bool isValidUrl(string url) {
		
		bool isValidMarker = false;

		isValidMarker |= url.StartsWith("http://");
		isValidMarker |= url.StartsWith("https://");

		return isValidMarker;
	}

	// FSM Events ---------------------------------------------------------------------------------

	[FSMButtonEvent]
	private void OnFSM_Button_Delete() {

		// Deletes without validation and closes the dialog.
		StrategyManager.instance.RemoveSelectedCallout();
		UIDialogController.instance.ResetUI();
	}

	[FSMButtonEvent]
	private void OnFSM_Button_Save() {
		SaveNote();
	}

	[FSMButtonEvent]
	private void OnFSM_Button_Update() {
		UpdateNote();
	}

	[FSMButtonEvent]
	private void OnFSM_Button_Cancel() {
		UIDialogController.instance.ResetUI();
	}
}
