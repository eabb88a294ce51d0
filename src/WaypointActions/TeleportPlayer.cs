/*
 * Defines the actions a player can be given at a waypoint, and the timeline events that replay
 * those actions in the preview: moving, turning, holding, bomb handling, hostage rescue and kills.
 * Each action class holds the settings and checks the waypoint, and its GenerateEvent builds the
 * event that runs on the player's sequence. The events share world state through named
 * interpolators on the TimeLine: "bomb" and "hostage" plus a sibling index. Iterate writes
 * snapshots into them, and PostIterate checks them at beginTime - 0.01 so that it sees what
 * earlier events left behind. SetTime, Forward and Backward then apply or undo the effect on the
 * preview player as the playhead moves either way, gated by wasValidAtLastIteration.
 */
using System.Collections.Generic;
using UnityEngine;
using FullInspector;
using System;

namespace WaypointActions
{
	/// <summary>
	/// Moves the player in a straight line from its waypoint to the next sibling waypoint once the
	/// synchronized wait is over. The helper instance on the partner's side has no waypoint and
	/// takes part only in the synchronization.
	/// </summary>
	public class BoostPlayerEvent : TimeLineSynchronizeEvent
	{
		private BoostPlayer action;
		private PlayerPreview player;
		private Waypoint waypoint1;
		private Waypoint waypoint2;
		/// <summary>
		/// When true, waypoint1 and waypoint2 stay null, and every use of them is guarded by
		/// !helper.
		/// </summary>
		private bool helper;
		/// <summary>
		/// Wait part of the length, as computed by the base class; SetTime subtracts it so the
		/// travel starts only after the sync.
		/// </summary>
		private float syncTime;
		/// <summary>
		/// Starts below zero, so a first SetTime before the travel writes nothing, while a first
		/// call past the end still places the player on waypoint2.
		/// </summary>
		private float previousPercent = float.MinValue;

		public BoostPlayerEvent(BoostPlayer action, PlayerPreview player, Waypoint waypoint, string syncName, bool helper) : base(syncName)
		{
			this.action = action;
			this.player = player;
			this.helper = helper;
			if (!helper)
			{
				waypoint1 = waypoint;
			}
		}

		public override void Iterate(TimeLine timeLine, TimeLineIterationState state)
		{
			base.Iterate(timeLine, state);

			// A null partner comes from InterAction.IsValidAtWaypoint, which clears interactWith
			// when no waypoint is near enough; setting cutFrom to beginTime ends the sequence at
			// this event.
			if (action.interactWith == null)
			{
				//If there is no partner, stop the movement of this player
				sequence.cutFrom = beginTime;
			}
		}

		protected override bool PostIterate(TimeLine timeLine, TimeLineIterationState state)
		{
			if (!helper)
			{
				//Get the next waypoint
				int myindex = waypoint1.transform.GetSiblingIndex();
				// The next waypoint is the next child of the same parent transform. On the last
				// child waypoint2 is not assigned here and, while still null, the event fails with
				// the message below.
				if (myindex + 1 < waypoint1.transform.parent.childCount)
				{
					waypoint2 = waypoint1.transform.parent.GetChild(myindex + 1).GetComponent<Waypoint>();
				}

				if (waypoint2 == null)
				{
					state.failedEvents.Add(new Tuple<string, object>("You cannot boost on the last waypoint.", waypoint1));
					return false;
				}
			}

			return true;
		}

		protected override float CalculateLength(TimeLine timeLine)
		{
			// Total length is the sync wait plus BoostPlayer.boostSpeed, which is used as the
			// travel duration; for example a 2 s wait and a boostSpeed of 1 give a length of 3.
			syncTime = base.CalculateLength(timeLine);
			return syncTime + BoostPlayer.boostSpeed;
		}

		public override void SetTime(float time)
		{
			// Nothing moves unless the last validation passed, and the helper never moves its
			// player.
			if (wasValidAtLastIteration)
			{
				if (!helper)
				{
					// Maps the travel part to 0..1. With beginTime 10, syncTime 2 and length 3,
					// time 12.5 gives (12.5-10-2)/(3-2) = 0.5, so the player is halfway.
					float percent = (time - beginTime - syncTime) / (length - syncTime);
					// a jump over an end of the lift still sets that end
					if (!(percent < 0f && previousPercent < 0f || percent > 1f && previousPercent > 1f))
					{
						player.transform.position = Vector3.Lerp(waypoint1.transform.position, waypoint2.transform.position, percent);
					}
					previousPercent = percent;
				}
			}
		}
	}

	/// <summary>
	/// Hands the bomb from this player to the player of a nearby waypoint on another path. Both
	/// generated events get the same syncName, which is made once per instance.
	/// </summary>
	[Serializable]
	public class GiveBomb : InterAction
	{
		/// <summary>
		/// Both events are kept because the giving event's Iterate reads the receiver from
		/// getEvent.player, so GenerateEventForOther must have run before that Iterate.
		/// </summary>
		internal GiveBombEvent giveEvent;
		internal GiveBombEvent getEvent;
		private string syncName = GenerateName();
		
		public override string displayName
		{
			get
			{
				return "Give Bomb";
			}
		}

		protected override string noInteractionPartnerMessage
		{
			get
			{
				return "An other players waypoint must be nearby!";
			}
		}

