/*
 * Runs event command lists one command at a time for the map or battle scene, turning numeric
 * command codes into changes to game data, messages, audio, pictures and the screen. Update drives
 * a loop that keeps running commands until one blocks. ExecuteCommand dispatches on the command
 * code, and a handler that returns false leaves index in place, so the same command runs again on
 * the next Update. Handlers that jump within the list move index onto a marker entry and rely on
 * Update's index++ to step past it. Setup must come before Update, called events run in a child
 * interpreter that Update serves first, and GetSaveData and SetupFromSave flatten and rebuild that
 * parent-child chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Audio;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Save;
using Assets.Scripts.Events;
using Assets.Scripts.Graphics;
using Assets.Scripts.Input;
using Assets.Scripts.Models;
using Assets.Scripts.UI.Windows.Chat;
using UnityEngine;
using UnityEngine.SceneManagement;
using Trigger = Assets.Scripts.Data.Trigger;
using Random = UnityEngine.Random;

namespace Assets.Scripts
{
	/// <summary>
	/// One instance runs one command list. Nesting is a chain of instances linked through
	/// child_interpreter, with depth counting the nesting level.
	/// </summary>
	public class GameInterpreter
	{
		/// <summary>
		/// Track name that makes CommandPlayBGM stop the music and CommandPlaySound stop all sounds
		/// instead of playing a clip.
		/// </summary>
		public const string STOP_AUDIO_CLIP_NAME = "(OFF)";

		protected CustomCommandProcessor _customCommandProcessor;
		/// <summary>
		/// Characters whose move route was replaced during this Update. Update calls
		/// UpdateMoveRoute on each of them after its command loop and then empties the list, so a
		/// new route starts moving within the same Update call.
		/// </summary>
		private List<GameCharacter> _newMoveRoutes;
		private bool _fadingOut;
		private bool _erasingScreen;
		private bool _restoringScreen;
		private bool _fadeInAfterTeleport = false;
		private Vector2? _autosavePlayerPosition = null;
		private bool _autosaveOnTeleport = false;

		public bool IsMainInterpreter { get; set; }

		public GameEvent GameEventRunning { get; private set; }

		/// <summary>
		/// Position and page of the event that started this run. A null page combined with event_id
		/// 0 makes GetCharacter return null for the current-event id.
		/// </summary>
		protected InterpreterEventInfo event_info;
		/// <summary>
		/// Nesting level: 0 for a top-level interpreter, parent depth + 1 for an interpreter
		/// created by CommandCallEvent. Face reset and talk stop in Setup and CommandEnd only
		/// happen at depth 0 on the main interpreter.
		/// </summary>
		protected int depth;
		protected int loop_count;
		/// <summary>
		/// Set by message commands. Once set, a non-main interpreter stops its Update loop while a
		/// message is visible or pending.
		/// </summary>
		protected bool wait_messages;
		/// <summary>
		/// Position of the command being executed in list. It can run past list.Count, for example
		/// after CommandEndEventProcessing or CommandReturnToTitleScreen, which Update treats as
		/// finished.
		/// </summary>
		protected int index;
		/// <summary>
		/// Map the list was started on. Update compares it with the live map id to detect a map
		/// change.
		/// </summary>
		protected int _currentMapId;
		protected int event_id;
		/// <summary>
		/// Number of Update calls still to skip. Each blocked call spends one count. SetupWait
		/// fills it.
		/// </summary>
		protected int wait_count;
		/// <summary>
		/// Called event currently being run. While it is running, the parent's Update does no work
		/// of its own.
		/// </summary>
		protected GameInterpreter child_interpreter;
		protected Assets.Scripts.Data.EventCommand command_end;
		/// <summary>
		/// When set, it replaces normal execution. Update calls it with the current command, or
		/// with null past the end. A false return stops this Update, and a true return keeps the
		/// loop going.
		/// </summary>
		protected System.Func<Assets.Scripts.Data.EventCommand, bool> continuation;
		protected List<Assets.Scripts.Data.EventCommand> list;
		/// <summary>
		/// Counter shared by CommandWait and CommandKeyInputProcessing. It counts Update calls
		/// spent waiting for a key and is reset to 0 when the key arrives.
		/// </summary>
		protected int button_timer;
		protected bool _waitingForAnimationToComplete;
		protected bool updating;
		/// <summary>
		/// Deferred request to drop the child. Clear sets it when the child is inside its own
		/// Update, and the parent's Update drops the child and resets the flag once that call
		/// returns.
		/// </summary>
		protected bool clear_child;
		/// <summary>
		/// Whether the run was started with the decision key. Condition type 8 in
		/// CommandConditionalBranch reads it, and save data keeps it.
		/// </summary>
		protected bool triggered_by_decision_key;
		private Trigger _eventTrigger;
		private bool _isCommonEvent;
		/// <summary>
		/// Map id passed to the most recent TeleportPlayer call.
		/// </summary>
		protected int LoadingMapId { get; set; }

		/// <summary>
		/// True while commands remain loaded. CommandEnd empties the list, which turns this false
		/// and lets a parent drop this interpreter as its child.
		/// </summary>
		public bool IsRunning
		{
			get
			{
				return (list.Count > 0);
			}
		}

		/// <summary>
		/// True only for a common event with an autorun trigger. Both values are set by the Setup
		/// overloads.
		/// </summary>
		public bool DoesNotHaltEvents
		{
			get { return _eventTrigger == Trigger.Autorun && _isCommonEvent; }
		}

		/// <summary>
		/// Set by Update once index has passed the end of the list. Only Clear resets it.
		/// </summary>
		public bool DoneExecuting { get; private set; }

		private GameScreen _screen;
		/// <summary>
		/// Set by CommandPanScreen when the pan command asks to wait. Update keeps stopping until
		/// the screen reports that no pan is active.
		/// </summary>
		private bool _waitingForPan;

		/// <summary>
		/// Clear runs last so every per-run field starts from a known state before any Setup call.
		/// </summary>
		public GameInterpreter(GameScreen screen, int _depth = 0, bool isMainInterpreter = false)
		{
			_screen = screen;
			list = new List<Assets.Scripts.Data.EventCommand>();
			_newMoveRoutes = new List<GameCharacter>();
			depth = _depth;
			IsMainInterpreter = isMainInterpreter;
			index = 0;
			updating = false;
			clear_child = false;
			_customCommandProcessor = new CustomCommandProcessor(_screen);
			Clear();
		}

		/// <summary>
		/// Resets per-run state and empties the list, but keeps depth, IsMainInterpreter and
		/// _isCommonEvent. The transition flags and the autosave fields are also kept.
		/// </summary>
		public void Clear()
		{
			_currentMapId = 0;
			event_id = 0;
			wait_count = 0;
			_waitingForAnimationToComplete = false;
			triggered_by_decision_key = false;
			continuation = null;
			button_timer = 0;
			wait_messages = false;
			// If the child is in the middle of its own Update, dropping it here would pull it out
			// from under the running call. The drop is therefore deferred through clear_child.
			if (child_interpreter != null)
			{
				if (child_interpreter.updating)
					clear_child = true;
				else
					child_interpreter = null;
			}
			DoneExecuting = false;
			list.Clear();
			_waitingForPan = false;
		}

		/// <summary>
		/// Replaces the commands and restarts at the first one. Waits, the continuation and child
		/// state are left as they are.
		/// </summary>
		public void UpdateCommandList(Assets.Scripts.Data.EventCommand[] commands)
		{
			index = 0;
			list.Clear();
			list.AddRange(commands);
		}

		public void CancelMenuCall()
		{
		}

		/// <summary>
		/// Converts a command duration into skipped Update calls. A duration of 5 gives wait_count
		/// 30, so the next 30 Update calls each stop at once. A duration of 0 still costs one call.
		/// </summary>
		public void SetupWait(int duration)
		{
			if (duration == 0)
				wait_count = 1;
			else
				wait_count = duration * 6;
		}

		public void SetContinuation(System.Func<Assets.Scripts.Data.EventCommand, bool> func)
		{
			continuation = func;
		}

		/// <summary>
		/// Each pass runs at most one command, or one continuation step, and any blocking condition
		/// ends the call. The 10000-pass cap bounds how many instant commands can run in a single
		/// call.
		/// </summary>
		public virtual void Update()
		{
			bool isBattle = GameScene.CurrentSceneType == GameSceneType.Battle;
			updating = true;
			for (loop_count = 0; loop_count < 10000; ++loop_count)
			{
				// After the player has changed maps, references to the starting event through
				// event_id are dropped by resetting it to 0. Battle scenes skip this check.
				if (!isBattle && GameMap.Instance.MapId != _currentMapId)
				{
					event_id = 0;
				}
				// The child gets its update first. The parent only goes on to its own commands
				// once the child has finished or has been cleared.
				if (child_interpreter != null)
				{
					child_interpreter.Update();
					if (!child_interpreter.IsRunning || clear_child)
					{
						child_interpreter = null;
						clear_child = false;
					}
					if (child_interpreter != null)
						break;
				}
				// The main interpreter waits for any pending message and for boarding or
				// unboarding. Other interpreters wait on messages only if they issued one
				// themselves, which wait_messages records.
				if (IsMainInterpreter)
				{
					if (MainData.GamePlayer.IsBoardingOrUnboarding())
						break;
					if (GameMessage.MessagePending)
						break;
				}
				else if ((GameMessage.Visible || GameMessage.MessagePending) && wait_messages)
				{
					break;
				}
				// Re-reads the pan state on every pass, so the wait ends as soon as PanActive
				// turns false.
				if (_waitingForPan)
				{
					_waitingForPan = _screen.PanActive;
					if (_waitingForPan)
					{
						break;
					}
				}
				if (_screen.WaitingForShake)
				{
					break;
				}
				// The decrement happens before the break, so a count of N blocks exactly N Update
				// calls.
				if (wait_count > 0)
				{
					wait_count--;
					break;
				}
				// Nothing runs while a menu is queued or a reset is pending. CommandOpenMainMenu
				// and CommandReturnToTitleScreen rely on this to stop the list.
				if (GameTemp.HasQueuedMenu || GameTemp.ResetPending)
				{
					break;
				}
				// Past the end of the list the continuation receives null, so every continuation
				// has to accept a null command.
				if (continuation != null)
				{
					bool proceed;
					if (index >= list.Count)
						proceed = continuation(null);
					else
						proceed = continuation(list[index]);
					if (!proceed)
						break;
				}
				else
				{
					// Event triggers are rechecked on request before each command, but not during
					// a teleport or in battle.
					if (!isBattle && !SceneMap.Instance.PlayerTeleporting && GameMap.Instance.RecheckEventTriggers)
					{
						GameMap.Instance.RecheckTriggers();
					}
					// A false result leaves index on the same command so it is retried on the next
					// Update. A true result advances to the next command.
					if ((list.Count == 0 || !ExecuteCommand()))
						break;
					index++;
				}
			}
			// Runs after the loop so that every route set by this Update's commands starts
			// together.
			if (_newMoveRoutes.Count > 0)
			{
				for (int i = 0; i < _newMoveRoutes.Count; i++)
				{
					_newMoveRoutes[i].UpdateMoveRoute();
				}
				_newMoveRoutes.Clear();
			}
			// The run counts as finished once index is at or beyond the end. This also covers an
			// empty list.
			if (index >= list.Count)
			{
				GameEventRunning = null;
				DoneExecuting = true;
			}
			updating = false;
		}

		/// <summary>
		/// Prepares a map event to run. If a touch-triggered event in the world scene contains
		/// command 10810, handled by CommandTransferPlayer, the player's previous position and a
		/// screenshot are captured now, and the autosave itself is made later inside
		/// TeleportPlayer.
		/// </summary>
		public void Setup(GameEvent ev, int mapId)
		{
			// Autosave command
			if (GameScene.CurrentSceneType == GameSceneType.World
				&& SceneMap.Instance.CanAutosave
				&& ev.IsTouchTrigger)
			{
				bool performAutosave = false;
				for (int i = 0; i < ev.List.Count; ++i)
				{
					// Only the presence of the command matters. The loop stops at the first match.
					if (ev.List[i].CommandCode == 10810)
					{
						performAutosave = true;
						break;
					}
				}
				if (performAutosave)
				{
					_autosavePlayerPosition = SceneMap.Instance.PreviousPlayerPosition;
					PlayerSettings.SaveCreator.CaptureScreenshotForSave();
					_autosaveOnTeleport = true;
				}
			}
			GameEventRunning = ev;
			// The private Setup calls Clear, so the trigger, page and position fields below have
			// to be assigned after it.
			Setup(ev.List, ev.Id, mapId, ev.WasStartedByDecisionKey);
			event_id = ev.Id;
			event_info.x = ev.X;
			event_info.y = ev.Y;
			_eventTrigger = ev.GetActivePage().Trigger;
			event_info.page = ev.GetActivePage();
			ev.SetAutorunDelay();
			ev.ClearStarting();
		}

		/// <summary>
		/// Prepares a common event. The private Setup overwrites event_id with caller_id, so
		/// commands that refer to the current event act on the calling event, or on none when
		/// caller_id is 0.
		/// </summary>
		public void Setup(GameCommonEvent ev, int caller_id = 0)
		{
			_isCommonEvent = true;
			event_id = ev.Id;
			_eventTrigger = ev.Trigger;
			Setup(ev.List, caller_id, GameMap.Instance.MapId, false);
		}

		/// <summary>
		/// Shared setup for both event kinds. It calls Clear first, so any child or wait left over
		/// from a previous run is discarded before the new commands are appended.
		/// </summary>
		private void Setup(IList<Assets.Scripts.Data.EventCommand> commands, int eventId, int mapId, bool started_by_decision_key)
		{
			Clear();
			_currentMapId = mapId;
			event_id = eventId;
			list.AddRange(commands);
			triggered_by_decision_key = started_by_decision_key;
			index = 0;
			CancelMenuCall();
			// The main top-level interpreter starts every run with no face graphic. CommandEnd
			// clears it again at the end of the run.
			if (IsMainInterpreter && depth == 0)
				GameMessage.FaceName = string.Empty;
		}

		/// <summary>
		/// Rebuilds an interpreter chain from the array that GetSaveData produces. Entry listIndex
		/// fills this instance, and each further entry becomes a child created recursively. It
		/// returns false when no entry exists for listIndex, and the caller then drops that child.
		/// </summary>
		public bool SetupFromSave(RunningEventSaveData[] save, int mapId, int listIndex)
		{
			if (save != null && listIndex < save.Length)
			{
				event_id = save[listIndex].EventId;
				if (event_id != 0)
					_currentMapId = mapId;
				list.AddRange(save[listIndex].Commands);
				index = save[listIndex].CurrentCommandIndex;
				triggered_by_decision_key = save[listIndex].TriggeredByActionKey;
				// A child is always created here and kept only if the next save entry exists. A
				// one-entry array therefore leaves child_interpreter null.
				child_interpreter = new GameInterpreter(_screen, 0, false);
				if (!child_interpreter.SetupFromSave(save, mapId, (listIndex + 1)))
					child_interpreter = null;
				return true;
			}
			else
			{
				return false;
			}
		}

		public void CheckGameOver()
		{
			//nop
		}

		/// <summary>
		/// Scans forward from the current command, inclusive, for code or code2 at an indent
		/// between min_indent and max_indent. Both limits default to the current command's indent.
		/// On a match, index is moved onto the marker and Update's index++ then steps past it.
		/// </summary>
		public bool SkipTo(int code, int code2 = -1, int min_indent = -1, int max_indent = -1, bool otherwise_end = false)
		{
			if (code2 < 0)
				code2 = code;
			if (min_indent < 0)
				min_indent = list[index].IndentLevel;
			if (max_indent < 0)
				max_indent = list[index].IndentLevel;
			int i;
			for (i = index; i < list.Count; ++i)
			{
				// Reaching a shallower entry means the enclosing block has ended. The method
				// returns false and leaves index unchanged.
				if (list[i].IndentLevel < min_indent)
					return false;
				if (list[i].IndentLevel <= max_indent)
				{
					if (list[i].CommandCode == code || list[i].CommandCode == code2)
					{
						index = i;
						return true;
					}
				}
			}
			// If nothing matched, index only moves to the end when otherwise_end is set, and the
			// method still returns true.
			if (otherwise_end)
				index = i;
			return true;
		}

		/// <summary>
		/// Dispatches on the command code. Codes with no handler fall through to true and are
		/// skipped. Handlers that return false are retried on the next Update.
		/// </summary>
		public virtual bool ExecuteCommand()
		{
			if (index >= list.Count)
				return CommandEnd();
			Assets.Scripts.Data.EventCommand eventCommand = list[index];
			switch (eventCommand.CommandCode)
			{
				case 10110:
					return CommandShowText(eventCommand);
				case 10120:
					return CommandMessageOptions(eventCommand);
				case 10130:
					return CommandChangeFaceGraphic(eventCommand);
				case 10140:
					return CommandShowChoices(eventCommand);
				// Reaching a 20140 entry by normal flow means the chosen branch has finished.
				// Execution skips to the 20141 entry that follows at the same indent, so the other
				// branches are passed over.
				case 20140:
					return SkipTo(20141);
				case 20141:
					return true;
				case 10150:
					return CommandInputNumber(eventCommand);
				case 10210:
					return CommandControlSwitches(eventCommand);
				case 10220:
					return CommandControlVariables(eventCommand);
				case 10230:
					return CommandTimerOperation(eventCommand);
				case 10310:
					return CommandChangeGold(eventCommand);
				case 10320:
					return CommandChangeItems(eventCommand);
				case 10330:
					return CommandChangePartyMember(eventCommand);
				case 10410:
					return CommandChangeExp(eventCommand);
				case 10420:
					return CommandChangeLevel(eventCommand);
				case 10430:
					return CommandChangeParameters(eventCommand);
				case 10440:
					return CommandChangeSkills(eventCommand);
				case 10450:
					return CommandChangeEquipment(eventCommand);
				case 10460:
					return CommandChangeHP(eventCommand);
				case 10470:
					return CommandChangeSP(eventCommand);
				case 10480:
					return CommandChangeCondition(eventCommand);
				case 10490:
					return CommandFullHeal(eventCommand);
				case 10500:
					return CommandSimulatedAttack(eventCommand);
				case 11410:
					return CommandWait(eventCommand);
				case 11510:
					return CommandPlayBGM(eventCommand);
				case 11520:
					return CommandFadeOutBGM(eventCommand);
				case 11550:
					return CommandPlaySound(eventCommand);
				case 12310:
					return CommandEndEventProcessing(eventCommand);
				case 12410:
				case 22410:
					// The event object is only looked up on the world map and when event_id is
					// set. Otherwise the processor receives null along with the id.
					GameEvent ev = (event_id > 0 && GameScene.CurrentSceneType == GameSceneType.World) ? GameMap.Instance.GetEvent(event_id) : null;
					return _customCommandProcessor.ProcessCommand(ev, event_id, eventCommand.CommandText);
				case 12420:
					return CommandGameOver(eventCommand);
				case 10610:
					return CommandChangeHeroName(eventCommand);
				case 10620:
					return CommandChangeHeroTitle(eventCommand);
				case 10630:
					return CommandChangeActorGraphic(eventCommand);
				case 10640:
					return CommandChangeActorFace(eventCommand);
				case 10650:
					return CommandChangeVehicleGraphic(eventCommand);
				case 10660:
					return CommandChangeSystemBGM(eventCommand);
				case 10670:
					return CommandChangeSystemSFX(eventCommand);
				case 10680:
					return CommandChangeSystemGraphics(eventCommand);
				case 10690:
					return CommandChangeScreenTransition(eventCommand);
				case 10820:
					return CommandMemorizeLocation(eventCommand);
				case 10850:
					return CommandSetVehicleLocation(eventCommand);
				case 10860:
					return CommandSetEventLocation(eventCommand);
				case 10870:
					return CommandTradeEventLocations(eventCommand);
				case 10910:
					return CommandStoreTerrainID(eventCommand);
				case 10920:
					return CommandStoreEventID(eventCommand);
				case 11010:
					return CommandEraseScreen(eventCommand);
				case 11020:
					return CommandShowScreen(eventCommand);
				case 11030:
					return CommandTintScreen(eventCommand);
				case 11040:
					return CommandFlashScreen(eventCommand);
				case 11050:
					return CommandShakeScreen(eventCommand);
				case 11070:
					return CommandWeatherEffects(eventCommand);
				case 11110:
					return CommandShowPicture(eventCommand);
				case 11120:
					return CommandMovePicture(eventCommand);
				case 11130:
					return CommandErasePicture(eventCommand);
				case 11310:
					return CommandSpriteTransparency(eventCommand);
				case 11330:
					return CommandSetMoveRoute(eventCommand);
				case 11530:
					return CommandMemorizeBGM(eventCommand);
				case 11540:
					return CommandPlayMemorizedBGM(eventCommand);
				case 11610:
					return CommandKeyInputProcessing(eventCommand);
				case 11740:
					return CommandChangeEncounterRate(eventCommand);
				case 11750:
					return CommandTileSubstitution(eventCommand);
				case 11810:
					return CommandTeleportTargets(eventCommand);
				case 11820:
					return CommandChangeTeleportAccess(eventCommand);
				case 11830:
					return CommandEscapeTarget(eventCommand);
				case 11840:
					return CommandChangeEscapeAccess(eventCommand);
				case 11930:
					return CommandChangeSaveAccess(eventCommand);
				case 11960:
					return CommandChangeMainMenuAccess(eventCommand);
				case 12010:
					return CommandConditionalBranch(eventCommand);
				case 12110:
					return true;
				case 12120:
					return CommandJumpToLabel(eventCommand);
				case 12210:
					return true;
				case 12220:
					return CommandBreakLoop(eventCommand);
				case 22210:
					return CommandEndLoop(eventCommand);
				case 12320:
					return CommandEraseEvent(eventCommand);
				case 12330:
					return CommandCallEvent(eventCommand);
				case 12510:
					return CommandReturnToTitleScreen(eventCommand);
				case 1008:
					return CommandChangeClass(eventCommand);
				case 1009:
					return CommandChangeBattleCommands(eventCommand);
				case 22010:
					return SkipTo(22011);
				case 22011:
					return true;
				case 5002:
					return CommandExitGame(eventCommand);
				case 5004:
					return CommandToggleFullscreen(eventCommand);
				case 11720:
					return CommandChangeParallaxBack(eventCommand);
				case 10830:
					return CommandRecallToLocation(eventCommand);
				case 10710:
					return CommandEnemyEncounter(eventCommand);
				case 20710:
				case 20711:
				case 20712:
					return SkipTo(20713);
				case 20713:
					return true;
				case 10720:
					return CommandOpenShop(eventCommand);
				case 20720:
				case 20721:
					return SkipTo(20722);
				case 20722:
					return true;
				case 10730:
					return CommandShowInn(eventCommand);
				case 20730:
				case 20731:
					return SkipTo(20732);
				case 20732:
					return true;
				case 10740:
					return CommandEnterHeroName(eventCommand);
				case 10810:
					return CommandTransferPlayer(eventCommand);
				case 10840:
					return CommandEnterExitVehicle(eventCommand);
				case 11060:
					return CommandPanScreen(eventCommand);
				case 11210:
					return CommandShowAnimation(eventCommand);
				case 11320:
					return CommandFlashSprite(eventCommand);
				case 11340:
					return CommandWaitForAllMovement(eventCommand);
				case 11350:
					return CommandHaltAllMovement(eventCommand);
				case 11560:
					return true;
				case 11910:
					return true;
				case 11950:
					return CommandOpenMainMenu(eventCommand);
				case 5001:
					return true;
				case 5003:
					return CommandToggleAtbMode(eventCommand);
				case 5005:
					return true;
				default:
					return true;
			}
		}
		/// <summary>
		/// Passes CommandParameters[3] to SetBackground only when CommandParameters[0] is 1, and
		/// passes 0 otherwise.
		/// </summary>
		public bool CommandChangeParallaxBack(Assets.Scripts.Data.EventCommand com)
		{
			if (com.CommandParameters[0] == 1)
				SceneMap.Instance.Spriteset.SetBackground(com.CommandText, com.CommandParameters[3]);
			else
				SceneMap.Instance.Spriteset.SetBackground(com.CommandText, 0);
			return true;
		}

		/// <summary>
		/// Empties the list, so IsRunning turns false. Update still adds one to index afterwards.
		/// On the main top-level interpreter it also clears the face graphic and ends the talk
		/// state of the running world-map event.
		/// </summary>
		public bool CommandEnd()
		{
			if (IsMainInterpreter && depth == 0)
				GameMessage.FaceName = string.Empty;
			list.Clear();
			if (IsMainInterpreter && depth == 0 && event_id > 0)
			{
				GameEvent ev = (GameScene.CurrentSceneType == GameSceneType.World) ? GameMap.Instance.GetEvent(event_id) : null;
				if (ev != null)
					ev.StopTalkToHero();
			}
			return true;
		}

		/// <summary>
		/// Collects the text of each 20140 entry at the indent of the command after the choices
		/// command, stopping at the first 20141 entry at that indent. It needs at least one command
		/// after index.
		/// </summary>
		public string[] GetChoices()
		{
			int indent = list[index + 1].IndentLevel;
			List<string> strings = new List<string>();
			for (int i = (index + 1); i < list.Count; ++i)
			{
				if (list[i].IndentLevel == indent)
				{
					if (list[i].CommandCode == 20140)
						strings.Add(list[i].CommandText);
					if (list[i].CommandCode == 20141)
					{
						// Drops one empty last choice, but only when at least two choices were
						// collected, so a single empty choice is kept.
						if (strings.Count > 1 && string.IsNullOrEmpty(strings[strings.Count - 1]))
							strings.Remove(strings[strings.Count - 1]);
						break;
					}
				}
			}
			return strings.ToArray();
		}

		/// <summary>
		/// Flattens this interpreter and each descendant into one array, parent first. That order
		/// is what SetupFromSave expects. An interpreter with an empty list yields an empty array
		/// even if it has a child.
		/// </summary>
		public RunningEventSaveData[] GetSaveData()
		{
			List<RunningEventSaveData> data = new List<RunningEventSaveData>();
			GameInterpreter ii = this;
			if (ii.list.Count > 0)
			{
				while (ii != null)
				{
					data.Add(new RunningEventSaveData() { Commands = ii.list.ToArray(), CurrentCommandIndex = ii.index, EventId = ii.event_id, TriggeredByActionKey = ii.triggered_by_decision_key });
					ii = ii.child_interpreter;
				}
			}
			return data.ToArray();
		}

		/// <summary>
		/// FirstChoiceIndex becomes the number of text lines before the choices are appended. At
		/// most four choices are added as lines, while LastChoiceIndex keeps the full count. The
		/// selection is then resolved by ContinuationChoices.
		/// </summary>
		public void SetupChoices(string[] choices)
		{
			GameMessage.FirstChoiceIndex = GameMessage.TextLines.Count;
			GameMessage.LastChoiceIndex = choices.Length;
			GameMessage.DisabledChoiceIndexes = new bool[8];
			for (int i = 0; i < 4 && i < choices.Length; ++i)
				GameMessage.TextLines.Add(choices[i]);
			SetContinuation(ContinuationChoices);
		}

		/// <summary>
		/// Runs after the player has picked a choice. Example with selection 1 and branches 0, 1
		/// and 2: the marker for 0 is found and is below the selection, so the search goes on; the
		/// marker for 1 matches, index is left just after it, and execution continues in branch 1's
		/// body.
		/// </summary>
		public bool ContinuationChoices(Assets.Scripts.Data.EventCommand com)
		{
			continuation = null;
			int indentLevel = com.IndentLevel;
			int branch;
			while (true)
			{
				// The indent of the first entry after the choices command marks the branch
				// markers. A false result from SkipTo means the block has ended.
				if (!SkipTo(20140, 20141, indentLevel, indentLevel))
					return false;
				if (index >= list.Count || list[index].CommandParameters.Length == 0)
					return true;
				branch = list[index].CommandParameters[0];
				index++;
				// The continuation was cleared on entry. A false return here only ends this
				// Update, and normal execution resumes at the current index on the next call.
				if (branch > GameMessage.SelectedChoiceIndex)
					return false;
				if (branch >= GameMessage.SelectedChoiceIndex)
					break;
			}
			return true;
		}

		/// <summary>
		/// Operand type 0 uses the operand as a constant; any other type reads the variable with
		/// that id. Operation 1 negates the value. Example: operation 1, type 0, operand 50 gives
		/// -50.
		/// </summary>
		protected int OperateValue(int operation, int operand_type, int operand)
		{
			int value = 0;
			if (operand_type == 0)
				value = operand;
			else
				value = MainData.GetVariable(operand);
			if (operation == 1)
				value = -value;
			return value;
		}

		/// <summary>
		/// Id 10005 stands for the event this interpreter is running for. It resolves to null only
		/// when there is no event page and event_id is 0; other ids are looked up on the map
		/// directly.
		/// </summary>
		protected GameCharacter GetCharacter(int characterId)
		{
			if (event_info.page == null && characterId == 10005 && event_id == 0)
				return null;
			else if (characterId == 10005)
				return GameMap.Instance.GetEvent(event_id);
			else
				return GameMap.Instance.GetCharacter(characterId);
		}

		/// <summary>
		/// Mode 0 returns the whole party, mode 1 looks up one actor by id, and mode 2 looks up one
		/// actor whose id is read from variable id. Null is returned for a missing actor or an
		/// unknown mode.
		/// </summary>
		protected static GameActor[] GetActors(int mode, int id)
		{
			switch (mode)
			{
				case 0:
					return MainData.PlayerData.Party;
				case 1:
					var actor = MainData.PlayerData.GetActor(id);
					if (actor != null)
						return new GameActor[] { actor };
					break;
				case 2:
					var actor2 = MainData.PlayerData.GetActor(MainData.GetVariable(id));
					if (actor2 != null)
						return new GameActor[] { actor2 };
					break;
			}
			return null;
		}

		/// <summary>
		/// Mode 0 returns val as is and mode 1 returns variable val. Any other mode gives -1.
		/// </summary>
		protected static int ValueOrVariable(int mode, int val)
		{
			switch (mode)
			{
				case 0:
					return val;
				case 1:
					return MainData.GetVariable(val);
				default:
					return -1;
			}
		}

		/// <summary>
		/// Looks only at the next command, checking for codes 10110 and 20140.
		/// </summary>
		public bool NextCommandIsMessage()
		{
			return (list != null && IsRunning && ((index + 1 < list.Count && list[index + 1].CommandCode == 10110) || (index + 1 < list.Count && list[index + 1].CommandCode == 20140)));
		}

		/// <summary>
		/// Merges the 20110 lines that follow into one message. If a choices command follows and
		/// fits in the remaining lines, it is attached to the same message. index is moved onto the
		/// last entry consumed, so Update's index++ resumes after it.
		/// </summary>
		protected bool CommandShowText(Assets.Scripts.Data.EventCommand com)
		{
			// A message already pending, or a message visible to a non-main interpreter, makes
			// this command wait and retry.
			if (GameMessage.MessagePending)
				return false;
			else if (!IsMainInterpreter && GameMessage.Visible)
				return false;
			else
			{
				wait_messages = true;
				GameMessage.Caller = this;
				GameMessage.MessagePending = true;
				GameMessage.EventId = event_id;
				int linecount = 0;
				GameMessage.Caller = this;
				GameMessage.MessagePending = true;
				GameMessage.EventId = event_id;
				GameMessage.TextLines.Add(com.CommandText);
				linecount++;
				while (index + 1 < list.Count)
				{
					if (list[index + 1].CommandCode == 20110)
					{
						linecount++;
						GameMessage.TextLines.Add(list[index + 1].CommandText);
					}
					else if (list[index + 1].CommandCode == 10140)
					{
						string[] choices = GetChoices();
						// Four lines are shared by text and choices. Two text lines leave room for
						// two choices; three choices would exceed the space, so the choices
						// command is left to run on its own as CommandShowChoices.
						if ((choices.Length > 4 - linecount))
							break;
						index++;
						GameMessage.FirstChoiceIndex = linecount;
						// CommandParameters[0] of the choices command is stored minus one as the
						// cancel index.
						GameMessage.ChoiceCancelledIndex = (list[index].CommandParameters[0] - 1);
						SetupChoices(choices);
						break;
					}
					else
					{
						break;
					}
					index++;
				}
				return true;
			}
		}

		/// <summary>
		/// Copies four message window settings. Any nonzero parameter counts as true.
		/// </summary>
		protected bool CommandMessageOptions(Assets.Scripts.Data.EventCommand com)
		{
			GameMessage.Transparent = (com.CommandParameters[0] != 0);
			GameMessage.WindowPosition = (ChatWindowPosition)com.CommandParameters[1];
			GameMessage.PreventWindowFromObscuringPlayer = (com.CommandParameters[2] != 0);
			GameMessage.AllowOtherEventsToMove = (com.CommandParameters[3] != 0);
			return true;
		}

		/// <summary>
		/// Waits while a pending message belongs to a different event, so the face of a message
		/// already queued is not replaced.
		/// </summary>
		protected bool CommandChangeFaceGraphic(Assets.Scripts.Data.EventCommand com)
		{
			if (GameMessage.MessagePending && GameMessage.EventId != event_id)
				return false;
			GameMessage.FaceName = com.CommandText;
			GameMessage.FaceIndex = com.CommandParameters[0];
			GameMessage.FaceRightAligned = (com.CommandParameters[1] != 0);
			GameMessage.FaceFlipped = (com.CommandParameters[2] != 0);
			return true;
		}

		/// <summary>
		/// Shows choices with no text of their own. The command retries until GameMessage.TextLines
		/// is empty.
		/// </summary>
		protected bool CommandShowChoices(Assets.Scripts.Data.EventCommand com)
		{
			if (GameMessage.TextLines.Count > 0)
				return false;
			GameMessage.MessagePending = true;
			GameMessage.EventId = event_id;
			wait_messages = true;
			string[] choices = GetChoices();
			GameMessage.ChoiceCancelledIndex = (com.CommandParameters[0] - 1);
			SetupChoices(choices);
			return true;
		}

		protected bool CommandInputNumber(Assets.Scripts.Data.EventCommand com)
		{
			Logging.LogWarning("Input number command is not supported!  Command came from " + event_id);
			return true;
		}

		/// <summary>
		/// CommandParameters[0] selects the target: 0 for one id, 1 for the range [1]..[2], 2 for
		/// one id read from a variable. CommandParameters[3] selects the operation: 0 turns the
		/// switch on, 1 turns it off, 2 flips it. Example: mode 1, ids 5..7, operation 2 flips
		/// switches 5, 6 and 7.
		/// </summary>
		protected bool CommandControlSwitches(Assets.Scripts.Data.EventCommand com)
		{
			if (com.CommandParameters[0] >= 0 && com.CommandParameters[0] <= 2)
			{
				// A range whose end is below its start runs no iterations and changes nothing.
				int start_id = com.CommandParameters[0] == 2 ? MainData.GetVariable(com.CommandParameters[1]) : com.CommandParameters[1];
				int end_id = com.CommandParameters[0] == 1 ? com.CommandParameters[2] : start_id;
				for (int i = start_id; i <= end_id; ++i)
				{
					if (com.CommandParameters[3] != 2)
						MainData.SetSwitch(i, (com.CommandParameters[3] == 0));
					else
						MainData.SetSwitch(i, !MainData.GetSwitch(i));
				}
			}
			return true;
		}

		/// <summary>
		/// The operand is computed first from source CommandParameters[4], then applied to the
		/// target variables using the same target modes as CommandControlSwitches. A source or
		/// sub-case that matches no branch leaves the operand at 0.
		/// </summary>
		protected bool CommandControlVariables(Assets.Scripts.Data.EventCommand com)
		{
			int value = 0;
			int i;
			GameActor actor;
			GameCharacter character;
			switch (com.CommandParameters[4])
			{
				case 0:
					value = com.CommandParameters[5];
					break;
				case 1:
					value = MainData.GetVariable(com.CommandParameters[5]);
					break;
				case 2:
					value = MainData.GetVariable(MainData.GetVariable(com.CommandParameters[5]));
					break;
				case 3:
					// Random.Range with int arguments excludes its upper bound, so 1 is added to
					// the larger limit. Limits 3 and 1 give Range(1, 4), which yields 1, 2 or 3.
					i = Mathf.Max(com.CommandParameters[5], com.CommandParameters[6]);
					value = Random.Range(Mathf.Min(com.CommandParameters[5], com.CommandParameters[6]), i + 1);
					break;
				case 4:
					switch(com.CommandParameters[6])
					{
						case 0:
							value = MainData.PlayerData.TotalOfItem(com.CommandParameters[5]);
							break;
						case 1:
							value = MainData.PlayerData.TotalOfItemEquipped(com.CommandParameters[5]);
							break;
					}
					break;
				case 5:
					actor = MainData.PlayerData.GetActor(com.CommandParameters[5]);
					if (actor != null)
					{
						switch(com.CommandParameters[6])
						{
							case 0:
								value = actor.Level;
								break;
							case 1:
								value = actor.Experience;
								break;
							case 2:
								value = actor.Hp;
								break;
							case 3:
								value = (int)actor.Mp;
								break;
							case 4:
								value = actor.MaxHp;
								break;
							case 5:
								value = (int)actor.MaxMp;
								break;
							case 6:
								value = actor.Power;
								break;
							case 7:
								value = actor.Defense;
								break;
							case 8:
								value = actor.Power;
								break;
							case 9:
								value = actor.Agility;
								break;
							case 10:
								value = actor.Weapon != null ? actor.Weapon.Id : 0;
								break;
							case 11:
								value = actor.Shield != null ? actor.Shield.Id : 0;
								break;
							case 12:
								value = actor.Armor != null ? actor.Armor.Id : 0;
								break;
							case 13:
								value = actor.Helmet != null ? actor.Helmet.Id : 0;
								break;
							case 14:
								value = actor.Accessory != null ? actor.Accessory.Id : 0;
								break;
						}
					}
					break;
				case 6:
					character = GetCharacter(com.CommandParameters[5]);
					if (character != null)
					{
						switch(com.CommandParameters[6])
						{
							case 0:
								value = character.MapId;
								break;
							case 1:
								value = character.X;
								break;
							case 2:
								value = character.Y;
								break;
							case 3:
								// Converts SpriteDirection into the stored value: 2 stays 2, 1
								// becomes 6, 0 becomes 8, and anything else becomes 4.
								switch(character.SpriteDirection)
								{
									case 2:
										value = 2;
										break;
									case 1:
										value = 6;
										break;
									case 0:
										value = 8;
										break;
									default:
										value = 4;
										break;
								}
								break;
							case 4:
								value = character.ScreenX;
								break;
							case 5:
								value = character.ScreenY;
								break;
						}
					}
					break;
				case 7:
					switch(com.CommandParameters[5])
					{
						case 0:
							value = MainData.PlayerData.Gold;
							break;
						case 2:
							value = MainData.PlayerData.Party.Length;
							break;
					}
					break;
			}
			// Operations are 0 set, 1 add, 2 subtract, 3 multiply, 4 divide and 5 remainder. Each
			// target variable in the range gets the same operand.
			if (com.CommandParameters[0] >= 0 && com.CommandParameters[0] <= 2)
			{
				int start_id = com.CommandParameters[0] == 2 ? MainData.GetVariable(com.CommandParameters[1]) : com.CommandParameters[1];
				int end_id = com.CommandParameters[0] == 1 ? com.CommandParameters[2] : start_id;
				for (int i2 = start_id; i2 <= end_id; ++i2)
				{
					switch (com.CommandParameters[3])
					{
						case 0:
							MainData.SetVariable(i2, value);
							break;
						case 1:
							MainData.SetVariable(i2, (MainData.GetVariable(i2) + value));
							break;
						case 2:
							MainData.SetVariable(i2, (MainData.GetVariable(i2) - value));
							break;
						case 3:
							MainData.SetVariable(i2, (MainData.GetVariable(i2) * value));
							break;
						// Division by 0 leaves the variable unchanged.
						case 4:
							if (value != 0)
								MainData.SetVariable(i2, (MainData.GetVariable(i2) / value));
							break;
						// A remainder by 0 sets the variable to 0.
						case 5:
							if (value != 0)
								MainData.SetVariable(i2, (MainData.GetVariable(i2) % value));
							else
								MainData.SetVariable(i2, 0);
							break;
					}
					MainData.SetVariable(i2, MainData.GetVariable(i2));
				}
			}
			return true;
		}

		/// <summary>
		/// CommandParameters[0] selects the operation. 0 sets the timer to a constant or variable
		/// number of seconds, 1 starts it, and any other value stops it.
		/// </summary>
		protected bool CommandTimerOperation(Assets.Scripts.Data.EventCommand com)
		{
			if (com.CommandParameters[0] == 0)
			{
				int seconds = ValueOrVariable(com.CommandParameters[1], com.CommandParameters[2]);
				GameMap.Instance.SetTimer(seconds);
			}
			else if (com.CommandParameters[0] == 1)
			{
				GameMap.Instance.StartTimer();
			}
			else
			{
				GameMap.Instance.StopTimer();
			}
			return true;
		}

		/// <summary>
		/// The notification shows the signed amount. A loss of 50 coins therefore displays -50.
		/// </summary>
		protected bool CommandChangeGold(Assets.Scripts.Data.EventCommand com)
		{
			int value = OperateValue(com.CommandParameters[0], com.CommandParameters[1], com.CommandParameters[2]);
			MainData.PlayerData.Gold += value;
			_screen.AddCornerNotification(ResourceUtility.LoadTexture("Icons", "Coins"), new Rect(0, 0, 16, 11), "{0} Coins", 0, false, new string[] { value.ToString() });
			return true;
		}

		protected bool CommandChangeItems(Assets.Scripts.Data.EventCommand com)
		{
			return true;
		}

		/// <summary>
		/// Nothing happens unless an actor with the resolved id exists. CommandParameters[0] of 0
		/// adds the actor and any other value removes it.
		/// </summary>
		protected bool CommandChangePartyMember(Assets.Scripts.Data.EventCommand com)
		{
			int actorId;
			if (com.CommandParameters[1] == 0)
				actorId = com.CommandParameters[2];
			else
				actorId = MainData.GetVariable(com.CommandParameters[2]);
			if (MainData.PlayerData.GetActor(actorId) != null)
			{
				if (com.CommandParameters[0] == 0)
					MainData.PlayerData.AddActor(actorId);
				else
				{
					MainData.PlayerData.RemoveActor(actorId);
					CheckGameOver();
				}
			}
			return true;
		}

		protected bool CommandChangeExp(Assets.Scripts.Data.EventCommand com)
		{
			int i = OperateValue(com.CommandParameters[2], com.CommandParameters[3], com.CommandParameters[4]);
			MainData.PlayerData.AddExperience(i);
			return true;
		}

		/// <summary>
		/// Targets the first party member whose base class id equals CommandParameters[1]. Levels
		/// are only ever added: level 3 with a target of 5 adds 2, and a target at or below the
		/// current level does nothing.
		/// </summary>
		protected bool CommandChangeLevel(Assets.Scripts.Data.EventCommand com)
		{
			GameActor actor = MainData.PlayerData.Party.FirstOrDefault(x => x.BaseCharacterClassId == com.CommandParameters[1]);
			if (actor == null)
				return true;
			int levels = (com.CommandParameters[4] - actor.Level);
			if (levels > 0)
			{
				actor.AddLevels(levels);
			}
			return true;
		}

		protected bool CommandChangeParameters(Assets.Scripts.Data.EventCommand com)
		{
			return true;
		}

		protected bool CommandChangeSkills(Assets.Scripts.Data.EventCommand com)
		{
			return true;
		}

		protected bool CommandChangeEquipment(Assets.Scripts.Data.EventCommand com)
		{
			return true;
		}

		protected bool CommandChangeHP(Assets.Scripts.Data.EventCommand com)
		{
			return true;
		}

		protected bool CommandChangeSP(Assets.Scripts.Data.EventCommand com)
		{
			return true;
		}

		protected bool CommandChangeCondition(Assets.Scripts.Data.EventCommand com)
		{
			return true;
		}

		protected bool CommandFullHeal(Assets.Scripts.Data.EventCommand com)
		{
			return true;
		}

		protected bool CommandSimulatedAttack(Assets.Scripts.Data.EventCommand com)
		{
			return true;
		}

		/// <summary>
		/// With one parameter, or CommandParameters[1] of 0, this is a timed wait. Otherwise it
		/// waits until the action key is pressed.
		/// </summary>
		protected bool CommandWait(Assets.Scripts.Data.EventCommand com)
		{
			if (com.CommandParameters.Length <= 1 || (com.CommandParameters.Length > 1 && com.CommandParameters[1] == 0))
			{
				SetupWait(com.CommandParameters[0]);
				return true;
			}
			else
			{
				// The press only counts if at least one earlier Update call was spent waiting,
				// which button_timer above 0 shows, and no message is visible. Each other call
				// increments the timer and retries.
				if (!GameMessage.Visible && button_timer > 0 && GameInput.Instance.IsTriggered(GameButton.Action))
				{
					button_timer = 0;
					return true;
				}
				else
					button_timer++;
				return false;
			}
		}

		/// <summary>
		/// The track is recorded as the current music before it is played, so CommandMemorizeBGM
		/// can copy it later. The stop name is recorded the same way.
		/// </summary>
		protected bool CommandPlayBGM(Assets.Scripts.Data.EventCommand com)
		{
			MainData.SaveData.System.CurrentMusic = new Audio.Music()
			{
				name = com.CommandText,
				fadein = com.CommandParameters[0],
				volume = com.CommandParameters[1],
				tempo = com.CommandParameters[2],
				balance = com.CommandParameters[3]
			};
			if (com.CommandText == STOP_AUDIO_CLIP_NAME)
			{
				AudioInterface.StopMusic();
			}
			else
			{
				AudioInterface.PlayMusic(MainData.SaveData.System.CurrentMusic);
			}
			return true;
		}

		protected bool CommandFadeOutBGM(Assets.Scripts.Data.EventCommand com)
		{
			AudioInterface.FadeMusic(com.CommandParameters[0], false);
			return true;
		}

		/// <summary>
		/// Volume, tempo and balance come from the first three parameters, with the sound name in
		/// CommandText.
		/// </summary>
		protected bool CommandPlaySound(Assets.Scripts.Data.EventCommand com)
		{
			if (com.CommandText == STOP_AUDIO_CLIP_NAME)
			{
				AudioInterface.StopAllSounds();
			}
			else
			{
				AudioInterface.PlaySound(new Assets.Scripts.Audio.Sound() {
					name = com.CommandText,
					volume = com.CommandParameters[0],
					tempo = com.CommandParameters[1],
					balance = com.CommandParameters[2]
				});
			}
			return true;
		}

		/// <summary>
		/// Setting index to the count makes Update step past the end. The next pass then reaches
		/// CommandEnd, which empties the list.
		/// </summary>
		protected bool CommandEndEventProcessing(Assets.Scripts.Data.EventCommand command)
		{
			index = list.Count;
			return true;
		}

		protected bool CommandGameOver(Assets.Scripts.Data.EventCommand command)
		{
			Logging.LogError("Gameover command is not supported!");
			return true;
		}

		protected bool CommandChangeHeroName(Assets.Scripts.Data.EventCommand com)
		{
			MainData.PlayerData.GetActor(com.CommandParameters[0]).Name = com.CommandText;
			return true;
		}

		protected bool CommandChangeHeroTitle(Assets.Scripts.Data.EventCommand com)
		{
			//nop
			return true;
		}

		/// <summary>
		/// Applies the new sprite to the actor and then refreshes the player so the change shows.
		/// </summary>
		protected bool CommandChangeActorGraphic(Assets.Scripts.Data.EventCommand com)
		{
			GameActor actor = MainData.PlayerData.GetActor(com.CommandParameters[0]);
			string texture = com.CommandText;
			int index = com.CommandParameters[1];
			bool transparent = com.CommandParameters[2] != 0;
			actor.SpriteTextureName = texture;
			actor.SpriteIndex = index;
			actor.SpriteTransparent = transparent;
			MainData.GamePlayer.Refresh();
			return true;
		}

		/// <summary>
		/// A missing actor returns false, so Update stops on this command and tries it again on its
		/// next call.
		/// </summary>
		protected bool CommandChangeActorFace(Assets.Scripts.Data.EventCommand com)
		{
			GameActor actor = MainData.PlayerData.GetActor(com.CommandParameters[0]);
			if (actor != null)
			{
				actor.FaceTextureName = com.CommandText;
				actor.FaceIndex = com.CommandParameters[1];
				return true;
			}
			return false;
		}

		protected bool CommandChangeVehicleGraphic(Assets.Scripts.Data.EventCommand com)
		{
			//NOP
			return true;
		}

		/// <summary>
		/// CommandParameters[0] selects the slot: 0 for battle music, 1 for victory music. Other
		/// values build the track but store it nowhere.
		/// </summary>
		protected bool CommandChangeSystemBGM(Assets.Scripts.Data.EventCommand com)
		{
			var music = new Audio.Music()
			{
				name = com.CommandText,
				fadein = com.CommandParameters[1],
				volume = com.CommandParameters[2],
				tempo = com.CommandParameters[3],
				balance = com.CommandParameters[4]
			};
			switch (com.CommandParameters[0])
			{
				case 0:
					MainData.SaveData.System.BattleMusic = music;
					break;
				case 1:
					MainData.SaveData.System.VictoryMusic = music;
					break;
			}
			return true;
		}

		protected bool CommandChangeSystemSFX(Assets.Scripts.Data.EventCommand com)
		{
			return true;
		}

		protected bool CommandChangeSystemGraphics(Assets.Scripts.Data.EventCommand command)
		{
			return true;
		}

		/// <summary>
		/// Transitions become instant only when CommandParameters[1] is 20.
		/// </summary>
		protected bool CommandChangeScreenTransition(Assets.Scripts.Data.EventCommand com)
		{
			TransitionManager.InstantTransitions = (com.CommandParameters[1] == 20);
			return true;
		}

		/// <summary>
		/// The three parameters are variable ids. They receive the current map id and the player's
		/// x and y.
		/// </summary>
		protected bool CommandMemorizeLocation(Data.EventCommand com)
		{
			var player = MainData.GamePlayer;

			var mapId = com.CommandParameters[0];
			var xId = com.CommandParameters[1];
			var yId = com.CommandParameters[2];

			MainData.SetVariable(mapId, GameMap.Instance.MapId);
			MainData.SetVariable(xId, player.X);
			MainData.SetVariable(yId, player.Y);

			return true;
		}

		protected bool CommandSetVehicleLocation(Assets.Scripts.Data.EventCommand com)
		{
			return true;
		}

		/// <summary>
		/// CommandParameters[1] chooses constant or variable coordinates for both x and y. The
		/// facing in CommandParameters[4], stored one higher than the direction value, is applied
		/// only with constant coordinates.
		/// </summary>
		protected bool CommandSetEventLocation(Assets.Scripts.Data.EventCommand com)
		{
			int eventId = com.CommandParameters[0];
			GameCharacter character = this.GetCharacter(eventId);
			if (character != null)
			{
				int x = ValueOrVariable(com.CommandParameters[1], com.CommandParameters[2]);
				int y = ValueOrVariable(com.CommandParameters[1], com.CommandParameters[3]);
				character.MoveTo(x, y);
				// A stored facing of 0, or a missing parameter, gives -1, which leaves the
				// direction unchanged.
				int direction = (com.CommandParameters.Length > 4) ? (com.CommandParameters[4] - 1) : -1;
				if (com.CommandParameters[1] == 0)
				{
					if (direction != -1)
					{
						character.Direction = direction;
						if (!character.IsDirectionFixed && !character.DirectionFix)
						{
							character.SpriteDirection = direction;
						}
					}
				}
			}
			if (GameMap.Instance != null)
			{
				GameMap.Instance.UpdateEventZValues();
			}
			return true;
		}

		/// <summary>
		/// Swaps the tiles of two characters. The move only happens when both ids resolve.
		/// </summary>
		protected bool CommandTradeEventLocations(Assets.Scripts.Data.EventCommand com)
		{
			int eventId = com.CommandParameters[0];
			int eventId2 = com.CommandParameters[1];
			GameCharacter character = this.GetCharacter(eventId);
			GameCharacter character2 = this.GetCharacter(eventId2);
			if (character != null && character2 != null)
			{
				int x = character.X;
				int y = character.Y;
				int x2 = character2.X;
				int y2 = character2.Y;
				character.MoveTo(x2, y2);
				character2.MoveTo(x, y);
			}
			if (GameMap.Instance != null)
			{
				GameMap.Instance.UpdateEventZValues();
			}
			return true;
		}

		protected bool CommandStoreTerrainID(Assets.Scripts.Data.EventCommand com)
		{
			int x = ValueOrVariable(com.CommandParameters[0], com.CommandParameters[1]);
			int y = ValueOrVariable(com.CommandParameters[0], com.CommandParameters[2]);
			MainData.SetVariable(com.CommandParameters[3], GameMap.Instance.GetTerrainTag(x, y));
			return true;
		}

		/// <summary>
		/// The variable receives the id of the last event in the list for that tile, or 0 when the
		/// list is empty.
		/// </summary>
		protected bool CommandStoreEventID(Assets.Scripts.Data.EventCommand com)
		{
			int x = ValueOrVariable(com.CommandParameters[0], com.CommandParameters[1]);
			int y = ValueOrVariable(com.CommandParameters[0], com.CommandParameters[2]);
			int variableId = com.CommandParameters[3];
			List<GameEvent> events = GameMap.Instance.GetEventsAtTile(x, y);
			MainData.SetVariable(variableId, events.Count > 0 ? events[events.Count - 1].Id : 0);
			return true;
		}

		/// <summary>
		/// The first call starts the erase and sets _erasingScreen. Later calls return false until
		/// the transition ends, and the flag is then cleared so the next use starts a new erase.
		/// </summary>
		protected bool CommandEraseScreen(Data.EventCommand com)
		{
			if (!_erasingScreen)
			{
				_erasingScreen = true;
				TransitionManager.EraseScreen();
			}
			if (TransitionManager.IsErasingScreen)
				return false;
			_erasingScreen = false;
			return true;
		}

		/// <summary>
		/// Same two-phase pattern as CommandEraseScreen, using the restore transition and
		/// _restoringScreen.
		/// </summary>
		protected bool CommandShowScreen(Data.EventCommand com)
		{
			if (!_restoringScreen)
			{
				_restoringScreen = true;
				TransitionManager.RestoreScreen();
			}
			if (TransitionManager.IsRestoringScreen)
				return false;
			_restoringScreen = false;
			return true;
		}

		/// <summary>
		/// The wait uses the same scale as SetupWait: a duration of 10 blocks 60 Update calls.
		/// </summary>
		protected bool CommandTintScreen(Assets.Scripts.Data.EventCommand com)
		{
			int red = com.CommandParameters[0];
			int green = com.CommandParameters[1];
			int blue = com.CommandParameters[2];
			int gray = com.CommandParameters[3];
			int duration = com.CommandParameters[4];
			bool wait = com.CommandParameters[5] != 0;
			_screen.TintScreen(red, green, blue, gray, duration);
			if (wait)
			{
				SetupWait(duration);
			}
			return true;
		}

		protected bool CommandFlashScreen(Assets.Scripts.Data.EventCommand com)
		{
			int red = com.CommandParameters[0];
			int green = com.CommandParameters[1];
			int blue = com.CommandParameters[2];
			int gray = com.CommandParameters[3];
			int duration = com.CommandParameters[4];
			bool wait = com.CommandParameters[5] != 0;

			// Six or fewer parameters always flash once. A seventh parameter selects 0 for a
			// single flash, 1 to start a flash and 2 to end it, and only the single flash can
			// wait.
			if (com.CommandParameters.Length <= 6)
			{
				_screen.FlashOnce(red, green, blue, gray, duration);
				if (wait)
				{
					SetupWait(duration);
				}
			}
			else
			{
				switch (com.CommandParameters[6])
				{
					case 0:
						_screen.FlashOnce(red, green, blue, gray, duration);
						if (wait)
						{
							SetupWait(duration);
						}
						break;
					case 1:
						_screen.FlashBegin(red, green, blue, gray, duration);
						break;
					case 2:
						_screen.FlashEnd();
						break;
				}
			}
			return true;
		}

		/// <summary>
		/// CommandParameters[4] of 2 stops the shake. Otherwise a duration is only passed when
		/// CommandParameters[4] is 0 and the duration is positive; a duration of 25 becomes 2.5f,
		/// and in every other case null is passed.
		/// </summary>
		protected bool CommandShakeScreen(Assets.Scripts.Data.EventCommand com)
		{
			int power = com.CommandParameters[0];
			int speed = com.CommandParameters[1];
			int duration = com.CommandParameters[2];
			bool wait = com.CommandParameters[3] != 0;
			bool enable = com.CommandParameters[4] == 0;
			if (com.CommandParameters[4] == 2)
			{
				_screen.StopShake();
			}
			else
			{
				_screen.ShakeScreen(power, speed, wait, (enable && duration > 0) ? (float?)(duration / 10f) : null);
			}

			return true;
		}

		/// <summary>
		/// The second value passed on is capped at 2.
		/// </summary>
		protected bool CommandWeatherEffects(Assets.Scripts.Data.EventCommand com)
		{
			int rain = com.CommandParameters[0];
			int weatherCooldownIndexCeiling = Mathf.Min(com.CommandParameters[1],2);
			_screen.SetWeatherEffect(rain, weatherCooldownIndexCeiling);
			return true;
		}

		/// <summary>
		/// The layout counts as enhanced when there are more than 18 parameters, which unlocks the
		/// variable-based id, the flag bits in CommandParameters[29], the file name digits and the
		/// layer selection.
		/// </summary>
		protected bool CommandShowPicture(Assets.Scripts.Data.EventCommand com)
		{
			bool enhanced = com.CommandParameters.Length > 18;
			// In the enhanced layout, CommandParameters[21] of 1 reads the picture id from the
			// variable numbered by CommandParameters[0].
			int pictureId = (enhanced && com.CommandParameters[21] == 1) ? MainData.GetVariable(com.CommandParameters[0]) : com.CommandParameters[0];
			string image = com.CommandText;
			bool directionFixed = enhanced && (com.CommandParameters[29] & 1) != 0;
			bool noZoom = enhanced && (com.CommandParameters[29] & 2) != 0;
			bool mirror = enhanced && (com.CommandParameters[29] & 16) != 0;
			bool flipVertical = enhanced && (com.CommandParameters[29] & 32) != 0;
			bool flipHorizontal = enhanced && (com.CommandParameters[29] & 64) != 0;
			Vector2 position = new Vector2(ValueOrVariable(com.CommandParameters[1], com.CommandParameters[2]), ValueOrVariable(com.CommandParameters[1], com.CommandParameters[3]));
			bool setOpacity = enhanced && com.CommandParameters[4] > 0;
			// CommandParameters[6] is stored inverted, so 30 becomes an alpha of 0.7. Color
			// channels are divided by 200, so 100 gives 0.5 and 200 gives full intensity.
			float opacity = (enhanced && com.CommandParameters[17] == 1) ? MainData.GetVariable(com.CommandParameters[6]) : com.CommandParameters[6];
			opacity = (100f - opacity) / 100;
			Color color = new Color(com.CommandParameters[8] / 200f, com.CommandParameters[9] / 200f, com.CommandParameters[10] / 200f, opacity);
			var layer = ZLayer.PicturesAboveWeather;
			if (enhanced)
			{
				// The last digitCount characters of the name are replaced by the variable's value,
				// padded with zeros. For example "Face000" with 3 digits and a value of 7 gives
				// "Face007".
				if (com.CommandParameters[17] == 1)
				{
					var digitCount = com.CommandParameters[18];
					var variableId = com.CommandParameters[19];
					string digits = MainData.GetVariable(variableId).ToString();
					while (digits.Length < digitCount)
					{
						digits = "0" + digits;
					}
					image = image.Substring(0, image.Length - digitCount) + digits;
				}

				// CommandParameters[27] is stored one higher than the layer index. Indices 8 and 9
				// map to the same layer, and any unlisted value keeps the default set above.
				var z = com.CommandParameters[27] - 1;
				switch (z)
				{
					case 0:
						layer = ZLayer.PicturesAbovePanorama;
						break;
					case 1:
						layer = ZLayer.PicturesAboveLowerTiles;
						break;
					case 2:
						layer = ZLayer.PicturesAboveEventsBelowPlayer;
						break;
					case 3:
						layer = ZLayer.Player;
						break;
					case 4:
						layer = ZLayer.PicturesAboveUpperTiles;
						break;
					case 5:
						layer = ZLayer.PicturesAboveEventsAbovePlayer;
						break;
					case 6:
						layer = ZLayer.PicturesAboveWeather;
						break;
					case 7:
						layer = ZLayer.PicturesAboveAnimations;
						break;
					case 8:
						layer = ZLayer.PicturesAboveChatWindow;
						break;
					case 9:
						layer = ZLayer.PicturesAboveChatWindow;
						break;
				}
			}

			_screen.ShowPicture(pictureId, image, position, color, layer, setOpacity, mirror, flipVertical, flipHorizontal);
			return true;
		}

		/// <summary>
		/// Opacity and color are computed as in CommandShowPicture. The flag positions for the
		/// variable-based id and opacity are swapped here: CommandParameters[17] for the id and
		/// [21] for the opacity.
		/// </summary>
		protected bool CommandMovePicture(Assets.Scripts.Data.EventCommand com)
		{
			bool enhanced = com.CommandParameters.Length > 18;
			int pictureId = (enhanced && com.CommandParameters[17] == 1) ? MainData.GetVariable(com.CommandParameters[0]) : com.CommandParameters[0];
			string image = com.CommandText;
			Vector2 position = new Vector2(ValueOrVariable(com.CommandParameters[1], com.CommandParameters[2]), ValueOrVariable(com.CommandParameters[1], com.CommandParameters[3]));
			float opacity = (enhanced && com.CommandParameters[21] == 1) ? MainData.GetVariable(com.CommandParameters[6]) : com.CommandParameters[6];
			opacity = (100f - opacity) / 100;
			Color color = new Color(com.CommandParameters[8] / 200f, com.CommandParameters[9] / 200f, com.CommandParameters[10] / 200f, opacity);
			// The same duration is used twice. 20 becomes 2f for the move and, when
			// CommandParameters[15] asks for a wait, 120 blocked Update calls.
			int duration = com.CommandParameters[14];
			if (com.CommandParameters[15] != 0)
				SetupWait(duration);

			_screen.MovePicture(pictureId, position, color, duration / 10f);
			return true;
		}

		/// <summary>
		/// With a single parameter one picture is erased. Otherwise CommandParameters[1] below 2 is
		/// treated as a constant or variable mode for a single id, and any larger value means
		/// erasing ids from CommandParameters[0] through CommandParameters[2] inclusive.
		/// </summary>
		protected bool CommandErasePicture(Assets.Scripts.Data.EventCommand com)
		{
			int pictureId = com.CommandParameters[0];
			if (com.CommandParameters.Length > 1)
			{
				int pictureIdEnd = com.CommandParameters[1];
				int pictureIdStart;
				if (pictureIdEnd < 2)
				{
					pictureId = ValueOrVariable(pictureIdEnd, pictureId);
					pictureIdStart = pictureId;
				}
				else
				{
					pictureIdStart = com.CommandParameters[2];
				}
				for (int i = pictureId; i <= pictureIdStart; i++)
				{
					_screen.ErasePicture(i);
				}
			}
			else
			{
				_screen.ErasePicture(pictureId);
			}
			return true;
		}

		/// <summary>
		/// The sprite is only redrawn when no transition is running.
		/// </summary>
		protected bool CommandSpriteTransparency(Assets.Scripts.Data.EventCommand com)
		{
			MainData.GamePlayer.Visible = (com.CommandParameters[0] != 0);
			if (!TransitionManager.IsTransitioning)
				MainData.GamePlayer.UpdateSprite();
			return true;
		}

		/// <summary>
		/// Reads a big-endian integer stored 7 bits per element. A set high bit means another
		/// element follows. Example: 0x81 then 0x05 gives (1 &lt;&lt; 7) | 5 = 133. iteratorIndex
		/// is left after the last element read.
		/// </summary>
		private int DecodeInt(int[] it, ref int iteratorIndex)
		{
			int n = 0;
			while (true)
			{
				int b = it[iteratorIndex++];
				n <<= 7;
				n |= b & 0x7F;
				if ((b & 0x80) == 0) break;
			}
			return n;
		}

		/// <summary>
		/// Reads a length with DecodeInt, then that many elements, each taken as one char.
		/// </summary>
		private string DecodeString(int[] it, ref int iteratorIndex)
		{
			string s = "";
			int n = DecodeInt(it, ref iteratorIndex);
			for (int i = 0; i < n; i++)
			{
				s += ((char)(it[iteratorIndex++])).ToString();
			}    
			return s;
		}

		/// <summary>
		/// Every move starts with its instruction code. Only the switch, graphic and sound
		/// instructions carry extra encoded values, and other codes consume nothing more.
		/// </summary>
		private Assets.Scripts.Data.MoveCommand DecodeMove(int[] it, ref int iteratorIndex)
		{
			Assets.Scripts.Data.MoveCommand move = new Assets.Scripts.Data.MoveCommand();
			move.MoveRouteCommand = it[iteratorIndex++];
			switch (move.MoveRouteCommand)
			{
				case (int)InstructionSet.SwitchOn:
				case (int)InstructionSet.SwitchOff:
					move.AdditionalParameter1 = DecodeInt(it, ref iteratorIndex);
					break;
				case (int)InstructionSet.ChangeGraphic:
					move.Parameters = DecodeString(it, ref iteratorIndex);
					move.AdditionalParameter1 = DecodeInt(it, ref iteratorIndex);
					break;
				case (int)InstructionSet.PlaySound:
					move.Parameters = DecodeString(it, ref iteratorIndex);
					move.AdditionalParameter1 = DecodeInt(it, ref iteratorIndex);
					move.AdditionalParameter2 = DecodeInt(it, ref iteratorIndex);
					move.AdditionalParameter3 = DecodeInt(it, ref iteratorIndex);
					break;
				default:
					break;
			}
			return move;
		}

		/// <summary>
		/// CommandParameters[0] names the character, [1] the route, and [2] and [3] the repeat and
		/// skippable flags. Encoded moves start at [4] and are decoded until the array ends.
		/// </summary>
		protected bool CommandSetMoveRoute(Assets.Scripts.Data.EventCommand com)
		{
			GameCharacter character = GetCharacter(com.CommandParameters[0]);
			if (character != null)
			{
				int route = com.CommandParameters[1];
				var commandList = new List<Assets.Scripts.Data.MoveCommand>();
				int index = 4;
				while (index < com.CommandParameters.Length)
				{
					commandList.Add(DecodeMove(com.CommandParameters, ref index));
				}
				Assets.Scripts.Data.MoveRoute moveRoute = new Assets.Scripts.Data.MoveRoute()
				{
					Repeat = com.CommandParameters[2] != 0,
					IsSkippable = com.CommandParameters[3] != 0,
					MoveCommands = commandList.ToArray()
				};
				// The character is queued so that Update starts the new route after its command
				// loop.
				character.SetMoveRouteOverride(moveRoute, route);
				_newMoveRoutes.Add(character);
			}
			return true;
		}

		/// <summary>
		/// Copies the track that CommandPlayBGM last recorded. CommandPlayMemorizedBGM plays that
		/// copy back.
		/// </summary>
		protected bool CommandMemorizeBGM(Assets.Scripts.Data.EventCommand command)
		{
			MainData.SaveData.System.CachedMusic = MainData.SaveData.System.CurrentMusic;
			return true;
		}

		protected bool CommandPlayMemorizedBGM(Assets.Scripts.Data.EventCommand command)
		{
			AudioInterface.PlayMusic(MainData.SaveData.System.CachedMusic);
			return true;
		}

		/// <summary>
		/// When waiting, only a fresh press counts (IsTriggered). Otherwise a held key counts
		/// (IsPressed).
		/// </summary>
		private bool CheckKey(bool wait, GameButton button)
		{
			bool pressed;
			if (!wait)
				pressed = GameInput.Instance.IsPressed(button);
			else
				pressed = GameInput.Instance.IsTriggered(button);
			return pressed;
		}

		/// <summary>
		/// Stores which key was pressed in the variable CommandParameters[0], using 1 to 4 for the
		/// directions, 5 action, 6 cancel and 7 crawl, or 0 for none. Checks run in that order, so
		/// with several keys down the highest number wins.
		/// </summary>
		protected bool CommandKeyInputProcessing(Assets.Scripts.Data.EventCommand com)
		{
			int var_id = com.CommandParameters[0];
			bool wait_for_key = com.CommandParameters[1] != 0;
			// In wait mode the variable is zeroed on every retry and holds 0 until a key arrives.
			if (wait_for_key)
				MainData.SetVariable(var_id, 0);
			if (wait_for_key && GameMessage.Visible)
				return false;
			// The first waiting call only starts the timer, so a key press can only be accepted
			// from the next call onward.
			if (wait_for_key && button_timer == 0)
			{
				button_timer++;
				return false;
			}
			bool key_timer = false;
			int key_var_id = 0;
			int direction = 0;
			bool action = com.CommandParameters[3] != 0;
			bool cancel = com.CommandParameters[4] != 0;
			bool tilde = false;
			bool down = false;
			bool left = false;
			bool right = false;
			bool up = false;
			int params_length = com.CommandParameters.Length;
			// The parameter layout depends on the count. Fewer than 6 uses one flag for all four
			// directions. 6 to 10 reads per-key flags from [5]. 11 or more adds a timer variable
			// at [7] and [8] and moves the key flags to [9].
			if (params_length < 6)
			{
				bool f = com.CommandParameters[2] != 0;
				down = f;
				left = f;
				right = f;
				up = f;
			}
			else if (params_length < 11)
			{
				tilde = com.CommandParameters[5] != 0;
				down = (params_length > 6) ? com.CommandParameters[6] != 0 : false;
				left = (params_length > 7) ? com.CommandParameters[7] != 0 : false;
				right = (params_length > 8) ? com.CommandParameters[8] != 0 : false;
				up = (params_length > 9) ? com.CommandParameters[9] != 0 : false;
			}
			else
			{
				key_var_id = com.CommandParameters[7];
				key_timer = com.CommandParameters[8] != 0;
				tilde = com.CommandParameters[9] != 0;
				down = (params_length > 10) ? com.CommandParameters[10] != 0 : false;
				left = (params_length > 11) ? com.CommandParameters[11] != 0 : false;
				right = (params_length > 12) ? com.CommandParameters[12] != 0 : false;
				up = (params_length > 13) ? com.CommandParameters[13] != 0 : false;
			}
			if (down && CheckKey(wait_for_key, GameButton.Down))
				direction = 1;
			if (left && CheckKey(wait_for_key, GameButton.Left))
				direction = 2;
			if (right && CheckKey(wait_for_key, GameButton.Right))
				direction = 3;
			if (up && CheckKey(wait_for_key, GameButton.Up))
				direction = 4;
			if (action && CheckKey(wait_for_key, GameButton.Action))
				direction = 5;
			if (cancel && CheckKey(wait_for_key, GameButton.Cancel))
				direction = 6;
			if (tilde && CheckKey(wait_for_key, GameButton.Crawl))
				direction = 7;
			if (var_id > 0)
				MainData.SetVariable(var_id, direction);
			if (!wait_for_key)
				return true;
			button_timer++;
			if (direction == 0)
				return false;
			// The wait length is stored as button_timer / 600, truncated. 1200 waited calls store
			// 2.
			if (key_timer)
				MainData.SetVariable(key_var_id, (int)(button_timer / 600f));
			button_timer = 0;
			return true;
		}

		protected bool CommandChangeEncounterRate(Assets.Scripts.Data.EventCommand com)
		{
			return true;
		}

		protected bool CommandTileSubstitution(Data.EventCommand command)
		{
			return true;
		}

		protected bool CommandTeleportTargets(Assets.Scripts.Data.EventCommand com)
		{
			return true;
		}

		protected bool CommandChangeTeleportAccess(Assets.Scripts.Data.EventCommand com)
		{
			return true;
		}

		protected bool CommandEscapeTarget(Assets.Scripts.Data.EventCommand com)
		{
			return true;
		}

		protected bool CommandChangeEscapeAccess(Assets.Scripts.Data.EventCommand com)
		{
			Logging.LogWarning("Changing escape not supported!  The call came from event ID: " + event_id);
			return true;
		}

		protected bool CommandChangeSaveAccess(Assets.Scripts.Data.EventCommand com)
		{
			return true;
		}

		protected bool CommandChangeMainMenuAccess(Assets.Scripts.Data.EventCommand com)
		{
			return true;
		}
			
		/// <summary>
		/// Evaluates one condition selected by CommandParameters[0]. Types that are not handled are
		/// treated as false. On false, execution skips to the next 22010 or 22011 entry at this
		/// indent, and Update's index++ moves past it.
		/// </summary>
		protected bool CommandConditionalBranch(Assets.Scripts.Data.EventCommand com)
		{
			bool conditionMet = false;
			switch (com.CommandParameters[0])
			{
				case 0:
					// Met when the switch is on and CommandParameters[2] is 0, or when it is off
					// and CommandParameters[2] is nonzero.
					conditionMet = MainData.GetSwitch(com.CommandParameters[1]) == (com.CommandParameters[2] == 0);
					break;
				case 1:
					int i = MainData.GetVariable(com.CommandParameters[1]);
					int i2;
					if (com.CommandParameters[2] == 0)
						i2 = com.CommandParameters[3];
					else
						i2 = MainData.GetVariable(com.CommandParameters[3]);
					switch (com.CommandParameters[4])
					{
						case 0:
							conditionMet = (i == i2);
							break;
						case 1:
							conditionMet = (i >= i2);
							break;
						case 2:
							conditionMet = (i <= i2);
							break;
						case 3:
							conditionMet = (i > i2);
							break;
						case 4:
							conditionMet = (i < i2);
							break;
						case 5:
							conditionMet = (i != i2);
							break;
					}
					break;
				case 2:
					break;
				case 3:
					if (com.CommandParameters[2] == 0)
						conditionMet = MainData.PlayerData.Gold >= com.CommandParameters[1];
					else
						conditionMet = MainData.PlayerData.Gold <= com.CommandParameters[1];
					break;
				case 4:
					// Equipped and carried counts are added together, so an item held in either
					// place satisfies the owned test.
					if (com.CommandParameters[2] == 0)
						conditionMet = (MainData.PlayerData.TotalOfItemEquipped(com.CommandParameters[1]) + MainData.PlayerData.TotalOfItem(com.CommandParameters[1])) > 0;
					else
						conditionMet = (MainData.PlayerData.TotalOfItemEquipped(com.CommandParameters[1]) + MainData.PlayerData.TotalOfItem(com.CommandParameters[1])) == 0;
					break;
				case 5:
					int actorId = com.CommandParameters[1];
					GameActor actor = MainData.PlayerData.GetActor(actorId);
					switch (com.CommandParameters[2])
					{
						case 0:
							conditionMet = MainData.PlayerData.IsActorInParty(actorId);
							break;
						case 1:
							conditionMet = (actor.Name == com.CommandText);
							break;
						case 2:
							conditionMet = (actor.Level >= com.CommandParameters[3]);
							break;
						case 3:
							conditionMet = (actor.Hp >= com.CommandParameters[3]);
							break;
						case 5:
							conditionMet = (actor.Weapon != null && actor.Weapon.Id == com.CommandParameters[3])
							|| (actor.Shield != null && actor.Shield.Id == com.CommandParameters[3])
							|| (actor.Helmet != null && actor.Helmet.Id == com.CommandParameters[3])
							|| (actor.Armor != null && actor.Armor.Id == com.CommandParameters[3])
							|| (actor.Accessory != null && actor.Accessory.Id == com.CommandParameters[3]);
							break;
						case 6:
							conditionMet = false;
							break;
					}
					break;
				case 6:
					GameCharacter character = GetCharacter(com.CommandParameters[1]);
					if (character != null)
						conditionMet = character.SpriteDirection == com.CommandParameters[2];
					break;
				case 7:
					conditionMet = false;
					break;
				case 8:
					conditionMet = triggered_by_decision_key;
					break;
				case 9:
					conditionMet = false;
					break;
			}
			if (conditionMet)
				return true;
			return SkipTo(22010, 22011);
		}

		/// <summary>
		/// Jumps to the first 12110 entry whose first parameter equals the label. Update's index++
		/// resumes after it, and when no label matches, execution simply continues.
		/// </summary>
		protected bool CommandJumpToLabel(Assets.Scripts.Data.EventCommand com)
		{
			int labelName = com.CommandParameters[0];
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].CommandCode == 12110 && list[i].CommandParameters[0] == labelName)
				{
					index = i;
					break;
				}
			}
			return true;
		}

		/// <summary>
		/// Searches forward for the 22210 entry at any indent shallower than this command. If none
		/// is found, index is moved to the end of the list.
		/// </summary>
		protected bool CommandBreakLoop(Assets.Scripts.Data.EventCommand com)
		{
			return SkipTo(22210, 22210, 0, com.IndentLevel-1, true);
		}

		/// <summary>
		/// Walks back to the 12210 entry at this indent, and Update's index++ then re-enters the
		/// loop body. Meeting a shallower entry first returns false and leaves index unchanged.
		/// </summary>
		protected bool CommandEndLoop(Assets.Scripts.Data.EventCommand com)
		{
			int pos = com.IndentLevel;
			for (int i = index; i >= 0; --i)
			{
				if (list[i].IndentLevel <= pos)
				{
					if (list[i].IndentLevel < pos)
						return false;
					else if (list[i].CommandCode == 12210)
					{
						index = i;
						break;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Deactivates the running event, or the event looked up by event_id in the current scene.
		/// </summary>
		protected bool CommandEraseEvent(Assets.Scripts.Data.EventCommand com)
		{
			if (event_id == 0)
				return true;
			GameEvent ev;
			if (GameEventRunning != null)
				ev = GameEventRunning;
			else
				ev = (GameScene.CurrentSceneType == GameSceneType.Battle) ? BattleScene.Instance.BattleMap.GetEvent(event_id) : GameMap.Instance.GetEvent(event_id);
			if (ev != null)
			{
				ev.SetActive(false);
				// A non-main interpreter advances past this command itself and then stops for this
				// Update, because a false result skips Update's index++.
				if (!IsMainInterpreter)
				{
					index++;
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Runs the called event in a new child, which Update serves on its next loop pass. While a
		/// child exists this command keeps returning false.
		/// </summary>
		protected bool CommandCallEvent(Assets.Scripts.Data.EventCommand com)
		{
			if (child_interpreter != null)
				return false;
			clear_child = false;
			// The child inherits IsMainInterpreter, so message and menu waiting behave as in the
			// parent, and its depth is one deeper.
			child_interpreter = new GameInterpreter(_screen, depth + 1, IsMainInterpreter);
			switch (com.CommandParameters[0])
			{
				case 0:
					int common_id = com.CommandParameters[1];
					for (int i = 0; i < GameMap.Instance.CommonEvents.Count; ++i)
					{
						if (GameMap.Instance.CommonEvents[i].Id == common_id)
						{
							child_interpreter.Setup(GameMap.Instance.CommonEvents[i], event_id);
							break;
						}
					}
					break;
				case 1:
				case 2:
					int characterId;
					int page_index;
					if (com.CommandParameters[0] == 1)
					{
						characterId = com.CommandParameters[1];
						// Page numbers in the command start at 1, while GetPage takes a zero-based
						// index.
						page_index = (com.CommandParameters[2] - 1);
					}
					else
					{
						characterId = MainData.GetVariable(com.CommandParameters[1]);
						page_index = (MainData.GetVariable(com.CommandParameters[2]) - 1);
					}
					GameEvent ev = GetCharacter(characterId) as GameEvent;
					if (ev != null)
					{
						Assets.Scripts.Data.EventPage page = ev.GetPage(page_index);
						if (page != null)
						{
							child_interpreter.Setup(page.EventCommands, ev.Id, GameMap.Instance.MapId, false);
							child_interpreter.event_info.x = ev.X;
							child_interpreter.event_info.y = ev.Y;
							child_interpreter.event_info.page = page;
						}
					}
					break;
				default:
					return false;
			}
			// If no event or page was found, the child keeps an empty list. Update then sees it is
			// not running and drops it on the same pass.
			return true;
		}

		/// <summary>
		/// Moving index past the end marks the run as finished, and the pending reset keeps the
		/// loop from doing more.
		/// </summary>
		protected bool CommandReturnToTitleScreen(Assets.Scripts.Data.EventCommand command)
		{
			GameTemp.ResetPending = true;
			index = (list.Count + 1);
			return false;
		}

		protected bool CommandChangeClass(Assets.Scripts.Data.EventCommand com)
		{
			return true;
		}

		protected bool CommandChangeBattleCommands(Assets.Scripts.Data.EventCommand com)
		{
			return true;
		}

		/// <summary>
		/// Quits the application only when the platform settings include the quit option.
		/// </summary>
		protected bool CommandExitGame(Assets.Scripts.Data.EventCommand command)
		{
			if (PlatformSettings.IncludeTitleScreenQuitOption)
				Application.Quit();
			return true;
		}

		protected bool CommandToggleFullscreen(Assets.Scripts.Data.EventCommand command)
		{
			throw new Exception();
		}

		/// <summary>
		/// Used after a queued menu closes: it removes itself and skips the command that opened the
		/// menu.
		/// </summary>
		protected virtual bool DefaultContinuation(Assets.Scripts.Data.EventCommand command)
		{
			continuation = null;
			index++;
			return true;
		}

		protected bool CommandEnemyEncounter(Assets.Scripts.Data.EventCommand com)
		{
			Logging.LogWarning("Battle command not supported!  The call came from event ID: " + event_id);
			return true;
		}

		protected bool CommandOpenShop(Assets.Scripts.Data.EventCommand com)
		{
			Logging.LogWarning("Calling the shop via this command is no longer supported.  Please use the new custom command: /vendor [buy/sell] [ID].  The call came from event ID: " + event_id);
			return true;
		}

		protected bool CommandShowInn(Assets.Scripts.Data.EventCommand com)
		{
			return true;
		}

		protected bool CommandEnterHeroName(Assets.Scripts.Data.EventCommand com)
		{
			return true;
		}

		/// <summary>
		/// The three parameters are variable ids that hold the map id, x and y. The player keeps
		/// its current facing.
		/// </summary>
		protected bool CommandRecallToLocation(Assets.Scripts.Data.EventCommand com)
		{
			return TeleportPlayer(MainData.GetVariable(com.CommandParameters[0]), MainData.GetVariable(com.CommandParameters[1]), MainData.GetVariable(com.CommandParameters[2]), (Direction)MainData.GamePlayer.Direction);
		}

		protected bool CommandTransferPlayer(Assets.Scripts.Data.EventCommand com)
		{
			// A facing parameter above 0 is stored one higher than the direction value. 0 or a
			// missing parameter keeps the player's current direction.
			int direction = (com.CommandParameters.Length > 3 && com.CommandParameters[3] > 0) ? com.CommandParameters[3] - 1 : MainData.GamePlayer.Direction;
			return TeleportPlayer(com.CommandParameters[0], com.CommandParameters[1], com.CommandParameters[2], (Direction)direction);
		}

		/// <summary>
		/// Takes several Update calls. Unless transitions are instant, the first call starts a
		/// fade-out and returns false, later calls wait while the transition runs, and the teleport
		/// happens once the screen is hidden. A fade-in follows only when this method started the
		/// fade-out.
		/// </summary>
		private bool TeleportPlayer(int mapId, int x, int y, Direction direction)
		{
			SceneMap.Instance.PlayerTeleporting = true;
			if (!TransitionManager.InstantTransitions)
			{
				if (TransitionManager.IsTransitioning)
					return false;
				else if (!TransitionManager.ScreenInvisible && !TransitionManager.ScreenErased && !TransitionManager.IsErasingScreen)
				{
					TransitionManager.FadeOut(null, 0.3f, false);
					_fadeInAfterTeleport = true;
					return false;
				}
			}

			if (_autosaveOnTeleport)
			{
				// While the autosave runs, this interpreter shows an empty list, so IsRunning is
				// false and GetSaveData returns nothing. The list and position are restored
				// afterward.
				int indexToStoreAutosave = index;
				var commandsToStoreAutosave = list.ToArray();
				index = 0;
				list.Clear();
				SceneMap.Instance.Autosave(_autosavePlayerPosition, false);
				list = commandsToStoreAutosave.ToList();
				index = indexToStoreAutosave;
				_autosaveOnTeleport = false;
				_autosavePlayerPosition = null;
			}

			LoadingMapId = mapId;
			SceneMap.Instance.TeleportPlayer(mapId, x, y, direction);
			if (_fadeInAfterTeleport)
			{
				_fadeInAfterTeleport = false;
				TransitionManager.FadeIn(null, 0.3f, false);
			}

			// The main interpreter moves past this command and stops for this Update. Other
			// interpreters return true and let Update advance normally.
			if (IsMainInterpreter)
			{
				index++;
				return false;
			}
			else
				return true;
		}

		protected bool CommandEnterExitVehicle(Assets.Scripts.Data.EventCommand command)
		{
			return true;
		}

		/// <summary>
		/// Mode 0 stops centering the screen on the player and mode 1 turns centering back on. Mode
		/// 2 pans in a direction and mode 3 pans back to the origin; both can make Update wait
		/// through _waitingForPan.
		/// </summary>
		protected bool CommandPanScreen(Assets.Scripts.Data.EventCommand com)
		{
			int mode = com.CommandParameters[0];
			switch (mode)
			{
				case 0:
					_screen.DontCenterScreenOnPlayer = true;
					break;
				case 1:
					_screen.DontCenterScreenOnPlayer = false;
					break;
				case 2:
					PanDirection direction = (PanDirection)com.CommandParameters[1];
					int distance = com.CommandParameters[2];
					int duration = com.CommandParameters[3];
					_waitingForPan = com.CommandParameters[4] != 0;
					// Left and up give negative offsets, while right and down give positive ones.
					_screen.PanScreen(direction == PanDirection.PanLeft ? -distance : direction == PanDirection.PanRight ? distance : 0, direction == PanDirection.PanDown ? distance : direction == PanDirection.PanUp ? -distance : 0, duration);
					break;
				case 3:
					_waitingForPan = com.CommandParameters[4] != 0;
					int returnDuration = com.CommandParameters[3];
					_screen.ReturnPanToOrigin(returnDuration);
					break;
			}
			return true;
		}

		/// <summary>
		/// On the map, a wait request returns false. Later calls enter the branch below and return
		/// true once no battle animation is waiting.
		/// </summary>
		protected bool CommandShowAnimation(Assets.Scripts.Data.EventCommand com)
		{
			if (_waitingForAnimationToComplete)
			{
				_waitingForAnimationToComplete = GameMap.Instance.IsBattleAnimationWaiting();
				return !_waitingForAnimationToComplete;
			}
			int animationId = com.CommandParameters[0];
			int character_id = com.CommandParameters[1];
			// If true, the animation will be shown by the player instead of any event
			bool focusPlayer = (com.CommandParameters[3]) > 0 ? true : false;
			if (character_id == 10005)
				character_id = event_id;
			if (GameScene.CurrentSceneType == GameSceneType.Battle)
			{
				// Battle animation
				int battlefield_x = 0;
				int battlefield_y = 0;
				Assets.Scripts.Data.Animation anim = Database.Animations.FirstOrDefault(x => x.Id == animationId);
				IColorable overrideRenderColor = null;
				if (focusPlayer)
				{
					battlefield_x = 160;
					battlefield_y = 120;
				}
				else
				{
					GameEvent ev = BattleScene.Instance.BattleMap.GetEvent(character_id);
					// The x position is centered on the event's tile. For example, a tile x of 10
					// with small cells gives 160 - 48 = 112.
					battlefield_x = ev.X * 16 - (anim.HasLargeCellSize ? 218 : 96) / 2;
					battlefield_y = ev.Y * 16;
				}
				BattleScene.Instance.RunAnimation(new BattleAnimation(_screen, anim, battlefield_x, battlefield_y, 27700, null, 0, 0, new IColorable[] { overrideRenderColor }, 0, false, false));
			}
			else
			{
				// Map animation
				_waitingForAnimationToComplete = com.CommandParameters[2] > 0;
				GameMap.Instance.ShowAnimation(animationId, character_id, focusPlayer);
			}
			return !_waitingForAnimationToComplete;
		}

		/// <summary>
		/// Color parameters run from 0 to 31, so 31 gives full intensity. The wait reuses SetupWait
		/// with the flash time.
		/// </summary>
		protected bool CommandFlashSprite(Assets.Scripts.Data.EventCommand com)
		{
			int target = com.CommandParameters[0];
			Color color = new Color(com.CommandParameters[1] / 31f, com.CommandParameters[2] / 31f, com.CommandParameters[3] / 31f, 1f);
			int time = com.CommandParameters[5];
			bool wait = com.CommandParameters[6] > 0;
			GameCharacter evChar = GetCharacter(target);
			if (evChar != null)
			{
				evChar.Flash(color, time);
				if (wait)
					SetupWait(time);
			}
			return true;
		}

		/// <summary>
		/// Returns false while any move is pending, so Update retries this command until all
		/// movement has finished.
		/// </summary>
		protected bool CommandWaitForAllMovement(Assets.Scripts.Data.EventCommand command)
		{
			return !GameMap.Instance.IsAnyMovePending();
		}

		protected bool CommandHaltAllMovement(Assets.Scripts.Data.EventCommand command)
		{
			GameMap.Instance.RemoveAllPendingMoves();
			return true;
		}

		/// <summary>
		/// Queues the party menu and returns false. Update then stops while a menu is queued, and
		/// DefaultContinuation advances past this command afterward.
		/// </summary>
		protected bool CommandOpenMainMenu(Data.EventCommand command)
		{
			GameTemp.QueuedPartyMenu = true;
			SetContinuation(DefaultContinuation);
			return false;
		}

		protected bool CommandToggleAtbMode(Assets.Scripts.Data.EventCommand command)
		{
			return true;
		}
	}
}
