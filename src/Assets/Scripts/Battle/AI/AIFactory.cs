/*
 * Maps an enemy battler to the AI object that will drive its turns. CreateAI reads the battler's
 * Id and AIType once, then tests the Id against a fixed sequence of values. The first match
 * returns a dedicated AI class built around that same battler, so an Id match always wins over the
 * AIType, and several Ids share one class. Only when no Id matches does the AIType choose among
 * three generic behaviours. Anything else, including unlisted AIType values, ends in RandomAI, and
 * the factory keeps no state of its own.
 */
using Assets.Scripts.Battle.AI.Bosses;
using Assets.Scripts.Battle.AI.Enemies;

namespace Assets.Scripts.Battle.AI
{
    /// <summary>
    /// Holds no fields; its only member is the static CreateAI, so no instance is ever needed.
    /// </summary>
    public class AIFactory
    {
        /// <summary>
        /// Never returns null, because every path ends in a constructor call. Example: a battler
        /// with Id 256 and any AIType gets RirimisuAI, while one with Id 12 and AIType.Support
        /// matches no Id test and gets SupportAI.
        /// </summary>
        public static EnemyAI CreateAI(EnemyBattler battler)
        {
            // Both values are read up front, but aiType matters only if none of the Id checks
            // below returns.
            var id = battler.Id;
            var aiType = battler.AIType;

            // No Id appears in more than one test, so reordering these checks does not change
            // which class a battler receives.
            if (id == 101)
            {
                return new ArgerAI(battler);
            }

            if (id == 188)
            {
                return new NashAI(battler);
            }

            if (id == 233)
            {
                return new NashTentacleOrbAI(battler);
            }

            if (id == 236)
            {
                return new BasiliskAI(battler);
            }

            if (id == 218)
            {
                return new BunnyGirlAI(battler);
            }

            if (id == 900)
            {
                return new MimicAI(battler);
            }

            if (id == 317)
            {
                return new YanharaAbyssalBeastAI(battler);
            }

            if (id == 194)
            {
                return new WyvernAI(battler);
            }

            if (id == 195)
            {
                return new ZiamAI(battler);
            }

            if (id == 196)
            {
                return new MarandaAI(battler);
            }

            if (id == 405)
            {
                return new WurmAI(battler);
            }

            // Six Ids share RirimisuAI; each call still builds its own instance bound to its own
            // battler.
            if (id == 255 || id == 256 || id == 257 || id == 258 || id == 259 || id == 905)
            {
                return new RirimisuAI(battler);
            }

            if (id == 267)
            {
                return new DireMimicAI(battler);
            }

            if (id == 282)
            {
                return new OctopusAI(battler);
            }

            if (id == 283)
            {
                return new SkyGuardianAI(battler);
            }

            // Three Ids share CockatriceAI.
            if (id == 294 || id == 295 || id == 296)
            {
                return new CockatriceAI(battler);
            }

            if (id == 273)
            {
                return new StarWitchAI(battler);
            }

            // Three Ids share EldrinorDrakeAI.
            if (id == 291 || id ==  292 || id == 293)
            {
                return new EldrinorDrakeAI(battler);
            }

            if (id == 297)
            {
                return new AbyssalDemonAI(battler);
            }

            if (id == 600)
            {
                return new FinalNashAI(battler);
            }

            if (id == 302)
            {
                return new BaramonAI(battler);
            }

            if (id == 605)
            {
                return new PirateCaptainAI(battler);
            }

            if (id == 606)
            {
                return new VampireStalkerAI(battler);
            }

            if (id == 901)
            {
                return new DarkSpiritAI(battler);
            }

            if (id == 630)
            {
                return new MimicEarlyFloatingPotionAI(battler);
            }

            if (id == 631)
            {
                return new MimicFloatingPotionAI(battler);
            }

            if (id == 632)
            {
                return new MimicFloatingShieldAI(battler);
            }

            if (id == 633)
            {
                return new MimicFloatingSwordAI(battler);
            }

            if (id == 634)
            {
                return new MimicFloatingStaffAI(battler);
            }

            if (id == 701)
            {
                return new PirateAddRumAI(battler);
            }

            if (id == 702)
            {
                return new PirateAddBombAI(battler);
            }

            if (id == 275)
            {
                return new MarandaFireOrbAI(battler);
            }

            if (id == 276)
            {
                return new MarandaLightningOrbAI(battler);
            }

            if (id == 277)
            {
                return new MarandaEarthOrbAI(battler);
            }

            if (id == 703)
            {
                return new MarandaIceOrbAI(battler);
            }

            if (id == 920)
            {
                return new IntroMiniBossAI(battler);
            }

            if (id == 941)
            {
                return new IlariaWaspAI(battler);
            }

            if (id == 266)
            {
                return new OrlianPhantomAI(battler);
            }

            if (id == 1001)
            {
                return new AbyssalHorrorSummonAI(battler);
            }

            if (id == 910)
            {
                return new VampireSpiderAI(battler);
            }

            // Four Ids map to TrollAI, and the four just below map to OctopusTentacleAI, which is
            // separate from the OctopusAI chosen for 282.
            if (id == 284 || id == 285 || id == 286 || id == 287)
            {
                return new TrollAI(battler);
            }

            if (id == 278 || id == 279 || id == 280 || id == 281)
            {
                return new OctopusTentacleAI(battler);
            }

            if (id == 1002)
            {
                return new NashTrapAI(battler);
            }

            // Five Ids share ArgerSummonAI, which is distinct from the ArgerAI returned for Id
            // 101.
            if (id == 59 || id == 104 || id == 103 || id == 102 || id == 220)
            {
                return new ArgerSummonAI(battler);
            }

            if (id == 268)
            {
                return new HolyLandSpiritAI(battler);
            }

            if (id == 1004)
            {
                return new TwitchBossAI(battler);
            }

            // Reached only when no Id matched. Just three AIType values get a dedicated class
            // here, and any other value falls out of the switch.
            switch (aiType)
            {
                case AIType.Assassin:
                    return new AssassinAI(battler);
                case AIType.Disabler:
                    return new DisablerAI(battler);
                case AIType.Support:
                    return new SupportAI(battler);
            }

            // Fallback for every battler not handled above, so an enemy with an unlisted Id and an
            // unlisted AIType still gets an AI.
            return new RandomAI(battler);
        }
    }
}