		public override TimeLineEventBase GenerateEvent (Waypoint waypoint, PlayerPreview player)
		{
			// The acting player's event has give = true; the partner's event, built by
			// GenerateEventForOther, has give = false.
			giveEvent = new GiveBombEvent(this, waypoint, player, syncName, true);
			return giveEvent;
		}

		public override TimeLineEventBase GenerateEventForOther (Waypoint otherWaypoint, PlayerPreview otherPlayer)
		{
			getEvent = new GiveBombEvent(this, otherWaypoint, otherPlayer, syncName, false);
			return getEvent;
		}
	}

	public class GiveBombEvent : TimeLineSynchronizeEvent
	{
		private GiveBomb action;
		internal PlayerPreview player { get; private set; }
		private Waypoint waypoint;
		private bool give;

		private float previousTime = float.MinValue;

		public GiveBombEvent(GiveBomb action, Waypoint waypoint, PlayerPreview player, string syncName, bool give) : base(syncName)
		{
			this.action = action;
			this.waypoint = waypoint;
			this.player = player;
			this.give = give;
		}

		public override void Iterate(TimeLine timeLine, TimeLineIterationState state)
		{
			base.Iterate(timeLine, state);

			// Only the giving side records the hand-over, as a snapshot at beginTime that names
			// the receiver as the bomb holder. There is no snapshot when no partner was found.
			if (give && wasValidAtLastIteration && action.interactWith != null)
			{
				BombInterpolator interpolator = timeLine.GetInterpolator<BombInterpolator>("bomb");
				interpolator.AddSnapshot(beginTime, new BombState { currentPlayer = action.getEvent.player });
			}
		}

		protected override bool PostIterate (TimeLine timeLine, TimeLineIterationState state)
		{
			if (give)
			{
				BombInterpolator interpolator = timeLine.GetInterpolator<BombInterpolator>("bomb");
				// Sampling just before beginTime keeps this event's own snapshot at beginTime out
				// of the check, so the giver must already hold the bomb. The receiving side always
				// passes.
				BombState bombState = interpolator.Interpolate(beginTime - 0.01f);
				if (bombState == null || bombState.currentPlayer != player)
				{
					state.failedEvents.Add(new Tuple<string, object>("Bomb is not at the current player!", waypoint));
					return false;
				}
			}
			return true;
		}

		public override void SetTime(float time)
		{
			base.SetTime(time);

			// Forward runs once when the playhead crosses the end of the event going forward, and
			// Backward when it crosses back. With beginTime 4 and length 1, a step from 4.8 to 5.2
			// gives Forward, and a later step to 4.9 gives Backward.
			if (previousTime < beginTime + length && time >= beginTime + length)
			{
				Forward();
			}
			if (previousTime >= beginTime + length && time < beginTime + length)
			{
				Backward();
			}
			
			previousTime = time;
		}

		private void Forward()
		{
			if (wasValidAtLastIteration)
			{
				// !give is false for the giver, who loses the bomb, and true for the receiver, who
				// gains it; Backward sets the opposite values.
				player.player.hasBomb = !give;
			}
		}

		private void Backward()
		{
			if (wasValidAtLastIteration)
			{
				player.player.hasBomb = give;			
			}
		}
	}

	/// <summary>
	/// Keeps the player in place for waitTime seconds; the time is edited by dragging on the
	/// waypoint.
	/// </summary>
	[Serializable]
	public class HoldPosition : WaypointAction
	{
		public float waitTime = 2f;
		
		public override string displayName
		{
			get
			{
				return "Hold position";
			}
		}

		public override TimeLineEventBase GenerateEvent (Waypoint waypoint, PlayerPreview player)
		{
			return new HoldPositionEvent(this);
		}

		protected override void OnDrag (Vector2 normalizedDelta)
		{
			// Each full normalized unit of vertical drag adds 10 s, clamped to 0..100. From 2 s, a
			// drag with y = 0.15 gives 3.5 and shows "Hold time: 3.5".
			waitTime += normalizedDelta.y * 10f;
			waitTime = Mathf.Clamp(waitTime, 0f, 100f);
			waypoint.ShowInfo("Hold time: " + waitTime.ToString("F1"));
		}

		public override void OnUpdate ()
		{
			if (isDragging)
			{
				// Resets the waypoint's info timer on every update while the drag lasts.
				waypoint.ResetInfoTimer();
			}
		}
	}

	public class HoldPositionEvent : TimeLineEventBase
	{
		private HoldPosition action;
		public HoldPositionEvent(HoldPosition action)
		{
			this.action = action;
		}
		
		protected override float CalculateLength(TimeLine timeLine)
		{
			// Reads waitTime each time the length is computed, so an edit takes effect on the next
			// computation.
			return action.waitTime;
		}
	}

	/// <summary>
	/// Sets up a player's sequence data from its path's defaults and records whether that player
	/// starts with the bomb.
	/// </summary>
	public class InitPlayer : TimeLineEventShort
	{
		private PlayerPreview player;
		private Path path;

		public InitPlayer(PlayerPreview player, Path path)
		{
			this.player = player;
			this.path = path;
		}
		
