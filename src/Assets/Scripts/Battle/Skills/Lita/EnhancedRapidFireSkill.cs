/*
 * Splits Potency across a burst of 3 or 4 arrows and focuses one enemy until it falls, then
 * retargets at random. Use resets the strike count, the per-arrow potency and the focus.
 * SelectTargetForMultipleStrike consumes the count. Each payload frame damages the first target
 * and adds the Ranger debuffs or the Valkyrie MP restore. Valkyrie also makes the damage
 * Unaspected.
 */
using Assets.Scripts.Battle.StatusEffects;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Classes;

namespace Assets.Scripts.Battle.Skills.Lita
{
    public class EnhancedRapidFireSkill : BattleSkill
    {
        /// <summary>
        /// Holds the number of strikes left in the current use and is reset by every call to Use.
        /// </summary>
        private int _strikesRemaining;
        private int _arrowPotency;
        private Battler _currentTarget;

        public override DamageType DamageType
        {
            get
            {
                var baseType = base.DamageType;
                // Only a Valkyrie specialization, read from Caster.BattlerStats, overrides the
                // inherited damage type.
                return Caster.BattlerStats.SpecializationClass != CharacterSpecializationClass.Valkyrie
                    ? baseType
                    : DamageType.Unaspected;
            }
        }

        public override bool StrikesMultipleTimes
        {
            get { return true; }
        }

        public EnhancedRapidFireSkill(Battler owner, CharacterSkill skill) : base(owner, skill, 0, 0, 0)
        {
        }

        public override void Use(Battler[] targets, int startDelayInFrames)
        {
            _strikesRemaining = 3 + (IsUpgraded ? 1 : 0);
            // The remainder is lost. Potency 50 gives 16 per arrow over 3 strikes, or 12 over 4
            // when upgraded.
            _arrowPotency = Potency / _strikesRemaining;
            _currentTarget = targets[0];
            base.Use(targets, startDelayInFrames);
        }

        protected override Battler SelectTargetForMultipleStrike()
        {
            // Because the decrement comes first, a count of 4 returns a target three times and
            // then null.
            _strikesRemaining--;

            if (_strikesRemaining <= 0)
                return null;

            // The replacement from GetRandomEnemy becomes the new focus, so later arrows follow
            // it.
            if (_currentTarget.IsDead)
                _currentTarget = GetRandomEnemy();

            return _currentTarget;
        }

        protected override void HandlePerTargetPayloadFrame()
        {
            // An empty target list also skips the base handler.
            if (Targets.Count == 0)
                return;

            var target = Targets[0];
            DamageTarget(target, _arrowPotency);

            // Only a surviving target is debuffed. Ranger left takes precedence over Ranger right
            // through the else.
            if (!target.IsDead)
            {
                if(SpecializationClass == CharacterSpecializationClass.Ranger && HasLeftAugmentation)
                    target.ApplyStatusEffect(new StatusEffect("Damage Down", "Damage and healing are reduced",
                        StatusIcons.StatusEffectIcon_LitaRapidFireDamageDown, 2)
                    {
                        ActualPhysicalDamageMultiplier = .98f,
                        ActualMagicalDamageMultiplier = .98f,
                        IsStackable = true,
                        StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
                    });
                else if (SpecializationClass == CharacterSpecializationClass.Ranger && HasRightAugmentation)
                    target.ApplyStatusEffect(new StatusEffect("Bleeding", "Deals damage each turn",
                        StatusIcons.StatusEffectIcon_LitaRapidFireBleedingDot, 2)
                    {
                        DamagePerTurn = 
                            DamageCalculator.CalculateDamage(Caster, target, DamageType.Physical, 2),
                        IsStackable = true,
                        StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn
                    });
            }

            // The MP restore repeats on every arrow and covers every entry in Players.
            if (SpecializationClass == CharacterSpecializationClass.Valkyrie && HasRightAugmentation)
            {
                float restoreMp = .25f;
                for (var i = 0; i < BattleScene.Instance.Players.Count; i++)
                {
                    RestoreMp(BattleScene.Instance.Players[i], restoreMp);
                }
            }

            base.HandlePerTargetPayloadFrame();
        }
    }
}
