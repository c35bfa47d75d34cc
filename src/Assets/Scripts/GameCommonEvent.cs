/*
 * Wraps one database common event with its own run state. Autorun events are fed through the map's
 * main interpreter in Update. Parallel and forced one-shot runs go through a private interpreter
 * that UpdateParallel ticks. Refresh starts or stops parallel running from the event's switch.
 * BeginRunning and StopRunning keep GameMap's registry of running common events in step with
 * _runningParallelProcess. Save data round-trips through the private interpreter, so a save taken
 * with no interpreter yields an empty array.
 */
using System.Linq;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Save;
using Assets.Scripts.Models;

namespace Assets.Scripts
{
    public class GameCommonEvent
    {
        public int Id { get; private set; }
        
        /// <summary>
        /// Private interpreter for parallel and forced runs. It is created lazily, and
        /// UpdateParallel sets it back to null after a forced run finishes.
        /// </summary>
        private GameInterpreter _interpreter;

        public bool InterpreterRunning => _interpreter is { IsRunning: true };

        /// <summary>
        /// True while this event is registered with GameMap as running. BeginRunning and
        /// StopRunning are the only places that change it.
        /// </summary>
        private bool _runningParallelProcess;
        /// <summary>
        /// Set by Run so that exactly one pass completes. While it is set, Refresh ignores switch
        /// changes, and UpdateParallel tears everything down once the interpreter goes idle.
        /// </summary>
        private bool _forceRunForOneLoop;
        private bool _loadedFromSave;

        public readonly string Name;
        public readonly bool SwitchFlag;
        public readonly int SwitchId;
        public readonly Trigger Trigger;
        public readonly EventCommand[] List;

        public GameCommonEvent(CommonEvent commonEvent)
        {
            Id = commonEvent.Id;
            Name = commonEvent.Name;
            SwitchFlag = commonEvent.HasSwitch;
            SwitchId = commonEvent.SwitchId;
            Trigger = commonEvent.Trigger;
            List = commonEvent.EventCommands;
        }

        public RunningEventSaveData[] GetSaveData()
        {
            return _interpreter != null ? _interpreter.GetSaveData() : new RunningEventSaveData[0];
        }

        public void SetSaveData(RunningEventSaveData[] data)
        {
            // Always set, so the check below runs even when the saved data is empty, as long as an
            // interpreter already exists.
            _loadedFromSave = true;
            
            if (data.Length > 0)
            {
                _interpreter = new GameInterpreter(GameScreen.Instance, 0, false);
                _interpreter.SetupFromSave(data, GameMap.Instance.MapId, listIndex: 0);
            }
            // The pattern binds first, so this reads (finished or idle interpreter) &&
            // _loadedFromSave. A restored interpreter that is no longer mid-run gets the current
            // database command list instead of the saved one. A null interpreter matches neither
            // pattern and is skipped.
            if (_interpreter is {DoneExecuting: true} or {IsRunning: false} && _loadedFromSave)
            {
                // First throws if no database common event has this Id.
                var list = Database.CommonEvents.First(x => x.Id == Id).EventCommands;
                _interpreter.UpdateCommandList(list);
                _loadedFromSave = false;
            }
            
            Refresh();
        }

        public void Run()
        {
            // A running parallel process already owns the interpreter, so a forced run is ignored
            // rather than interrupting it.
            if (_runningParallelProcess)
                return;

            if (_interpreter == null)
                _interpreter = new GameInterpreter(GameScreen.Instance, 0, false);

            BeginRunning();
            // Set after BeginRunning so UpdateParallel later sees both flags and ends the run
            // after a single pass.
            _forceRunForOneLoop = true;
            _interpreter.Setup(this);
        }

        public void Refresh()
        {
            if (_forceRunForOneLoop)
                return;

            if (Trigger == Trigger.ParallelProcess)
            {
                // A common event without a switch condition always runs. With one, it runs only
                // while that switch is on.
                if (!SwitchFlag || MainData.GetSwitch(SwitchId))
                {
                    if (!_runningParallelProcess)
                    {
                        if (_interpreter == null)
                            _interpreter = new GameInterpreter(GameScreen.Instance, 0, false);

                        BeginRunning();
                    }
                }
                else
                {
                    if (_runningParallelProcess)
                        StopRunning();
                }
            }
        }

        public void Update()
        {
            if (Trigger != Trigger.Autorun)
                return;
            
            // Up to 100 passes in one call. An autorun that finishes within a single interpreter
            // update can repeat immediately, and the loop leaves as soon as the switch is off or
            // the main interpreter is still busy.
            for (var i = 0; i < 100; i++)
            {
                if ((SwitchFlag && !MainData.GetSwitch(SwitchId)) || GameMap.Instance.Interpreter.IsRunning)
                {
                    break;

                }
                GameMap.Instance.Interpreter.Setup(this);
                GameMap.Instance.Interpreter.Update();
            }
        }

        private void BeginRunning()
        {
            // Unregisters first when already running, so a repeated BeginRunning does not register
            // this event twice.
            if (_runningParallelProcess)
            {
                if (GameMap.Instance != null)
                    GameMap.Instance.UnregisterCommonEventRunning(this);
            }

            _runningParallelProcess = true;
            
            if (GameMap.Instance != null)
                GameMap.Instance.RegisterCommonEventRunning(this);
        }

        private void StopRunning()
        {
            _runningParallelProcess = false;
            
            if (GameMap.Instance != null)
                GameMap.Instance.UnregisterCommonEventRunning(this);
        }

        public void UpdateParallel()
        {
            if (_interpreter != null && _runningParallelProcess)
            {
                if (!_interpreter.IsRunning)
                {
                    // The forced pass is done. The event is unregistered, the interpreter is
                    // dropped and the flag is cleared before Refresh, so Refresh can resume a
                    // parallel trigger from the current switch state.
                    if(_forceRunForOneLoop)
                    {
                        StopRunning();
                        _forceRunForOneLoop = false;
                        _interpreter = null;
                        Refresh();
                        return;
                    }
                    
                    // A parallel process loops: once the interpreter goes idle it is set up again
                    // from the first command.
                    _interpreter.Setup(this);
                }
                _interpreter.Update();
            }
        }
    }
}
