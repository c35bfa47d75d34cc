/*
 * Base for chat polls. Update filters incoming votes so each username counts once per poll, passes
 * that frame's accepted votes to the subclass hook UpdateVotes, and then runs an optional
 * countdown that calls FinishPolling at zero. The manager reads PollingFinished and ShowUI to
 * decide when to retire and dispose a poll.
 */
using System.Collections.Generic;
using Assets.Scripts;
using UnityEngine;

namespace Assets.Libraries.Streaming.Polls
{
	public abstract class StreamingPoll
	{
		private float _secondsRemaining;
		private List<StreamingPollEntry> _newVotes;

		public abstract string[] Commands { get; }

		protected abstract bool HasPollTimer { get; }
		protected virtual int PollDuration { get { return 0; } }

		public int SecondsRemaining { get { return Mathf.CeilToInt(_secondsRemaining); } }

		public bool PollingFinished { get; protected set; }
		protected List<StreamingPollEntry> Votes { get; private set; }
		public bool ShowUI { get; protected set; }
		protected GameObject PollingUI { get; set; }

		protected StreamingPoll()
		{
			_newVotes = new List<StreamingPollEntry>();
			Votes = new List<StreamingPollEntry>();
			ShowUI = true;

			// PollDuration is virtual, so a subclass override applies here; polls without a timer
			// keep the default of 0.
			_secondsRemaining = PollDuration;
		}

		protected virtual void UpdateVotes(List<StreamingPollEntry> newVotes)
		{
		}

		public void Update(StreamingPollEntry[] newVotes)
		{
			for (int i = 0; i < newVotes.Length; i++)
			{
				var uniqueVote = true;

				for (int k = 0; k < Votes.Count; k++)
				{
					// Votes grows inside this loop, so a second vote from the same user in the
					// same batch is rejected as well.
					if (newVotes[i].Username == Votes[k].Username)
					{
						uniqueVote = false;
						break;
					}
				}

				if (uniqueVote)
				{
					var newEntry = new StreamingPollEntry(newVotes[i].Username, newVotes[i].Vote);
					_newVotes.Add(newEntry);
					Votes.Add(newEntry);
				}
			}

			UpdateVotes(_newVotes);
			// _newVotes is reused every frame, so subclasses must not keep the list passed to
			// UpdateVotes.
			_newVotes.Clear();

			if (HasPollTimer)
			{
				_secondsRemaining -= GameTime.DeltaTime;

				if (_secondsRemaining <= 0.0f)
				{
					FinishPolling();
				}
			}
		}

		protected virtual void FinishPolling()
		{
			PollingFinished = true;
		}

		public virtual void Dispose()
		{
			if (PollingUI != null)
			{
				UnityEngine.Object.Destroy(PollingUI);
			}
		}
	}
}
