/*
 * Maps a skill id to a newly built battle skill object for the battler that will use it.
 * Party-member ids build their skill from the owner and the CharacterSkill record. Enemy ids
 * ignore that record and build from the owner cast to EnemyBattler. The first overload reads the
 * id from the record and forwards to the second, which does all the dispatch in one switch. Every
 * matched case constructs a new instance, so two callers never share a skill object returned here.
 * An id with no case ends in an exception rather than a null result.
 */
using System;
using Assets.Scripts.Battle.Skills.Adrian;
using Assets.Scripts.Battle.Skills.Arger;
using Assets.Scripts.Battle.Skills.Doren;
using Assets.Scripts.Battle.Skills.Enemy;
using Assets.Scripts.Battle.Skills.Enemy.CaveOfLife;
using Assets.Scripts.Battle.Skills.Lita;
using Assets.Scripts.Battle.Skills.Seri;
using Assets.Scripts.Battle.Skills.WaterCaveGang;
using Assets.Scripts.Data.Classes;

namespace Assets.Scripts.Battle.Skills {
  /// <summary>
  /// Declares no fields, so calls share no state through this class; each call works only from its
  /// arguments.
  /// </summary>
  public static class BattleSkillFactory {
    /// <summary>
    /// Overload for party skills: the id comes from playerSkill.SkillId, so playerSkill must not be
    /// null here, and the same record is forwarded as the skill data.
    /// </summary>
    public static BattleSkill GetSkill (Battler owner, CharacterSkill playerSkill) {
      return GetSkill (owner, playerSkill.SkillId, playerSkill);
    }