		public override void Iterate(TimeLine timeLine, TimeLineIterationState state)
		{
			base.Iterate (timeLine, state);

			// The sequence gets a clone rather than the defaults object, because later events such
			// as PreWaypoint and RescueEvent change this data.
			sequence.SetData(path.defaultPlayerSettings.Clone());

			if (path.defaultPlayerSettings.hasBomb)
			{
				// The snapshot at beginTime makes this player the bomb holder, which later bomb
				// checks find when they interpolate.
				BombInterpolator interpolator = timeLine.GetInterpolator<BombInterpolator>("bomb");
				interpolator.AddSnapshot(beginTime, new BombState { currentPlayer = player });
			}
		}

		protected override void Forward()
		{
			// The flag is touched only when the default has the bomb; otherwise it is left to the
			// other bomb events.
			if (path.defaultPlayerSettings.hasBomb)
			{
				player.player.hasBomb = true;
			}
		}

		protected override void Backward()
		{
			if (path.defaultPlayerSettings.hasBomb)
			{
				player.player.hasBomb = true;
			}
		}
	}

	/// <summary>
	/// A zero-length event that resets state for the whole preview: every hostage of the current
	/// map starts unrescued, and the plant time is cleared.
	/// </summary>
	public class InitPreview : TimeLineEventBase
	{
		public InitPreview()
		{
			
		}

		public override void Iterate(TimeLine timeLine, TimeLineIterationState state)
		{
			base.Iterate (timeLine, state);

			Map map = MapManager.instance.currentMap;

			foreach(GameObject hostage in map.hostages)
			{
				// The key must match RescueEvent.hostageId, which is built the same way from the
				// sibling index, so that both write to the same interpolator.
				string hostageId = "hostage" + hostage.transform.GetSiblingIndex();
				HostageInterpolator interpolator = timeLine.GetInterpolator<HostageInterpolator>(hostageId);
				interpolator.AddSnapshot(beginTime, new HostageState{ hostage = hostage, rescued = false });
			}

			// Stays -1 unless a valid PutDownBombEvent that plants the bomb sets it to the plant
			// time.
			PreviewManager.instance.bombPlantTime = -1f;
		}

		protected override float CalculateLength(TimeLine timeLine)
		{
			return 0f;
		}
	}

	/// <summary>
	/// Base for actions that need a partner, which is the nearest waypoint of another path on the
	/// same side.
	/// </summary>
	[Serializable]
	public abstract class InterAction : WaypointAction
	{
		/// <summary>
		/// Partners must be strictly closer than this distance in world units.
		/// </summary>
		protected const float maxDistance = 1.3f;
		
		[ShowInInspector]
		internal Waypoint interactWith;

		public abstract TimeLineEventBase GenerateEventForOther(Waypoint otherWaypoint, PlayerPreview otherPlayer);

		/// <summary>
		/// Builds a 20-character random string. The paired events of one action use it as a shared
		/// sync name.
		/// </summary>
		protected static string GenerateName()
		{
			string name = string.Empty;
			for (int i = 0; i < 20; i++)
			{
				name += (char)UnityEngine.Random.Range(97, 122);
			}
			return name;
		}
		
		/// <summary>
		/// Scans every path of the waypoint's side except the waypoint's own path
		/// (waypoint.parent). With candidates at 1.0 and 0.8 it picks the one at 0.8, and a
		/// waypoint at exactly 1.3 is never picked.
		/// </summary>
		public override bool IsValidAtWaypoint(Waypoint waypoint, out string message)
		{
			Waypoint closest = null;
			float distance = float.MaxValue;
			foreach(Path path in StrategyManager.instance.GetPaths(waypoint.side))
			{
				if (path == waypoint.parent)
				{
					continue;
				}

				foreach(Waypoint way in path.waypoints)
				{
					float dist = (waypoint.transform.position - way.transform.position).magnitude;
					if (dist < maxDistance && dist < distance)
					{
						closest = way;
						distance = dist;
					}
				}
			}

			// The result is stored even when it is null. Calling this check therefore also
			// replaces or clears the partner that the events read.
			interactWith = closest;

			if (interactWith != null)
			{
				message = null;
				return true;
			}
			else
			{
				message = noInteractionPartnerMessage;
				return false;
			}
		}

		protected abstract string noInteractionPartnerMessage { get; }
	}

	/// <summary>
	/// Kills an enemy player. playerId is an index into the path list of the opposite side, and a
	/// negative value means the target was deleted.
	/// </summary>
	[Serializable]
	public class KillTarget : WaypointAction
	{
		public int playerId;

		public override string displayName
		{
			get
			{
				return "Kill target";
			}
		}

		public override TimeLineEventBase GenerateEvent (Waypoint waypoint, PlayerPreview player)
		{
			return new KillTargetEvent(this, player, waypoint);
		}

		public override bool IsValidAtWaypoint (Waypoint waypoint, out string message)
		{
			if (playerId < 0)
			{
				message = "Target was deleted";
				return false;
			}
			message = null;
			return true;
		}
	}

	public class KillTargetEvent : TimeLineEventShort
	{
		private KillTarget action;
		private PlayerPreview player;
		private Waypoint waypoint;

		/// <summary>
		/// These are filled in by PostIterate and read by Iterate, Forward and Backward.
		/// </summary>
		private TimeLineSequence enemySequence;
		private PlayerPreview enemyPlayer;
		private bool enemyHasBomb;

