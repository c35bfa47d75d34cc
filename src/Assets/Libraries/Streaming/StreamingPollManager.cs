/*
 * Schedules and drives streaming chat polls. Update runs each frame while polling is active: it
 * pulls new chat votes from the service and feeds them to every active poll. When a poll finishes,
 * Update unregisters its commands and starts a random 120 to 240 second wait. Finished polls that
 * still show UI move to an inactive list and keep updating with no votes until they hide it. When
 * no poll is active and the wait is over, a new binary selection poll begins.
 */
using System;
using System.Collections.Generic;
using Assets.Libraries.Streaming.Polls;
using Assets.Scripts;
using Random = UnityEngine.Random;

namespace Assets.Libraries.Streaming
{
	public class StreamingPollManager
	{
		private const float INITIAL_TIME_BEFORE_POLLING = 5.0f;
		private const float MIN_TIME_BETWEEN_POLLS = 120.0f;
		private const float MAX_TIME_BETWEEN_POLLS = 240.0f;

		private readonly List<StreamingPoll> _activePolls;
		private readonly List<StreamingPoll> _inactivePolls;
		private readonly IStreamingService _streamingService;

		private bool _pollingActive;
		private float _timeUntilNextPoll;

		public StreamingPollManager(IStreamingService streamingService)
		{
			_activePolls = new List<StreamingPoll>();
			_inactivePolls = new List<StreamingPoll>();
			_streamingService = streamingService;
		}

		public void ActivatePolling()
		{
			// Polling starts only while connected. A second call while active keeps the current
			// countdown, and the first poll comes 5 seconds after activation.
			if (!_streamingService.IsConnected)
			{
				return;
			}

			if (_pollingActive)
			{
				return;
			}

			_pollingActive = true;
			_timeUntilNextPoll = INITIAL_TIME_BEFORE_POLLING;
		}

		public void ClearAllPolls()
		{
			_activePolls.ForEach(x => x.Dispose());
			_inactivePolls.ForEach(x => x.Dispose());

			_activePolls.Clear();
			_inactivePolls.Clear();
		}

		public void DeactivatePolling()
		{
			ClearAllPolls();

			_pollingActive = false;
		}

		private void BeginPoll(StreamingPollType pollType)
		{
			StreamingPoll newPoll = null;

			switch (pollType)
			{
				case StreamingPollType.Tavern:
					newPoll = new TavernNpcPoll();
					break;
				case StreamingPollType.BinarySelection:
					newPoll = new BinarySelectionPoll();
					break;
			}

			if (newPoll == null)
			{
				return;
			}

			_activePolls.Add(newPoll);
			_streamingService.RegisterCommands(newPoll.Commands);
		}

		private void EndPoll()
		{
			// The float overload returns a value anywhere from 120 to 240 seconds.
			_timeUntilNextPoll = Random.Range(MIN_TIME_BETWEEN_POLLS, MAX_TIME_BETWEEN_POLLS);
		}

		public void Update()
		{
			if (!_pollingActive)
			{
				return;
			}

			var newVotes = _streamingService.GetChatMessages();

			for (int i = 0; i < _activePolls.Count; i++)
			{
				_activePolls[i].Update(newVotes);

				if (_activePolls[i].PollingFinished)
				{
					_streamingService.UnregisterCommands(_activePolls[i].Commands);
					EndPoll();
		
					if (_activePolls[i].ShowUI)
					{
						_inactivePolls.Add(_activePolls[i]);
					}
					else
					{
						_activePolls[i].Dispose();
					}
				}
			}

			if (_activePolls.Count == 0)
			{
				// While a loaded map has streaming polls turned off, the countdown pauses instead
				// of running.
				if (GameMap.Instance != null && !GameMap.Instance.MapSettings.TwitchEnabled)
				{
					return;
				}

				if (_timeUntilNextPoll > 0.0f)
				{
					_timeUntilNextPoll -= GameTime.DeltaTime;
					return;
				}

				BeginPoll(StreamingPollType.BinarySelection);
			}

			for (int i = 0; i < _inactivePolls.Count; i++)
			{
				_inactivePolls[i].Update(new StreamingPollEntry[0]);

				if (!_inactivePolls[i].ShowUI)
				{
					_inactivePolls[i].Dispose();
				}
			}

			// Removal waits until here so the index loops above do not skip entries.
			_activePolls.RemoveAll(x => x.PollingFinished);
			_inactivePolls.RemoveAll(x => !x.ShowUI);
		}

		public void Dispose()
		{
			_pollingActive = false;

			_activePolls.ForEach(x => x.Dispose());
			_inactivePolls.ForEach(x => x.Dispose());
		}
	}
}
