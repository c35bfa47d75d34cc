/*
 * Shows one party member's row in the victory window: a portrait, a level label, an experience bar
 * for the current level, the experience gained, and a Level Up label revealed by DoLevelUp. Update
 * must be called each frame to advance the bar.
 */
using UnityEngine;
using Assets.Scripts.Battle;
using Assets.Scripts.Graphics;
using Assets.Scripts.UI.Controls.HudBars;
using System;
using Assets.Scripts.Audio;

namespace Assets.Scripts.UI.Controls.Battle
{
    public class VictoryWindowPlayerCharacterLevelDisplay
    {
        private GameObject _playerIcon;

        private TextBlock _levelLabel;

        private TextBlock _expGained;

        private IHudBar _experienceBar;

        private bool _levelUpShowing = false;

        private TextBlock _levelUp;

        public GameActor Actor { get; private set; }


        /// <summary>
        /// The Level Up label appears only after DoLevelUp has run.
        /// </summary>
        public bool Visible
        {
            get { return _playerIcon.activeSelf; }

            set
            {
                _playerIcon.SetActive(value);
                _levelLabel.Visible = value;
                _experienceBar.Visible = value;
                _levelUp.Visible = value && _levelUpShowing;
                _expGained.Visible = value;
            }
        }

        public VictoryWindowPlayerCharacterLevelDisplay(int x, int y, int z, GameActor actor, int expGained)
        {
            Actor = actor;

            _playerIcon = SpriteUtility.CreateSprite(x, y, z, PlayerIconFactory.GetTurnWindowIcon(actor.Name));
            // The text and the bar start 16 units to the right of the portrait.
            x += 16;

            _levelLabel = new TextBlock(x + 6, y, z + 1, string.Empty);
            _levelLabel.SetText("Level {0}", actor.Level.ToString());

            // The x callback right-aligns the label, so its text ends 110 units past the bar's
            // left edge, at the bar's right end.
            _levelUp = new TextBlock(s => x + 110 - GameFont.MeasureStringWidth(s), y, z + 1, "Level Up!", GameFont.GetColor(SystemColor.ColorHeal));

            y += 9;
            // The two callbacks give the experience earned within the current level and the span
            // of that level. For example, a level start of 100, a next-level value of 250 and
            // experience of 175 give 75 of 150, so the bar is half full.
            _experienceBar = new ShortHudBar<GameActor>(actor, x, y, z, 110, a => a.Experience - a.CurrentLevelStartExperience, a => a.NextLevelExperience - a.CurrentLevelStartExperience, new Color(0.34f, 0.89f, 1f, 1f), false, "ShortBar");

            y += 9;
            _expGained = new TextBlock(x + 6, y, z + 1, string.Empty, GameFont.GetColor(SystemColor.ColorHeal));
            _expGained.SetText("+{0} Experience", expGained.ToString());

            _levelUp.Visible = false;

        }

        /// <summary>
        /// Reads Actor.Level again, so the actor must already have gained the level before this
        /// call.
        /// </summary>
        public void DoLevelUp()
        {
            _levelUpShowing = true;
            _levelLabel.SetText("Level {0}", Actor.Level.ToString());

            AudioInterface.PlaySound("Flash2", volume: 70);

            _levelUp.Visible = true;
        }

        public void Update()
        {
            _experienceBar.Update();
        }

        /// <summary>
        /// Destroys the portrait and disposes each text block and the bar. The display must not be
        /// used afterwards.
        /// </summary>
        public void Dispose()
        {
            UnityEngine.Object.Destroy(_playerIcon);
            _levelLabel.Dispose();
            _experienceBar.Dispose();
            _levelUp.Dispose();
            _expGained.Dispose();
        }

    }
}