    /// <summary>
    /// skillId alone chooses the class. playerSkill is read only by the party-member cases, so a
    /// caller building an enemy skill can pass null for it. A new skill id needs its own case here,
    /// or the throw at the end fires for it.
    /// </summary>
    public static BattleSkill GetSkill (Battler owner, SkillIds skillId, CharacterSkill playerSkill) {
      // Cast once before the switch with as, so it yields null instead of throwing when owner is
      // not an EnemyBattler. In that case the enemy cases below pass null to their constructors,
      // while the party cases never read this variable.
      EnemyBattler enemy = owner as EnemyBattler;
      switch (skillId) {
        // Party-member cases, grouped by the character prefix in the id name; each constructor
        // receives the owner as a plain Battler together with the CharacterSkill record.
        case SkillIds.SeriFire: return new FireSkill (owner, playerSkill);
        case SkillIds.SeriEarth: return new EarthSkill (owner, playerSkill);
        case SkillIds.SeriLightning: return new LightningSkill (owner, playerSkill);
        case SkillIds.SeriIce: return new IceSkill (owner, playerSkill);
        case SkillIds.SeriChannel: return new SeriChannel (owner, playerSkill);
        case SkillIds.SeriUlt: return new SeriUltSkill (owner, playerSkill);
        case SkillIds.DorenHolyBlast: return new HolyBlastSkill (owner, playerSkill);
        case SkillIds.DorenHeal: return new HealSkill (owner, playerSkill);
        case SkillIds.DorenRevive: return new ReviveSkill (owner, playerSkill);
        case SkillIds.DorenRegen: return new RegenSkill (owner, playerSkill);
        case SkillIds.DorenHasteSlow: return new TimeManipulationSkill (owner, playerSkill);
        case SkillIds.DorenUlt: return new DorenUltSkill (owner, playerSkill);
        case SkillIds.LitaBasePowerShot: return new PowerShotSkill (owner, playerSkill);
        case SkillIds.LitaFirstAid: return new FirstAidSkill (owner, playerSkill);
        case SkillIds.LitaBaseRapidFire: return new BaseRapidFireSkill(owner, playerSkill);
        case SkillIds.LitaChargedShot: return new ChargedShotSkill (owner, playerSkill);
        case SkillIds.LitaElvenFocus : return new ElvenFocusSkill (owner, playerSkill);
        case SkillIds.LitaCleanse: return new CleanseSkill (owner, playerSkill);
        case SkillIds.LitaEnhancedRapidFire: return new EnhancedRapidFireSkill(owner, playerSkill);
        case SkillIds.LitaScout: return new ScoutSkill(owner, playerSkill);
        case SkillIds.LitaUlt: return new LitaUltSkill(owner, playerSkill);
        // Id names and class names are linked only by this switch, not by matching text:
        // AdrianTaunt builds ShieldBashSkill. To find the class behind an id, search for the id's
        // case.
        case SkillIds.AdrianTaunt: return new ShieldBashSkill (owner, playerSkill);
        case SkillIds.AdrianPowerAttack: return new PowerAttackSkill (owner, playerSkill);
        case SkillIds.AdrianWhirlwind: return new WhirlwindSkill (owner, playerSkill);
        case SkillIds.AdrianReflect: return new ReflectSkill (owner, playerSkill);
        case SkillIds.AdrianMark: return new MarkSkill (owner, playerSkill);
        case SkillIds.AdrianUlt: return new AdrianUltSkill(owner, playerSkill);

        // Enemy cases: each constructor takes only the EnemyBattler, so no CharacterSkill record
        // reaches these skills from here.
        case SkillIds.EnemyPoisonDebuff: return new EnemyPoisonSkill(enemy);
        case SkillIds.SilverSerpentBite: return new SilverSerpentBite(enemy);
        case SkillIds.EnemyAllyAttackUp: return new EnemyAllyAttackUp(enemy);
        case SkillIds.EnemyAoeAllyAttackUp: return new EnemyAoeAllyAttackUp(enemy);
        case SkillIds.EnemyPiercingGaze: return new EnemyPiercingGaze(enemy);
        case SkillIds.EnemyPoisonSpit: return new PoisonSpit(enemy);
        case SkillIds.EnemyShadowStrike: return new EnemyShadowStrike(enemy);
        case SkillIds.EnemySlash: return new EnemySlash(enemy);
        case SkillIds.EnemyVampireBite: return new EnemyVampireBite(enemy);
        case SkillIds.EnemyLightning: return new EnemyLightning(enemy);
        case SkillIds.EnemyFire: return new EnemyFire(enemy);
        case SkillIds.EnemyIce: return new EnemyIce(enemy);
        case SkillIds.EnemyAoeEarth: return new EnemyAoeEarth(enemy);
        case SkillIds.EnemyAoeFire: return new EnemyAoeFire(enemy);
        case SkillIds.EnemyAoeIce: return new EnemyAoeIce(enemy);
        // Ids for a named foe or an area share a prefix and sit together. The order of the cases
        // has no effect, because every label is distinct and returns at once.
        case SkillIds.ArgerFire: return new ArgerFireSkill(enemy);
        case SkillIds.ArgerLightning: return new ArgerLightningSkill(enemy);
        case SkillIds.ArgerMark: return new ArgerMarkSkill(enemy);
        case SkillIds.ArgerSacrifice: return new ArgerSacrificeSkill(enemy);
        case SkillIds.WaterCaveGangEmpower: return new WaterCaveGangEmpower(enemy);
        case SkillIds.WaterCaveGangHeal: return new WaterCaveGangHeal(enemy);
        case SkillIds.WaterCaveGangWideSlash: return new WaterCaveGangWideSlash(enemy);
        case SkillIds.WaterCaveGangPummel: return new WaterCaveGangPummel(enemy);
        case SkillIds.WaterCaveGangBreakKnee: return new WaterCaveGangBreakKnee(enemy);
        case SkillIds.WaterCaveGangPowerShot: return new WaterCaveGangPowerShot(enemy);
        case SkillIds.CastleAtanaSkewer: return new CastleAtanaSkewer(enemy);
        case SkillIds.CastleAtanaWideSlash: return new CastleAtanaWideSlash(enemy);
        case SkillIds.YanharaAcidSpit: return new YanharaAcidSpit(enemy);
        case SkillIds.YanharaBirdCry: return new YanharaBirdCry (enemy);
        case SkillIds.YanharaRollAttack: return new YanharaRollAttack(enemy);
        case SkillIds.YanharaGoatStampede: return new YanharaGoatStampede(enemy);
        case SkillIds.WaterCavesLizardSplash: return new WaterCavesLizardSplash(enemy);
        case SkillIds.WaterCavesSpiderBuff: return new WaterCavesSpiderBuff(enemy);
        case SkillIds.WaterCavesSpiderPounce: return new WaterCavesSpiderPounce(enemy);
        case SkillIds.NiroSkunkDefenseUp: return new NiroSkunkDefenseUp(enemy);
        case SkillIds.NiroSkunkSpray: return new NiroSkunkSpray(enemy);
        case SkillIds.NiroPlantPoisonSpray: return new NiroPlantPoisonSpray(enemy);
        case SkillIds.DeepKoboldBleed: return new DeepKoboldBleed(enemy);
        case SkillIds.DeepKoboldHeal: return new DeepKoboldHeal(enemy);
        case SkillIds.DeepKoboldMaim: return new DeepKoboldMaim(enemy);
        case SkillIds.DeepKoboldSweep: return new DeepKoboldSweep(enemy);
        case SkillIds.DeepMutantAoeDrain: return new DeepMutantAoeDrain(enemy);
        case SkillIds.DeepMutantDrain: return new DeepMutantDrain(enemy);
        case SkillIds.LifeCaveFireSpriteAoeFireDot: return new LifeCaveFireSpriteAoeFireDot(enemy);
        case SkillIds.LifeCaveFireSpriteEnfire: return new LifeCaveFireSpriteEnfire (enemy);
        case SkillIds.LifeCaveFlameLizardFireAoe: return new LifeCaveFlameLizardFireAoe (enemy);
        case SkillIds.LifeCaveGoblinAoeBuff: return new LifeCaveGoblinAoeBuff (enemy);
        case SkillIds.LifeCaveGoblinCleave: return new LifeCaveGoblinCleave (enemy);
        case SkillIds.LifeCaveGoblinSkewer: return new LifeCaveGoblinSkewer (enemy);
        case SkillIds.DiansGullyHawkIce: return new DiansGullyHawkIce(enemy);
        case SkillIds.DiansGullyCubRoar: return new DiansGullyCubRoar(enemy);
        case SkillIds.DiansGullyBearRoar: return new DiansGullyBearRoar(enemy);
        case SkillIds.DiansGullyCubSlash: return new DiansGullyCubSlash(enemy);
        case SkillIds.DiansGullyBearSlash: return new DiansGullyBearSlash(enemy);
        case SkillIds.DiansGullyPhantomHaunt: return new DiansGullyPhantomHaunt(enemy);
        case SkillIds.DiansGullyPhantomDot: return new DiansGullyPhantomDot(enemy);

        case SkillIds.OrlianGhostHaunt: return new OrlianGhostHaunt(enemy);
        case SkillIds.OrlianGhostDot: return new OrlianGhostDot(enemy);

        case SkillIds.HolyLandSunSpiteAoeCleanse: return new HolyLandSunSpiteAoeCleanse(enemy);
        case SkillIds.HolyLandSunSpriteTankBusterChannel: return new HolyLandSunSpriteTankBusterChannel(enemy);
        case SkillIds.HolyLandWaterSpriteAoe: return new HolyLandWaterSpriteAoe(enemy);
        case SkillIds.HolyLandEarthSpriteAoeDodgeDown: return new HolyLandEarthSpriteAoeDodgeDown(enemy);
        case SkillIds.HolyLandEarthSpriteAoeSlow: return new HolyLandEarthSpriteAoeSlow(enemy);
        case SkillIds.HolyLandEarthSpriteDefenseBuff: return new HolyLandEarthSpriteDefenseBuff(enemy);
        case SkillIds.HolyLandSpiritSacrifice: return new HolyLandSpiritSacrifice(enemy);
        case SkillIds.HolyLandSpiritCurse: return new HolyLandSpiritCurse(enemy);

        case SkillIds.NorthStarwayRedBearPound: return new NorthStarwayRedBearPound(enemy);
        case SkillIds.NorthStarwayGreenBearAoeHeal: return new NorthStarwayGreenBearAoeHeal(enemy);
        case SkillIds.NorthStarwayGreenBearSuperHealChannel: return new NorthStarwayGreenBearSuperHealChannel(enemy);
        case SkillIds.NorthStarwayLightGreenBearAoe: return new NorthStarwayLightGreenBearAoe(enemy);
        case SkillIds.NorthStarwayMultiBearAoeDot: return new NorthStarwayMultiBearAoeDot(enemy);
        case SkillIds.NorthStarwayCrystalCrabDefenseUp: return new NorthStarwayCrystalCrabDefenseUp(enemy);
        case SkillIds.NorthStarwayCrystalCrabAoe: return new NorthStarwayCrystalCrabAoe(enemy);

        case SkillIds.EldrinorBansheeAoeDot: return new EldrinorBansheeAoeDot(enemy);
        case SkillIds.EldrinorBansheeShadowStrike: return new EldrinorBansheeShadowStrike(enemy);
        case SkillIds.EldrinorBansheeLifeDrain: return new EldrinorBansheeLifeDrain(enemy);
        case SkillIds.EldrinorAlligatorDevour: return new EldrinorAlligatorDevour(enemy);
        case SkillIds.EldrinorAlligatorWail: return new EldrinorAlligatorWail(enemy);
        // The names differ here as well: the EldrinorWarthogAoe id builds EldrinorWarthogHeadbutt.
        case SkillIds.EldrinorWarthogAoe: return new EldrinorWarthogHeadbutt(enemy);
        case SkillIds.EldrinorHorrorShadowBlazeAoe: return new EldrinorHorrorShadowBlazeAoe(enemy);
        case SkillIds.EldrinorHorrorDetonate: return new EldrinorHorrorDetonate(enemy);

      }
      // Reached only when no case matched. The message appends the id's string form; for an enum
      // value with no case, that string is its name.
      throw new Exception ("Skill not found: " + skillId);
    }
  }
}