		public KillTargetEvent(KillTarget action, PlayerPreview player, Waypoint waypoint)
		{
			this.action = action;
			this.player = player;
			this.waypoint = waypoint;
		}

		public override void Iterate(TimeLine timeLine, TimeLineIterationState state)
		{
			base.Iterate (timeLine, state);

			if (wasValidAtLastIteration && enemySequence != null)
			{
				// The enemy's sequence is shortened only, never extended. cutFrom 20 with
				// beginTime 12 becomes 12, but an earlier cut at 8 stays.
				if (enemySequence.cutFrom > beginTime)
				{
					enemySequence.cutFrom = beginTime;
				}

				if (enemyHasBomb)
				{
					BombInterpolator interpolator = timeLine.GetInterpolator<BombInterpolator>("bomb");

					// A killed carrier drops the bomb where its path is cut, taken from the first
					// path segment that reports a cut position. The snapshot has a position and no
					// holder, so PickUpBombEvent can find it there.
					foreach(TimeLineEventBase evt in enemySequence.events)
					{
						PathSegmentEvent pse = evt as PathSegmentEvent;
						if (pse != null)
						{
							Vector3? pos = pse.GetCutSegmentPosition();
							if (pos.HasValue)
							{
								interpolator.AddSnapshot(beginTime, new BombState { currentPosition = pos.Value, set = false });
								break;
							}
						}
					}
				}
			}
		}

		protected override bool PostIterate(TimeLine timeLine, TimeLineIterationState state)
		{
			string message;
			if (!action.IsValidAtWaypoint(waypoint, out message))
			{
				return false;
			}

			// The old flag is kept so that state.changeCount goes up whenever the bomb result
			// differs from the previous pass.
			bool previousHadBomb = enemyHasBomb;

			enemyHasBomb = false;
			// The enemy side is the other of Counter and Terrorist; any side other than Counter
			// maps to Counter.
			PlayerSide enemySide = waypoint.side == PlayerSide.Counter ? PlayerSide.Terrorist : PlayerSide.Counter;
			try
			{
				Path enemyPath = StrategyManager.instance.GetPaths(enemySide)[action.playerId];
				enemyPlayer = PreviewManager.instance.players[enemyPath];
				enemySequence = enemyPlayer.sequence;
				// A cut before this event's start means the enemy already stopped earlier. A cut
				// at exactly beginTime passes.
				if (enemySequence.cutFrom < beginTime)
				{
					state.failedEvents.Add(new Tuple<string, object>("Enemy player already dead", waypoint));
					if (previousHadBomb != enemyHasBomb)
					{
						state.changeCount++;
					}
					return false;
				}

				BombInterpolator interpolator = timeLine.GetInterpolator<BombInterpolator>("bomb");
				// Sampled just before the kill, to see whether the enemy is the holder at that
				// moment.
				BombState bombState = interpolator.Interpolate(beginTime - 0.01f);
				if (bombState != null && bombState.currentPlayer == enemyPlayer)
				{
					enemyHasBomb = true;
				}

				if (previousHadBomb != enemyHasBomb)
				{
					state.changeCount++;
				}
			}
			catch (IndexOutOfRangeException)
			{
				// Clearing the sequence makes Iterate skip the cut and the bomb drop.
				enemySequence = null;
				state.failedEvents.Add(new Tuple<string, object>("Enemy player index out of range", waypoint));
				return false;
			}

			return true;
		}

		protected override float CalculateLength (TimeLine timeLine)
		{
			return 0f;
		}
		
		/// <summary>
		/// Marks the enemy dead and, if it carried the bomb, clears its flag; Backward restores
		/// both.
		/// </summary>
		protected override void Forward()
		{
			if (wasValidAtLastIteration)
			{
				enemyPlayer.isDead = true;
				if (enemyHasBomb)
				{
					enemyPlayer.player.hasBomb = false;
				}
			}
		}
		
		protected override void Backward()
		{
			if (wasValidAtLastIteration)
			{
				enemyPlayer.isDead = false;
				if (enemyHasBomb)
				{
					enemyPlayer.player.hasBomb = true;
				}
			}
		}
	}

	/// <summary>
	/// Counter players defuse a planted bomb and Terrorist players pick up a loose one; the label
	/// follows the waypoint's side.
	/// </summary>
	[Serializable]
	public class PickUpBomb : WaypointAction
	{
		/// <summary>
		/// Durations in seconds for a Counter player, chosen by whether the layout has a kit.
		/// </summary>
		public const float defuseTime = 10f;
		public const float defuseTimeWithKit = 5f;

		public override string displayName
		{
			get
			{
				if (waypoint.side == PlayerSide.Counter)
				{
					return "Defuse bomb";
				}
				else
				{
					return "Pick up bomb";
				}
			}
		}

		public override TimeLineEventBase GenerateEvent (Waypoint waypoint, PlayerPreview player)
		{
			return new PickUpBombEvent(this, waypoint, player);
		}
		
		public override bool IsValidAtWaypoint(Waypoint waypoint, out string message)
		{
			message = null;
			return true;
		}
	}

	/// <summary>
	/// A composite with one EventShort child that calls Forward and Backward when the playhead
	/// passes it.
	/// </summary>
	public class PickUpBombEvent : TimeLineEventComposite
	{
		private PickUpBomb action;
		private Waypoint waypoint;
		private PlayerPreview player;
		private EventShort pickupEvent;

