/*
 * UI state shared as a scene singleton. Awake publishes the instance, and other controllers park
 * values in its internal fields; for example, UIDialogController stores a raycast hit in hitValue
 * before it opens a note. The bindable properties report each assignment to listeners through
 * NotifyPropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Data the UI shows and hands between its controllers.
/// </summary>
public class UIDataAccess : PSMonoBehaviour, IBindingContext, INotifyPropertyChanged {

    #region Singleton

    public static UIDataAccess instance { get; private set; }

    #endregion

    public PMServer server;
    public Slider timelineSlider;
    public float versionNumber = 1.0f;

    /// <summary>
    /// Playback multipliers of the speed slider's steps; the last is quick play.
    /// </summary>
    public float[] speeds = { 0.25f, 0.5f, 1f, 2f, 4f };

    [Bindable] public float speedValue = 2;

    internal WaypointAction actionToEdit;
    internal Vector2 floaterPos;
    internal RaycastHit hitValue;

    List<Tuple<string, int>> _greandeLimits = new List<Tuple<string, int>>();
    string _networkError;

    public event PropertyChangedEventHandler PropertyChanged;

    protected override void Awake() {
        base.Awake();

        // This is set after base.Awake, so instance stays null before any Awake runs, and a later
        // instance's Awake replaces it.
        instance = this;
    }

    [Bindable]
    public List<Tuple<string, int>> greandeLimits {
        get { return _greandeLimits; }
        // Notifies on every assignment, even of the same list; adding to or removing from the list
        // in place raises nothing.
        set { _greandeLimits = value; NotifyPropertyChanged("greandeLimits"); }
    }

    [Bindable]
    public string networkError {
        get { return _networkError; }
        set { _networkError = value; NotifyPropertyChanged("networkError"); }
    }

    public string versionNumberFormatted {
        // Invariant culture keeps the dot separator on every locale: 1.0 gives "1.0", 1.25 gives
        // "1.25" and 1.234 gives "1.23".
        get { return versionNumber.ToString("0.0#", System.Globalization.CultureInfo.InvariantCulture); }
    }

    public float GetSpeed(int step) {
        // Out-of-range steps clamp to the ends: with the five default speeds, -1 gives 0.25 and 9
        // gives 4.
        return speeds[Mathf.Clamp(step, 0, speeds.Length - 1)];
    }

    public void WebUnlockBuilder() {
        Application.OpenURL(ServerBindings.websiteBase + "builder");
    }

    public void NotifyPropertyChanged(string propertyName) {
        if (PropertyChanged != null)
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
}
