/*
 * Base class for the elemental orb allies. The constructor builds a channeled all-enemies spell
 * from the subclass's animation settings and replaces the idle sprite with the active orb cell at
 * the given sheet position. Every turn FindAndUseSkill starts that channel. When it resolves,
 * SpellPayload reads the valid players again and deals potency-8 magic damage to each one.
 */
using System.Collections.Generic;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Classes;
using Assets.Scripts.Graphics;
using UnityEngine;
using Skill = Assets.Scripts.Data.Classes.Skill;

namespace Assets.Scripts.Battle.AI.Bosses
{
    public abstract class MarandaOrbAI : BossAI
    {
        private const int SpellPotency = 8;

        private CustomChannelSkill _spellSkill;

        private int _damageUntilDeactivate;

        protected override bool ShowChannelingBar => true;

        protected MarandaOrbAI(EnemyBattler owner, int spellAnimationId, int spellAnimationPayloadFrame, string spellName, UnityEngine.Vector2 activatedSpritePosition) : base(owner)
        {
            _spellSkill = new CustomChannelSkill(owner,
                "Charge Up",
                2,
                0,
                0,
                new Skill
                {
                    Name = spellName,
                    Scope = SkillScope.AllEnemies,
                    PerTargetAnimationId = spellAnimationId,
                    PerTargetAnimationPayloadFrame = spellAnimationPayloadFrame,
                }, null, SpellPayload, true, true);

            // The old idle animation is hidden before the new one is set, so only the active orb
            // is drawn.
            Owner.IdleAnimation.Visible = false;
            var orbTransformedSprite = new EnemyAnimation(owner.IdleAnimation.X, owner.IdleAnimation.Y, owner.Z, "MonsterSheetA", (int)activatedSpritePosition.x, (int)activatedSpritePosition.y, 32, 32, 4, owner.IdleAnimation.MillisecondsBetweenCells);
            Owner.SetIdleAnimation(orbTransformedSprite);
            orbTransformedSprite.Visible = true;
        }

        private void SpellPayload(List<Battler> targets)
        {
            // In this phase, targets are decided when the payload happens, not picked at random earlier.
            targets = this.Battle.ValidPlayers;
            
            // Because targets were re-read above, players who died or became invalid during the
            // channel are skipped.
            foreach (var t in targets)
            {
                t.Damage(DamageCalculator.CalculateDamage(Owner, t, DamageType.Magic, SpellPotency, true), false, false, true);
            }
        }

        /// <summary>
        /// Runs the same channel every turn, with no other skills and no branching.
        /// </summary>
        protected override void FindAndUseSkill()
        {
            Owner.UseSkill(this.Battle, _spellSkill, this.Battle.ValidPlayers.ToArray(), true);
        }
    }
}