		public PickUpBombEvent (PickUpBomb action, Waypoint waypoint, PlayerPreview player)
		{
			this.action = action;
			this.waypoint = waypoint;
			this.player = player;

			pickupEvent = new EventShort(Forward, Backward);
			events.Add(pickupEvent);
		}
		
		protected override bool zeroLengthOnFail
		{
			get
			{
				return true;
			}
		}
		
		protected override float CalculateLength(TimeLine timeLine)
		{
			// Valid Counter players take 5 s with a kit and 10 s without. Terrorist players and
			// failed events take 0 s.
			if (player.player.side == PlayerSide.Counter)
			{
				if (wasValidAtLastIteration)
				{
					if (player.player.layout.kit)
					{
						return PickUpBomb.defuseTimeWithKit;
					}
					else
					{
						return PickUpBomb.defuseTime;
					}
				}
				else
				{
					return 0f;
				}
			}
			else
			{
				return 0f;
			}
		}

		public override void Iterate(TimeLine timeLine, TimeLineIterationState state)
		{
			base.Iterate (timeLine, state);

			if (wasValidAtLastIteration)
			{
				BombInterpolator interpolator = timeLine.GetInterpolator<BombInterpolator>("bomb");
				if (player.player.side == PlayerSide.Terrorist)
				{
					// The snapshot lands at the end of the event: a Terrorist becomes the holder,
					// and a Counter defuse marks the bomb defused once the 5 or 10 s have passed.
					interpolator.AddSnapshot(beginTime + length, new BombState { currentPlayer = player });
				}
				else
				{
					interpolator.AddSnapshot(beginTime + length, new BombState { defused = true });
				}
			}

			// Set after base.Iterate so that it uses this pass's length; for a pickup the length
			// is 0.
			pickupEvent.beginTime = length;
		}

		protected override bool PostIterate(TimeLine timeLine, TimeLineIterationState state)
		{
			BombInterpolator interpolator = timeLine.GetInterpolator<BombInterpolator>("bomb");
			// The checks run in order and the first failure gives the message. currentPosition is
			// null while a player holds the bomb, because holder snapshots set only currentPlayer.
			BombState bombState = interpolator.Interpolate(beginTime - 0.01f);
			if (bombState == null)
			{
				state.failedEvents.Add(new Tuple<string, object>("There is no bomb here.", waypoint));
				return false;
			}

			if (bombState.currentPosition == null)
			{
				state.failedEvents.Add(new Tuple<string, object>("There is no bomb here.", waypoint));
				return false;
			}

			// The bomb must lie within 1 unit of the waypoint: 0.8 passes and 1.2 gives "The bomb
			// is elsewhere.".
			if ((bombState.currentPosition.Value - waypoint.transform.position).magnitude > 1f)
			{
				state.failedEvents.Add(new Tuple<string, object>("The bomb is elsewhere.", waypoint));
				return false;
			}

			if (bombState.defused)
			{
				state.failedEvents.Add(new Tuple<string, object>("You cannot pick up a defused bomb.", waypoint));
				return false;
			}

			if (player.player.side == PlayerSide.Counter && bombState.set == false)
			{
				state.failedEvents.Add(new Tuple<string, object>("Bomb is not planted, You cannot defuse.", waypoint));
				return false;
			}

			if (player.player.side == PlayerSide.Terrorist && bombState.set == true)
			{
				state.failedEvents.Add(new Tuple<string, object>("You cannot pickup a planted bomb.", waypoint));
				return false;
			}

			string message = null;
			if (!action.IsValidAtWaypoint(waypoint, out message))
			{
				return false;
			}

			return true;
		}

		private void Forward()
		{
			// Only Terrorists get the flag; a defuse shows up only through the defused snapshot.
			if (wasValidAtLastIteration && player.player.side == PlayerSide.Terrorist)
			{
				player.player.hasBomb = true;
			}
		}

		private void Backward()
		{
			if (wasValidAtLastIteration && player.player.side == PlayerSide.Terrorist)
			{
				player.player.hasBomb = false;
			}
		}
	}

	/// <summary>
	/// Runs before a waypoint. It copies the waypoint's behaviour into the sequence data, and it is
	/// valid only when the player carried a hostage and the waypoint lies in one of the map's bomb
	/// areas.
	/// </summary>
	public class PreWaypoint : TimeLineEventShort
	{
		private PlayerPreview player;
		private Path path;
		private Waypoint waypoint;

		private bool previousHasHostage;

		public PreWaypoint(PlayerPreview player, Path path, Waypoint waypoint)
		{
			this.player = player;
			this.path = path;
			this.waypoint = waypoint;
		}

		public override void Iterate(TimeLine timeLine, TimeLineIterationState state)
		{
			base.Iterate (timeLine, state);
			
			Player playerData = sequence.GetData<Player>();
			playerData.behaviour = waypoint.behaviour;
			
			// The flag is read before it is cleared. PostIterate bases validity on this earlier
			// value, and the clear itself waits for a valid result.
			previousHasHostage = playerData.hasHostage;
			if (wasValidAtLastIteration)
			{
				playerData.hasHostage = false;
			}
		}

