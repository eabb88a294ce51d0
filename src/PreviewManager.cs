/*
 * Builds and plays back a preview of the current strategy. SpawnPlayers clears the old preview and
 * spawns one avatar per path. It then fills a TimeLine with an init sequence plus one sequence per
 * player. For each waypoint that sequence holds a PreWaypoint event, the events of the waypoint's
 * actions, events for other paths' inter-actions aimed at it, and a NavMesh walk to the next
 * waypoint. Building the timeline reports failed events and deadlock; these go onto the waypoints
 * and into the strategy's isValid flag. Update advances the slider, whose value-changed callback
 * applies the time. LateUpdate makes the cameras follow the selected player's avatar.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WaypointActions;

/// <summary>
/// Plays the strategy: an avatar per path, moved by the timeline
/// </summary>
public class PreviewManager : PSMonoBehaviour
{
    /// <summary>
    /// Set in Awake; Path's bindable values test it for null before reading players.
    /// </summary>
    public static PreviewManager instance { get; private set; }

    // movement speed in units per second for each behaviour
    public float normalSpeed = 5f;
    public float fastSpeed = 6.5f;
    public float cautiousSpeed = 2.5f;

    /// <summary>
    /// Must carry a PlayerPreview, because SpawnPlayers uses the GetComponent result directly.
    /// </summary>
    public GameObject playerPrefab;
    public GameObject bombPrefab;
    public GameObject granadePrefab;

    public ParticleSystem bombExplosion;
    public ParticleSystem grenadeIncendiary;
    public ParticleSystem grenadeMolotov;
    public ParticleSystem grenadeDecoy;
    public ParticleSystem grenadeFlash;
    public ParticleSystem grenadeHighExplosive;
    public ParticleSystem grenadeSmoke;

    // parents of each team's preview objects
    public Transform ctContainer;
    public Transform tContainer;

    /// <summary>
    /// Required: SpawnPlayers and Update use it without a null check.
    /// </summary>
    public Slider timeLineSlider;
    public Camera fpsCamera;

    // the top-down camera follows the selected player
    public bool followCamera;
    /// <summary>
    /// Multiplies real time; at 2, one second of real time advances the timeline by two seconds.
    /// </summary>
    public float playbackSpeed = 1f;
    // absolute time of the plant, below 0 when the bomb is not planted
    public float bombPlantTime = -1f;

    /// <summary>
    /// Raised only when isPlaying actually changes.
    /// </summary>
    public event Action onPlaybackChanged;

    public bool isPlaying { get; private set; }

    public TimeLine timeLine { get; private set; }

    /// <summary>
    /// Filled by SpawnPlayers and cleared by DespawnPlayers; Path reads it to show the preview
    /// player's values.
    /// </summary>
    public readonly Dictionary<Path, PlayerPreview> players = new Dictionary<Path, PlayerPreview>();
    /// <summary>
    /// Links each action to its generated event; it has the same lifetime as players.
    /// </summary>
    public readonly Dictionary<WaypointAction, TimeLineEventBase> actionToTimeLine = new Dictionary<WaypointAction, TimeLineEventBase>();

    bool fpsMode;
    /// <summary>
    /// Height of the first-person camera above the avatar's position.
    /// </summary>
    const float eyeHeight = 1.6f;

    protected override void Awake()
    {
        base.Awake();
        instance = this;
        // An empty timeline, so SetTime and Update work before the first SpawnPlayers.
        timeLine = new TimeLine();
    }

    /// <summary>
    /// Makes the avatars and builds the timeline of the current strategy
    /// </summary>
    public void SpawnPlayers()
    {
        // Pauses playback and destroys the previous avatars before new ones are made.
        DespawnPlayers();
        timeLine = new TimeLine();

        // The init sequence is added first, ahead of every player's sequence.
        var initSequence = new TimeLineSequence();
        initSequence.events.Add(new InitPreview());
        timeLine.sequences.Add(initSequence);

        List<Path> paths = StrategyManager.instance.GetAllPaths();
        foreach (Path path in paths)
        {
            GameObject avatar = Instantiate(playerPrefab);
            avatar.name = path.name;
            // Terrorist avatars go under tContainer and all others under ctContainer. A path with
            // no waypoints leaves its avatar at the prefab's position.
            avatar.transform.SetParent(path.side == PlayerSide.Terrorist ? tContainer : ctContainer, false);
            if (path.waypoints.Count > 0)
            {
                avatar.transform.position = path.waypoints[0].transform.position;
            }

            PlayerPreview preview = avatar.GetComponent<PlayerPreview>();
            // A clone, so events change the preview's copy and never the path's saved settings.
            preview.player = path.defaultPlayerSettings.Clone();
            preview.player.side = path.side;
            preview.sequence = new TimeLineSequence();
            players.Add(path, preview);
            timeLine.sequences.Add(preview.sequence);
        }

        // waypoints that an inter-action of another path chose as its partner
        var partners = new Dictionary<Waypoint, List<InterAction>>();
        foreach (Path path in paths)
        {
            foreach (Waypoint waypoint in path.waypoints)
            {
                foreach (WaypointAction action in waypoint.AllActions())
                {
                    InterAction interAction = action as InterAction;
                    string message;
                    // Only inter-actions valid at their own waypoint are registered. They are
                    // keyed by the partner waypoint named in interactWith.
                    if (interAction != null && interAction.IsValidAtWaypoint(waypoint, out message))
                    {
                        if (!partners.ContainsKey(interAction.interactWith))
                        {
                            partners.Add(interAction.interactWith, new List<InterAction>());
                        }
                        partners[interAction.interactWith].Add(interAction);
                    }
                }
            }
        }

        foreach (Path path in paths)
        {
            PlayerPreview preview = players[path];
            List<TimeLineEventBase> events = preview.sequence.events;
            // Each sequence starts with InitPlayer. Each waypoint then adds PreWaypoint, its own
            // action events, its partners' events and the walk onward.
            events.Add(new InitPlayer(preview, path));

            List<Waypoint> waypoints = path.waypoints;
            for (int i = 0; i < waypoints.Count; i++)
            {
                Waypoint waypoint = waypoints[i];
                events.Add(new PreWaypoint(preview, path, waypoint));

                foreach (WaypointAction action in waypoint.AllActions())
                {
                    TimeLineEventBase actionEvent = action.GenerateEvent(waypoint, preview);
                    events.Add(actionEvent);
                    actionToTimeLine.Add(action, actionEvent);
                }

                List<InterAction> others;
                if (partners.TryGetValue(waypoint, out others))
                {
                    foreach (InterAction other in others)
                    {
                        // The partner path gets an event made by the other path's inter-action at
                        // this waypoint; this links the two sequences.
                        events.Add(other.GenerateEventForOther(waypoint, preview));
                    }
                }

                // boost and super jump move the player to the next waypoint themselves
                if (i + 1 < waypoints.Count && !waypoint.HasAction<BoostPlayer>() && !waypoint.HasAction<TeleportPlayer>())
                {
                    NavMeshPath navPath = new NavMeshPath();
                    // The walk follows the NavMesh corners from this waypoint to the next; the
                    // last waypoint gets no walk.
                    NavMesh.CalculatePath(waypoint.transform.position, waypoints[i + 1].transform.position, NavMesh.AllAreas, navPath);
                    events.Add(new PathSegmentEvent(new List<Vector3>(navPath.corners), preview.transform));
                }
            }
        }

        TimeLineIterationState state = timeLine.Build();
        // Valid only when no event failed and the timeline is not deadlocked.
        bool valid = state.failedEvents.Count == 0 && !state.isInDeadLock;

        foreach (Path path in paths)
        {
            foreach (Waypoint waypoint in path.waypoints)
            {
                string errors = null;
                foreach (var failed in state.failedEvents)
                {
                    if (failed.Item2 == (object)waypoint)
                    {
                        // Messages for the same waypoint are joined by newlines, for example "A"
                        // and "B" become "A\nB"; null clears earlier errors.
                        errors = errors == null ? failed.Item1 : errors + "\n" + failed.Item1;
                    }
                }
                waypoint.timeLineErrors = errors;
                // an action out of place (its message shows on the waypoint) makes the strategy invalid too
                foreach (WaypointAction action in waypoint.AllActions())
                {
                    string message;
                    // With &=, one invalid action anywhere makes the whole strategy invalid, and
                    // every action is still checked.
                    valid &= action.IsValidAtWaypoint(waypoint, out message);
                }
            }
        }

        Strategy strategy = StrategyManager.instance.strategy;
        strategy.isValid = valid;
        // Raised so that bindings on isValid refresh.
        strategy.NotifyPropertyChanged("isValid");

        // the slider's callback applies the time and shows it; a slider already at 0 does not call it
        if (timeLineSlider.value == 0f)
        {
            timeLineSlider.onValueChanged.Invoke(0f);
        }
        timeLineSlider.value = 0f;
    }

    /// <summary>
    /// Removes the avatars and everything the preview spawned
    /// </summary>
    public void DespawnPlayers()
    {
        Pause(true);
        foreach (Transform container in new Transform[] { ctContainer, tContainer })
        {
            // Destroy takes effect at the end of the frame, so childCount stays the same during
            // this loop and indexing by i reaches every child.
            for (int i = 0; i < container.childCount; i++)
            {
                Destroy(container.GetChild(i).gameObject);
            }
        }
        players.Clear();
        actionToTimeLine.Clear();
        timeLine = new TimeLine();
        // Back to "not planted".
        bombPlantTime = -1f;
    }

    /// <summary>
    /// Applies the timeline at the absolute time
    /// </summary>
    public void SetTime(float time)
    {
        timeLine.SetTime(time);
        // The roster is refreshed after the time is applied, so its bindable values match the new
        // time.
        StrategyManager.instance.OnRefreshPreviewRoster();
    }

    public void Pause(bool paused)
    {
        // Returns when already in the requested state; for example, playing while paused is false.
        if (isPlaying != paused)
        {
            return;
        }
        isPlaying = !paused;
        if (onPlaybackChanged != null)
        {
            onPlaybackChanged();
        }
    }

    /// <summary>
    /// Switches the first-person camera on the selected player
    /// </summary>
    public void SetFpsMode(bool on)
    {
        // The flag is kept even without a camera; LateUpdate checks both.
        fpsMode = on;
        if (fpsCamera != null)
        {
            fpsCamera.gameObject.SetActive(on);
        }
    }

    void Update()
    {
        if (!isPlaying)
        {
            return;
        }
        // the slider applies the time
        float time = Mathf.Min(timeLineSlider.value + Time.deltaTime * playbackSpeed, timeLine.length);
        // Clamped to the timeline's length. For example, a value of 9.9, a delta of 0.2, speed 1
        // and length 10 give 10, and playback then pauses.
        timeLineSlider.value = time;
        if (time >= timeLine.length)
        {
            Pause(true);
        }
    }

    void LateUpdate()
    {
        PlayerPreview selected;
        Path path = StrategyManager.instance.selectedPath;
        // Nothing follows when no path is selected or the selected path has no avatar.
        if (path == null || !players.TryGetValue(path, out selected))
        {
            return;
        }

        Vector3 position = selected.transform.position;
        if (followCamera && CameraControl.instance.topDownOn)
        {
            Transform cameraTransform = Camera.main.transform;
            // Only x and z follow the avatar; the camera keeps its height.
            cameraTransform.position = new Vector3(position.x, cameraTransform.position.y, position.z);
        }
        if (fpsMode && fpsCamera != null)
        {
            fpsCamera.transform.position = position + Vector3.up * eyeHeight;
            // The first-person camera takes the avatar's facing, as set by the timeline events.
            fpsCamera.transform.rotation = selected.transform.rotation;
        }
    }
}
