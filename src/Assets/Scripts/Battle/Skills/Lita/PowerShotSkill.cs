using Assets.Scripts.Battle.StatusEffects;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Classes;

namespace Assets.Scripts.Battle.Skills.Lita
{
    /// <summary>
    /// A single heavy shot at the first target. Specialization and augmentation can add splash
    /// damage and a party heal.
    /// </summary>
    public class PowerShotSkill : BattleSkill
    {
        public override DamageType DamageType
        {
            get
            {
                var baseType = base.DamageType;
                return Caster.BattlerStats.SpecializationClass != CharacterSpecializationClass.Valkyrie
                    ? baseType
                    : DamageType.Unaspected;
            }
        }

        public PowerShotSkill(Battler owner, CharacterSkill skill) : base(owner, skill, 0, 0, 0)
        {
        }

        protected override void HandlePerTargetPayloadFrame()
        {
            if(Targets.Count == 0)
                return;

            var mainTarget = Targets[0];
            DamageTarget(mainTarget, Potency);

            // Every other visible, living enemy takes a fixed 10 potency. The main target is
            // excluded so it is not hit twice.
            if (SpecializationClass == CharacterSpecializationClass.Valkyrie && HasLeftAugmentation ||
                SpecializationClass == CharacterSpecializationClass.Ranger && HasRightAugmentation)
            {
                var validEnemies = BattleScene.Instance.ValidEnemies.ToArray();
                for (var j = 0; j < validEnemies.Length; j++)
                {
                    var enemy = BattleScene.Instance.ValidEnemies[j];
                    if (!enemy.Visible || enemy.IsDead || enemy == mainTarget)
                        continue;

                    DamageTarget(enemy, 10);
                }
            }

            // Valkyrie Right heals each valid player with power 3 on every cast.
            if (SpecializationClass == CharacterSpecializationClass.Valkyrie && HasRightAugmentation)
            {
                var players = BattleScene.Instance.ValidPlayers;
                for (var j = 0; j < players.Count; j++)
                {
                    HealTarget(players[j], false, 3, true);
                }
            }

            base.HandlePerTargetPayloadFrame();
        }
    }
}
