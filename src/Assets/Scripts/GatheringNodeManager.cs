/*
 * Turns map events whose sprite matches a gathering node definition into harvestable nodes, and
 * keeps a record of picked nodes keyed by map id and event id. ConvertEventToGatheringNode
 * rewrites matching event pages and applies half- or fully-harvested graphics from any saved
 * record. PickGatheringNode stores the pending node and starts a player animation, and
 * FinishPickingGatheringNode later grants items, records the harvest through
 * MarkGatheringNodeAsHarvested and clears the pending state. The records are flattened and
 * restored by the save methods, and ToggleGatheringNodeAnimationsNearPlayer pauses particle
 * effects around the player's tile.
 */
using System.Linq;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Gathering;
using Assets.Scripts.Models;
using Assets.Scripts.Player;
using UnityEngine;
using Event = Assets.Scripts.Data.Event;

namespace Assets.Scripts
{
	public class GatheringNodeManager
	{
		/// <summary>
		/// Static, and refilled by every constructor call with the distinct non-empty unspoiled
		/// spritesheet names.
		/// </summary>
		static string[] _gatheringNodeSpritesheets;

		/// <summary>
		/// Counts harvests toward the 100-harvest achievement; loading a save resets it to the
		/// number of saved records.
		/// </summary>
		int _pickedGatheringNodesCount;
		/// <summary>
		/// These three fields hold the node between PickGatheringNode and
		/// FinishPickingGatheringNode; a null _gatheringNodeBeingPicked means nothing is pending.
		/// </summary>
		int _gatheringNodeBeingPickedMapId;
		GameEvent _gatheringNodeBeingPickedEvent;
		GatheringNode _gatheringNodeBeingPicked;
		/// <summary>
		/// The last tile passed to ToggleGatheringNodeAnimationsNearPlayer, starting at (0, 0).
		/// </summary>
		Vector2 _previousPlayerPosition;

		GameScreen _screen;

		/// <summary>
		/// Outer key is the map id, inner key is the event id.
		/// </summary>
		System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, PickedGatheringNode>> _pickedGatheringNodes;

		public GatheringNodeManager(GameScreen screen)
		{
			_screen = screen;
			_gatheringNodeSpritesheets = Database.GatheringNodes.Select(x => x.UnspoiledSpritesheetName).Where(x => !string.IsNullOrEmpty(x)).Distinct().ToArray();
			_pickedGatheringNodes = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, PickedGatheringNode>>();
		}

