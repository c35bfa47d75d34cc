/*
 * Runs a streaming-chat poll without a timer in which each incoming vote spawns a random tavern
 * NPC, up to three in total, and shows it in an on-screen tavern panel. TavernNpcPoll keeps the
 * list of spawned types and fills the panel slot whose index matches each list position.
 * TavernPollDisplay creates a tavern icon sprite with a column of three NPC displays below it, and
 * its Dispose destroys them.
 */
using Assets.Scripts;
using Assets.Scripts.Events;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Libraries.Streaming.Polls
{
    public class TavernNpcPoll : StreamingPoll
    {
        private const int MAX_NPCS = 3;

        private List<SpawnableTavernNpcType> _spawnedNpcs;
        private TavernPollDisplay _pollDisplay;

        public override string[] Commands => new string[] { "!drink", "!tavern", "!inn", "!npc" };
        protected override bool HasPollTimer => false;

        public TavernNpcPoll()
        {
            _spawnedNpcs = new List<SpawnableTavernNpcType>();
            // Arguments are the panel's x, y and z position followed by its NPC count.
            _pollDisplay = new TavernPollDisplay(303, 2, 32521, 3);
        }

        public void VisitTavern()
        {
            // Only hides the poll UI; spawned NPCs stay in the list.
            ShowUI = false;
        }

        protected override void UpdateVotes(List<StreamingPollEntry> newVotes)
        {
            base.UpdateVotes(newVotes);
            // The base class records the votes first; spawning then stops when all three slots are
            // full or there are no new votes.
            if (_spawnedNpcs.Count >= MAX_NPCS || newVotes == null || newVotes.Count == 0)
            {
                return;
            }

            for (int i = 0; i < newVotes.Count; i++)
            {
                // The integer form of Random.Range excludes its upper bound, so this picks from 1
                // to one less than the member count and never casts 0. With four enum members it
                // yields 1, 2 or 3.
                SpawnableTavernNpcType npcType = (SpawnableTavernNpcType)UnityEngine.Random.Range(1, Enum.GetValues(typeof(SpawnableTavernNpcType)).Length);
                _spawnedNpcs.Add(npcType);
                // Slot index equals list index, so the first spawn fills slot 0.
                _pollDisplay.Npcs[_spawnedNpcs.Count - 1].SetNpc(npcType);

                // Votes left in the batch after the cap is reached spawn nothing.
                if (_spawnedNpcs.Count >= MAX_NPCS)
                {
                    break;
                }
            }
        }
    }

    public class TavernPollDisplay
    {
        public TavernNpcDisplay[] Npcs { get; private set; }

        private GameObject _tavernIcon;

        public TavernPollDisplay(int x, int y, int z, int maxNpcs)
        {
            Texture2D texture = ResourceUtility.LoadTexture("Icons/Twitch", "TavernIcon");
            _tavernIcon = SpriteUtility.CreateSprite(x, y, texture, default(Rect?), z);
            // NPC rows start 12 units below the icon and are spaced 10 apart. Starting at y=2, the
            // rows sit at 14, 24 and 34.
            y += 12;

            Npcs = new TavernNpcDisplay[3];
            for (int i = 0; i < Npcs.Length; i++)
            {
                Npcs[i] = new TavernNpcDisplay(x, y, z);
                y += 10;
            }
        }

        public void Dispose()
        {
            UnityEngine.Object.Destroy(_tavernIcon);
            for (int i = 0; i < Npcs.Length; i++)
            {
                Npcs[i].Dispose();
            }
        }
    }
}
