using System;
using System.Collections.Generic;
using System.ComponentModel;
using FullSerializer;

// A round strategy: its header (name, comment, map, team, timings) and, when serialized, the scene objects under
// StrategyManager that make it up: the paths with their waypoints and actions, the annotation areas and the callouts.
// Those are written by PSMonoBehaviourConverter with their place under StrategyManager and come back there when the
// strategy is deserialized, so their setters have nothing to keep.
public class Strategy : INotifyPropertyChanged
{
	public string name = string.Empty;
	public string comment = string.Empty;
	public MapList map;
	// The team the strategy is made for.
	public PlayerSide side;
	// Round length and bomb timer in seconds.
	public float roundDuration = 115f;
	public float bombCountdownDuration = 40f;
	// Cleared on every edit; set again by a timeline built without errors.
	public bool isValid;

	// Counted by the Rescue actions as they are created and removed.
	[NonSerialized]
	public int rescueActionsCount;

	/// <summary>
	/// These getters read the live objects under StrategyManager, so serializing always writes the
	/// current scene. StrategyManager.instance must exist by then.
	/// </summary>
	[fsProperty]
	List<Path> paths
	{
		get { return StrategyManager.instance.GetAllPaths(); }
		set { }
	}

	[fsProperty]
	List<Area> annotations
	{
		get { return StrategyManager.instance.GetAnnotations(); }
		set { }
	}

	[fsProperty]
	List<Callout> callouts
	{
		get { return StrategyManager.instance.GetCallouts(); }
		set { }
	}

	public event PropertyChangedEventHandler PropertyChanged;

	public void NotifyPropertyChanged(string propertyName)
	{
		if (PropertyChanged != null)
			PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
	}

	Strategy temp;

	// Keeps the header, so that the strategy dialog's Cancel can restore it.
	public void SerializeToTemp()
	{
		// A shallow copy. The path, area and callout lists are not captured, since they are read
		// from the scene.
		temp = (Strategy)MemberwiseClone();
	}

	/// <summary>
	/// Does nothing before the first SerializeToTemp. isValid and rescueActionsCount keep their
	/// current values.
	/// </summary>
	public void DeserializeFromTemp()
	{
		if (temp == null)
			return;
		name = temp.name;
		comment = temp.comment;
		map = temp.map;
		side = temp.side;
		roundDuration = temp.roundDuration;
		bombCountdownDuration = temp.bombCountdownDuration;
		NotifyPropertyChanged("name");
		NotifyPropertyChanged("comment");
		NotifyPropertyChanged("side");
	}
}