		protected override bool PostIterate(TimeLine timeLine, TimeLineIterationState state)
		{
			if (!previousHasHostage)
			{
				return false;
			}

			Map map = MapManager.instance.currentMap;
			foreach(Area area in map.bombAreas)
			{
				if (area.IsPointInArea(waypoint.transform.position))
				{
					return true;
				}
			}

			return false;
		}
		
		protected override void Forward()
		{
			if (wasValidAtLastIteration)
			{
				// The hostage is released at this point; Backward gives it back.
				player.player.hasHostage = false;
			}
		}
		
		protected override void Backward()
		{
			if (wasValidAtLastIteration)
			{
				player.player.hasHostage = true;
			}
		}
	}

	/// <summary>
	/// Drops the bomb, or plants it when setBomb is true.
	/// </summary>
	[Serializable]
	public class PutDownBomb : WaypointAction
	{
		public const float setTime = 3f;

		public bool setBomb = false;

		public override string displayName
		{
			get
			{
				if (setBomb)
				{
					return "Plant bomb";
				}
				else
				{
					return "Drop down bomb";
				}
			}
		}

		public override TimeLineEventBase GenerateEvent (Waypoint waypoint, PlayerPreview player)
		{
			return new PutDownBombEvent(this, waypoint, player);
		}

		public override bool IsValidAtWaypoint(Waypoint waypoint, out string message)
		{
			// Only planting is bound to a bomb area. With no current map, a plant fails.
			if (setBomb == false)
			{
				message = null;
				return true;
			}

			Map map = MapManager.instance.currentMap;
			if (map != null)
			{
				foreach(Area area in map.bombAreas)
				{
					if (area.IsPointInArea(waypoint.transform.position))
					{
						message = null;
						return true;
					}
				}
			}

			message = "You must plant the bomb in a bomb area.";
			return false;
		}
	}

	public class PutDownBombEvent : TimeLineEventComposite
	{
		private PutDownBomb action;
		private Waypoint waypoint;
		private PlayerPreview player;
		private EventShort putDownEvent;

		public PutDownBombEvent(PutDownBomb action, Waypoint waypoint, PlayerPreview player)
		{
			this.action = action;
			this.waypoint = waypoint;
			this.player = player;

			putDownEvent = new EventShort(Forward, Backward);
			events.Add(putDownEvent);
		}

		protected override bool zeroLengthOnFail
		{
			get
			{
				return true;
			}
		}

		protected override float CalculateLength(TimeLine timeLine)
		{
			if (action.setBomb)
			{
				// A plant takes 3 s and a drop takes none.
				return PutDownBomb.setTime;
			}
			else
			{
				return 0f;
			}
		}

		public override void Iterate(TimeLine timeLine, TimeLineIterationState state)
		{
			base.Iterate (timeLine, state);

			if (wasValidAtLastIteration)
			{
				BombInterpolator interpolator = timeLine.GetInterpolator<BombInterpolator>("bomb");
				// At the end of the event the bomb lies at the waypoint with no holder, set as
				// chosen, and a plant also records its finish time.
				interpolator.AddSnapshot(beginTime + length, new BombState { currentPosition = waypoint.transform.position, set = action.setBomb });

				if (action.setBomb)
				{
					PreviewManager.instance.bombPlantTime = beginTime + length;
				}
			}
		}

		protected override bool PostIterate(TimeLine timeLine, TimeLineIterationState state)
		{
			// Counter players fail here before any other check.
			if (player.player.side == PlayerSide.Counter)
			{
				state.failedEvents.Add(new Tuple<string, object>("It's a no-go for CT team.", waypoint));
				return false;
			}

			string message;
			if (!action.IsValidAtWaypoint(waypoint, out message))
			{
				return false;
			}

			BombInterpolator interpolator = timeLine.GetInterpolator<BombInterpolator>("bomb");
			BombState bombState = interpolator.Interpolate(beginTime - 0.01f);
			// The player must be the bomb holder just before the event starts.
			if (bombState == null || bombState.currentPlayer != player)
			{
				state.failedEvents.Add(new Tuple<string, object>("You have no bomb with you.", waypoint));
				return false;
			}

			return true;
		}

		private void Forward()
		{
			if (wasValidAtLastIteration)
			{
				player.player.hasBomb = false;
			}
		}
		
		private void Backward()
		{
			if (wasValidAtLastIteration)
			{
				player.player.hasBomb = true;
			}
		}
	}

	/// <summary>
	/// A Counter player picks up the hostage lying within 1 unit of the waypoint. A strategy holds
	/// at most 2 rescue actions.
	/// </summary>
	[Serializable]
	public class Rescue : WaypointAction
	{
		public const float rescueTime = 4f;
		public const float rescueTimeWithKit = 1f;
		
		public override string displayName
		{
			get
			{
				return "Rescue";
			}
		}
		
		public override TimeLineEventBase GenerateEvent (Waypoint waypoint, PlayerPreview player)
		{
			GameObject hostage = GetNearestHostage(waypoint);
			return new RescueEvent(this, waypoint, player, hostage);
		}
		
		public override bool IsValidAtWaypoint(Waypoint waypoint, out string message)
		{
			if (waypoint.side == PlayerSide.Terrorist)
			{
				message = "It's a no-go for T team.";
				return false;
			}

			GameObject hostage = GetNearestHostage(waypoint);
			if (hostage == null)
			{
				message = "There are no hostages here.";
				return false;
			}
			
			message = null;
			return true;
		}

