/*
 * Enemy AI whose only change is a skill chance of 100, so the roll in ShouldUseSkill always passes
 * and it uses a skill whenever one is usable and it is not silenced.
 */
namespace Assets.Scripts.Battle.AI.Enemies
{
    public class HolyLandSpiritAI : EnemyAI
    {
        protected override int RegularUseSkillChance => 100;

        public HolyLandSpiritAI(EnemyBattler owner) : base(owner)
        {
        }
    }
}