		public bool IsEventGatheringNode(Event ev)
		{
			for (int i = 0; i < ev.EventPages.Length; i++) {
				if (GetGatheringNodeForEvent(ev.EventPages[i]) != null)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Returns the first database node whose unspoiled spritesheet name and frame match the
		/// page and which either accepts any pattern and direction or matches both; null when none
		/// does.
		/// </summary>
		GatheringNode GetGatheringNodeForEvent(EventPage page)
		{
			for (int i = 0; i < Database.GatheringNodes.Length; i++) {
				if (Database.GatheringNodes[i].UnspoiledSpritesheetName == page.SpriteName &&
					Database.GatheringNodes[i].UnspoiledSpritesheetFrame == page.SpriteIndex) {
					if (Database.GatheringNodes[i].UnspoiledAnyPatternOrDirection ||
						(Database.GatheringNodes[i].UnspoiledSpritesheetPattern == page.SpritePattern &&
						 Database.GatheringNodes[i].UnspoiledSpritesheetDirection == page.SpriteDirection))
						return Database.GatheringNodes[i];
				}
			}

			return null;
		}

		public void ConvertEventToGatheringNode(int mapId, Event ev)
		{
			bool createSystem = true;
			EventPage gatheringEventPage = null;

			// Every matching page is rewritten, but the last matching page becomes
			// gatheringEventPage and sets createSystem.
			for (int i = 0; i < ev.EventPages.Length; i++) {
				GatheringNode nodeInfo = GetGatheringNodeForEvent(ev.EventPages[i]);
				if (nodeInfo != null) {
					gatheringEventPage = ev.EventPages[i];
					createSystem = !nodeInfo.NoParticleEffect;

					var eventCommands = ev.EventPages[i].EventCommands.ToList();
					// The gathering command goes at index 0 so it runs before the page's existing
					// commands.
					eventCommands.Insert(0, new EventCommand {
						CommandCode = 12410,
						CommandText = $"/gathering {nodeInfo.Id}"
					});

					ev.EventPages[i].EventCommands = eventCommands.ToArray();
					ev.EventPages[i].Trigger = Trigger.ActionButton;
					ev.EventPages[i].AnimationType = nodeInfo.AnimationType;
					ev.EventPages[i].CannotOverlapEvents = true;

					// The layer override applies only for values at or above BelowCharacters;
					// lower values keep the page's own layer.
					if (nodeInfo.EventLayerBeforeHarvesting >= EventLayer.BelowCharacters)
						ev.EventPages[i].EventLayer = nodeInfo.EventLayerBeforeHarvesting;
				}
			}

			if (gatheringEventPage == null)
				return;

			// A saved record restores the node's state, using the record's GatheringNodeId rather
			// than the node matched from the page; First throws if that id is missing from the
			// database.
			if (_pickedGatheringNodes.ContainsKey(mapId) && _pickedGatheringNodes[mapId].ContainsKey(ev.Id)) {
				PickedGatheringNode pickedNode = _pickedGatheringNodes[mapId][ev.Id];
				GatheringNode nodeInfo = Database.GatheringNodes.First(x => x.Id == pickedNode.GatheringNodeId);
				createSystem = !nodeInfo.NoParticleEffect;

				if (pickedNode.HalfPicked) {
					gatheringEventPage.SpriteName = nodeInfo.HalfwayHarvestedSpriteName;
					gatheringEventPage.SpriteIndex = nodeInfo.HalfwayHarvestedSpritesheetFrame;
					gatheringEventPage.SpritePattern = nodeInfo.HalfwaySpritesheetPattern;
					gatheringEventPage.SpriteDirection = nodeInfo.HalfwaySpritesheetDirection;
				} else {
					// A fully harvested node gets no particle system and is frozen in place with
					// the harvested graphic.
					createSystem = false;
					if (nodeInfo.EventLayerAfterHarvesting >= EventLayer.BelowCharacters)
						gatheringEventPage.EventLayer = nodeInfo.EventLayerAfterHarvesting;

					gatheringEventPage.SpriteName = nodeInfo.HarvestedSpriteName;
					gatheringEventPage.SpriteIndex = nodeInfo.HarvestedSpritesheetFrame;
					gatheringEventPage.SpritePattern = nodeInfo.HarvestedSpritesheetPattern;
					gatheringEventPage.SpriteDirection = nodeInfo.HarvestedSpritesheetDirection;

					gatheringEventPage.AnimationType = 4;
					gatheringEventPage.MoveType = MoveType.Stationary;
					gatheringEventPage.MoveRoute = null;
				}
			}

			if (createSystem)
				_screen.AddGatheringNodeParticleSystem(ev.Id, ev.TileX, ev.TileY);
		}

		public bool CannotPickNode(int mapId, GameEvent nodeEvent, GatheringNode nodeInfo)
		{
			// True only when a record exists and is not half picked, so a node harvestable twice
			// can still be picked after its first harvest.
			return _pickedGatheringNodes.ContainsKey(mapId)
				&& _pickedGatheringNodes[mapId].ContainsKey(nodeEvent.Id)
				&& !_pickedGatheringNodes[mapId][nodeEvent.Id].HalfPicked;
		}

		/// <summary>
		/// Switches the pending node's event to its harvested graphic on the BelowCharacters layer,
		/// without recording the harvest or clearing the pending state; does nothing when no node
		/// is pending.
		/// </summary>
		public void HideFishyGatheringNode()
		{
			if (_gatheringNodeBeingPicked == null)
				return;
			_gatheringNodeBeingPickedEvent.SetGraphic(_gatheringNodeBeingPicked.HarvestedSpriteName,
				_gatheringNodeBeingPicked.HarvestedSpritesheetFrame,
				_gatheringNodeBeingPicked.HarvestedSpritesheetPattern,
				_gatheringNodeBeingPicked.HarvestedSpritesheetDirection);
			_gatheringNodeBeingPickedEvent.AnimationType = 4;
			_gatheringNodeBeingPickedEvent.MoveType = MoveType.Stationary;
			_gatheringNodeBeingPickedEvent.MoveRoute = null;
			_gatheringNodeBeingPickedEvent.EventLayer = EventLayer.BelowCharacters;
		}

		/// <summary>
		/// A new call replaces any node still pending. For animated node types the item, record and
		/// achievements are granted only when FinishPickingGatheringNode runs; DoNotAnimate
		/// finishes at once.
		/// </summary>
		public void PickGatheringNode(int mapId, GameEvent nodeEvent, GatheringNode nodeInfo)
		{
			_gatheringNodeBeingPickedMapId = mapId;
			_gatheringNodeBeingPicked = nodeInfo;
			_gatheringNodeBeingPickedEvent = nodeEvent;

			// A negative direction leaves the player's facing unchanged.
			if (_gatheringNodeBeingPicked.NewPlayerDirectionBeforeHarvesting >= 0)
			{
				MainData.GamePlayer.Direction = _gatheringNodeBeingPicked.NewPlayerDirectionBeforeHarvesting;
				MainData.GamePlayer.SpriteDirection = _gatheringNodeBeingPicked.NewPlayerDirectionBeforeHarvesting;
			}

			_screen.RemoveGatheringNodeParticleSystem(nodeEvent.Id);
			if (nodeInfo.NodeType == GatheringNodeType.Mining)
			{
				MainData.GamePlayer.BeginAnimation(PlayerAnimation.Mine);
			}
			else if (nodeInfo.NodeType == GatheringNodeType.WaterMining)
			{
				MainData.GamePlayer.BeginAnimation(PlayerAnimation.WaterMine);
			}
			else if (nodeInfo.NodeType == GatheringNodeType.Harvesting)
			{
				MainData.GamePlayer.BeginAnimation(PlayerAnimation.Harvest);
			}
			else if (nodeInfo.NodeType == GatheringNodeType.Fishing)
			{
				MainData.GamePlayer.BeginAnimation(PlayerAnimation.Dive);
			}
			else if (nodeInfo.NodeType == GatheringNodeType.DoNotAnimate)
			{
				FinishPickingGatheringNode();
			}
		}

		/// <summary>
		/// The first harvest creates a record with HalfPicked set to CanBeHarvestedTwice, and a
		/// harvest on an existing record clears HalfPicked. So a twice-harvestable node shows the
		/// halfway graphic after one pick and the harvested graphic after two, while other nodes go
		/// straight to harvested.
		/// </summary>
		void MarkGatheringNodeAsHarvested(int mapId, GameEvent nodeEvent, GatheringNode nodeInfo)
		{
			if (!_pickedGatheringNodes.ContainsKey(mapId))
				_pickedGatheringNodes[mapId] = new System.Collections.Generic.Dictionary<int, PickedGatheringNode>();

			PickedGatheringNode pickedNode = null;
			if (_pickedGatheringNodes[mapId].ContainsKey(nodeEvent.Id)) {
				pickedNode = _pickedGatheringNodes[mapId][nodeEvent.Id];
				pickedNode.HalfPicked = false;
			} else {
				pickedNode = new PickedGatheringNode {
					MapId = mapId,
					EventId = nodeEvent.Id,
					GatheringNodeId = nodeInfo.Id,
					HalfPicked = nodeInfo.CanBeHarvestedTwice
				};
				_pickedGatheringNodes[mapId][nodeEvent.Id] = pickedNode;
			}

			if (nodeInfo.CanBeHarvestedTwice && pickedNode.HalfPicked)
			{
				nodeEvent.SetGraphic(nodeInfo.HalfwayHarvestedSpriteName,
					nodeInfo.HalfwayHarvestedSpritesheetFrame,
					nodeInfo.HalfwaySpritesheetPattern,
					nodeInfo.HalfwaySpritesheetDirection);
			}
			else
			{
				// The harvested sprite is applied only when its name is not blank; the animation,
				// movement and layer changes below apply either way.
				if (!string.IsNullOrWhiteSpace(nodeInfo.HarvestedSpriteName))
				{
					nodeEvent.SetGraphic(nodeInfo.HarvestedSpriteName,
						nodeInfo.HarvestedSpritesheetFrame,
						nodeInfo.HarvestedSpritesheetPattern,
						nodeInfo.HarvestedSpritesheetDirection);
				}

				nodeEvent.AnimationType = 4;
				nodeEvent.MoveType = MoveType.Stationary;
				nodeEvent.MoveRoute = null;

				if (nodeInfo.EventLayerAfterHarvesting >= EventLayer.BelowCharacters)
					nodeEvent.EventLayer = nodeInfo.EventLayerAfterHarvesting;
			}
		}

		public void FinishPickingGatheringNode()
		{
			if (_gatheringNodeBeingPicked == null)
				return;

			GatheringNode nodeInfo = _gatheringNodeBeingPicked;
			GameEvent nodeEvent = _gatheringNodeBeingPickedEvent;
			int mapId = _gatheringNodeBeingPickedMapId;

			// Pending state is cleared before the payload, so a repeated call returns at the guard
			// above.
			_gatheringNodeBeingPickedMapId = 0;
			_gatheringNodeBeingPickedEvent = null;
			_gatheringNodeBeingPicked = null;

			// For extra tall nodes the tile two rows above is searched, and the first event there
			// that matches a node definition is also marked harvested.
			if (nodeInfo.IsExtraTall)
			{
				var eventsOnExtraTallNode = GameMap.Instance.GetEventsAtTile(nodeEvent.X, nodeEvent.Y - 2);
				for (int i = 0; i < eventsOnExtraTallNode.Count; i++)
				{
					GatheringNode extraEventNodeInfo = GetGatheringNodeForEvent(eventsOnExtraTallNode[i].GetActivePage());
					if (extraEventNodeInfo != null)
					{
						MarkGatheringNodeAsHarvested(mapId, eventsOnExtraTallNode[i], extraEventNodeInfo);
						break;
					}
				}
			}

			if (!nodeInfo.HasNoItem)
			{
				var item = Database.Items.First(x => x.Id == nodeInfo.ItemId);
				var itemSprite = ResourceUtility.LoadTexture("Icons", "ItemIcons");
				// With differing bounds the integer Random.Range excludes its upper bound, hence
				// MaxYield + 1: a 1 to 3 yield returns 1, 2 or 3.
				int amount = nodeInfo.MinYield == nodeInfo.MaxYield ? nodeInfo.MinYield : UnityEngine.Random.Range(nodeInfo.MinYield, nodeInfo.MaxYield + 1);
				// Values 0 to 24 out of 0 to 99 give a 25 percent chance of one extra item.
				if (MainData.PlayerData.HasRelicHorn && nodeInfo.CanBeAffectedByHornOfPlentyRelic && UnityEngine.Random.Range(0, 100) < 25)
					amount++;

				// The corner notification appears only when AddItem reports success.
				if (MainData.PlayerData.AddItem(item.Id, amount, true))
					_screen.AddCornerNotification(itemSprite, item.SpriteRect, item.Name, amount, false);
			}

			MarkGatheringNodeAsHarvested(mapId, nodeEvent, nodeInfo);

			if (nodeInfo.NodeType == GatheringNodeType.Fishing)
			{
				MainData.PlayerData.DiveCount++;
				if (MainData.PlayerData.DiveCount >= 30)
					AchievementHandler.UnlockAchievement(Achievements.DiveLots);
			}

			_pickedGatheringNodesCount++;
			if (_pickedGatheringNodesCount >= 100)
				AchievementHandler.UnlockAchievement(Achievements.GatherLots);

			// A configured common event runs when one with that id exists; otherwise the gathering
			// tutorial is shown.
			if (nodeInfo.RunCommonEventAfterPayload)
			{
				var commonEvent = GameMap.Instance.CommonEvents.FirstOrDefault(x => x.Id == nodeInfo.PostPayloadCommonEventId);
				if (commonEvent != null)
					commonEvent.Run();
			}
			else
			{
				GameMap.Instance.ShowTutorial(Tutorials.Gathering);
			}
		}

		public void ToggleGatheringNodeAnimationsNearPlayer(int playerTileX, int playerTileY)
		{
			// Effects on the previous tile and the tile above it are resumed before pausing the
			// current pair, so a player who has not moved keeps their tiles paused.
			_screen.ResumeGatheringNodeParticleEffectsAtPosition((int)_previousPlayerPosition.x, (int)_previousPlayerPosition.y);
			_screen.ResumeGatheringNodeParticleEffectsAtPosition((int)_previousPlayerPosition.x, (int)_previousPlayerPosition.y - 1);

			_previousPlayerPosition = new Vector2(playerTileX, playerTileY);
			_screen.PauseGatheringNodeParticleEffectsAtPosition(playerTileX, playerTileY);
			_screen.PauseGatheringNodeParticleEffectsAtPosition(playerTileX, playerTileY - 1);
		}

		public PickedGatheringNode[] GetPickedGatheringNodesForSave()
		{
			var node = new System.Collections.Generic.List<PickedGatheringNode>();

			foreach (int mapId in _pickedGatheringNodes.Keys)
			{
				foreach (int eventId in _pickedGatheringNodes[mapId].Keys)
					node.Add(_pickedGatheringNodes[mapId][eventId]);
			}

			return node.ToArray();
		}

		/// <summary>
		/// The harvest count comes from the argument's length, while the records are read from
		/// MainData.SaveData.PickedGatheringNodes. Existing records with the same map and event ids
		/// are overwritten, and other existing records remain.
		/// </summary>
		public void LoadFromSave(PickedGatheringNode[] nodes)
		{
			_pickedGatheringNodesCount = nodes.Length;
			for (int i = 0; i < MainData.SaveData.PickedGatheringNodes.Length; i++)
			{
				PickedGatheringNode node = MainData.SaveData.PickedGatheringNodes[i];
				if (!_pickedGatheringNodes.ContainsKey(node.MapId))
					_pickedGatheringNodes[node.MapId] = new System.Collections.Generic.Dictionary<int, PickedGatheringNode>();

				_pickedGatheringNodes[node.MapId][node.EventId] = node;
			}
			ToggleGatheringNodeAnimationsNearPlayer(MainData.GamePlayer.X, MainData.GamePlayer.Y);
		}
	}
}