		public override bool CanBePlaced(Waypoint waypoint)
		{
			// The count must be below 2, so with 2 already placed the error is shown and false is
			// returned.
			bool valid = StrategyManager.instance.strategy.rescueActionsCount < 2;
			if(!valid)
			{
				AlertsPage.instance.showErrorToMuchResues();
			}
			return valid;
		}

		protected override void OnCreated()
		{
			// The increment runs one frame later through a coroutine on StrategyManager. Until
			// then the count leaves out the new action, while OnDestroyed decrements at once.
			StrategyManager.instance.StartCoroutine(OnCreatedCoroutine());
		}
	
		private System.Collections.IEnumerator OnCreatedCoroutine()
		{
			yield return null;
			StrategyManager.instance.strategy.rescueActionsCount++;
		}

		public override void OnDestroyed ()
		{
			StrategyManager.instance.strategy.rescueActionsCount--;
		}

		public GameObject GetNearestHostage(Waypoint waypoint)
		{
			Map map = MapManager.instance.currentMap;
			// A null map or an empty hostage list gives null.
			if (map == null || map.hostages.Count == 0)
			{
				return null;
			}

			float dist;
			GameObject hostage = PSHelper.GetWithSmallestValue<GameObject>(map.hostages, a =>
			{
				return (waypoint.transform.position - a.transform.position).magnitude;
			}, out dist);
			// The nearest hostage counts only within 1 unit: 0.6 returns it, exactly 1 is
			// accepted, and 1.4 gives null.
			if (dist > 1f)
			{
				return null;
			}

			return hostage;
		}
	}
	
	public class RescueEvent : TimeLineEventComposite
	{
		private Rescue action;
		private Waypoint waypoint;
		private PlayerPreview player;
		private GameObject hostage;
		private string hostageId;
		private EventShort pickupEvent;
		
		public RescueEvent (Rescue action, Waypoint waypoint, PlayerPreview player, GameObject hostage)
		{
			this.action = action;
			this.waypoint = waypoint;
			this.player = player;
			this.hostage = hostage;
			// The id is built only for a real hostage. PostIterate fails on a null hostage before
			// it uses the id.
			if (hostage != null)
			{
				this.hostageId = "hostage" + hostage.transform.GetSiblingIndex();
			}

			pickupEvent = new EventShort(Forward, Backward);
			events.Add(pickupEvent);
		}
		
		protected override bool zeroLengthOnFail
		{
			get
			{
				return true;
			}
		}
		
		protected override float CalculateLength(TimeLine timeLine)
		{
			// A failed event takes 0 s; otherwise the rescue takes 1 s with a kit and 4 s without.
			if (!wasValidAtLastIteration)
			{
				return 0f;
			}

			if (player.player.layout.kit)
			{
				return Rescue.rescueTimeWithKit;
			}
			else
			{
				return Rescue.rescueTime;
			}
		}
		
		public override void Iterate(TimeLine timeLine, TimeLineIterationState state)
		{
			base.Iterate (timeLine, state);

			// Set before the hostage check, so the child event is placed even when there is no
			// hostage.
			pickupEvent.beginTime = length;

			if (hostage == null)
			{
				return;
			}

			if (wasValidAtLastIteration)
			{
				HostageInterpolator interpolator = timeLine.GetInterpolator<HostageInterpolator>(hostageId);
				// The hostage counts as rescued from the start of the event. The sequence data
				// flag lets the later PreWaypoint events see that a hostage is carried.
				interpolator.AddSnapshot(beginTime, new HostageState { hostage = hostage, rescued = true });

				Player playerData = sequence.GetData<Player>();
				playerData.hasHostage = true;
			}
		}
		
		protected override bool PostIterate(TimeLine timeLine, TimeLineIterationState state)
		{
			if (hostage == null)
			{
				state.failedEvents.Add(new Tuple<string, object>("There are no hostages here.", waypoint));
				return false;
			}

			HostageInterpolator interpolator = timeLine.GetInterpolator<HostageInterpolator>(hostageId);
			// A rescue snapshot from an earlier event before this start makes this one fail.
			HostageState hostageState = interpolator.Interpolate(beginTime - 0.01f);
			if (hostageState != null && hostageState.rescued)
			{
				state.failedEvents.Add(new Tuple<string, object>("You're already a hero.", waypoint));
				return false;
			}

			string message = null;
			if (!action.IsValidAtWaypoint(waypoint, out message))
			{
				return false;
			}

			return true;
		}
		
		private void Forward()
		{
			if (wasValidAtLastIteration)
			{
				player.player.hasHostage = true;
			}
		}
		
		private void Backward()
		{
			if (wasValidAtLastIteration)
			{
				player.player.hasHostage = false;
			}
		}
	}

	[Serializable]
	public class RotatePlayer : WaypointRotation
	{
		public const float rotateTime = 0.5f;
		public bool strafe = false;

		public override string displayName
		{
			get
			{
				return "Set angle";
			}
		}

		public override TimeLineEventBase GenerateEvent (Waypoint waypoint, PlayerPreview player)
		{
			return new RotatePlayerEvent(this, player);
		}
	}

	/// <summary>
	/// Turns the player about the world up axis, from the angle left by earlier rotations to
	/// action.angle, over 0.5 s.
	/// </summary>
	public class RotatePlayerEvent : TimeLineEventLong
	{
		private RotatePlayer action;
		private PlayerPreview player;
		private float firstAngle;

		public RotatePlayerEvent(RotatePlayer action, PlayerPreview player)
		{
			this.action = action;
			this.player = player;
		}

		protected override bool alwaysInterpolateEnds
		{
			get
			{
				return true;
			}
		}

		protected override float CalculateLength(TimeLine timeLine)
		{
			// The start angle comes from the sequence data, with 0 when no angle was stored. The
			// target is then written back so the next rotation starts from it. strafe is only ever
			// set to true here.
			var data = sequence.GetData<PlayerPreviewEventData>();
			if (data.angle == null)
			{
				firstAngle = 0f;
			}
			else
			{
				firstAngle = data.angle.Value;
			}

			data.angle = action.angle;
			if (action.strafe)
			{
				data.strafe = true;
			}

			return RotatePlayer.rotateTime;
		}

		protected override void Interpolate(float factor)
		{
			// LerpAngle takes the shorter way round, so 350 to 10 turns through 0, covering 20
			// degrees.
			float angle = Mathf.LerpAngle(firstAngle, action.angle, factor);
			player.transform.rotation = Quaternion.AngleAxis(angle, Vector3.up);
		}
	}
	
	/// <summary>
	/// Bounces the player straight up above the waypoint for action.length seconds; moveCount stays
	/// at 2.
	/// </summary>
	public class SpecialJumpEvent : TimeLineEventLong
	{
		private SpecialJump action;
		private PlayerPreview player;
		private Waypoint waypoint;
		private float moveCount = 2f;

		public SpecialJumpEvent (SpecialJump action, PlayerPreview player, Waypoint waypoint)
		{
			this.action = action;
			this.player = player;
			this.waypoint = waypoint;
		}

		protected override bool alwaysInterpolateEnds
		{
			get
			{
				return true;
			}
		}

		protected override float CalculateLength(TimeLine timeLine)
		{
			return action.length;
		}

		protected override void Interpolate (float factor)
		{
			// The factor times 4 ping-pongs over 0..1. It peaks at 0.25 and 0.75 and returns to 0
			// at 0.5 and 1, giving two jumps of 1.5 units.
			float percent = Mathf.PingPong(factor * moveCount * 2f, 1f);
			player.transform.position = waypoint.transform.position + Vector3.up * percent * 1.5f;
		}
	}

	[Serializable]
	public class SpecialMove : WaypointTarget
	{
		public const float rotateTime = 0.5f;
		public float length = 2f;

		public override string displayName
		{
			get
			{
				return "Peek-strafe";
			}
		}

		public override TimeLineEventBase GenerateEvent (Waypoint waypoint, PlayerPreview player)
		{
			return new SpecialMoveEvent(this, player, waypoint);
		}
	}

	public class SpecialMoveEvent : TimeLineEventLong
	{
		private SpecialMove action;
		private PlayerPreview player;
		private Waypoint waypoint;
		private float moveCount = 2f;

		public SpecialMoveEvent (SpecialMove action, PlayerPreview player, Waypoint waypoint)
		{
			this.action = action;
			this.player = player;
			this.waypoint = waypoint;
		}

		protected override bool alwaysInterpolateEnds
		{
			get
			{
				return true;
			}
		}

		protected override float CalculateLength(TimeLine timeLine)
		{
			float distance = (waypoint.transform.position - action.target).magnitude;
			
			float speed = PreviewManager.instance.normalSpeed;
			// Fast and Cautious behaviour use their own speeds; any other behaviour uses the
			// normal speed.
			if (waypoint.behaviour == PlayerBehaviour.Fast)
			{
				speed = PreviewManager.instance.fastSpeed;
			}
			if (waypoint.behaviour == PlayerBehaviour.Cautious)
			{
				speed = PreviewManager.instance.cautiousSpeed;
			}

			// One move is out and back, so distance 3 at speed 3 takes 2 s. Then length 6 gives 3
			// moves, and length 0.8 rounds to 0, which is raised to 1.
			float moveLength = distance / speed * 2f;

			moveCount = Mathf.Round(action.length / moveLength);
			if (moveCount < 0.5f)
			{
				moveCount = 1f;
			}

			return action.length;
		}

		protected override void Interpolate (float factor)
		{
			// Each move is one full out-and-back. With 3 moves the player reaches the target at
			// factor 1/6, 1/2 and 5/6, and ends back on the waypoint.
			float percent = Mathf.PingPong(factor * moveCount * 2f, 1f);
			player.transform.position = Vector3.Lerp(waypoint.transform.position, action.target, percent);
		}
	}

	/// <summary>
	/// Supplies the "Super jump" label and a TeleportPlayerEvent for its waypoint and player.
	/// </summary>
	[Serializable]
	public class TeleportPlayer : WaypointAction
	{
		internal const float teleportSpeed = 0.5f;

		public override string displayName
		{
			get
			{
				return "Super jump";
			}
		}

		public override TimeLineEventBase GenerateEvent(Waypoint waypoint, PlayerPreview player)
		{
			return new TeleportPlayerEvent(this, player, waypoint);
		}
	}
}
