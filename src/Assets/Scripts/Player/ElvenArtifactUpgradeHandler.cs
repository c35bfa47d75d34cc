/*
 * Advances the player's elven artifact status by one step and applies that step's reward to the
 * first Archer in the party. Rewards are new skills, enhanced skills that replace a base skill
 * while keeping its upgrade and augmentation state, an item, and for some steps a new artifact
 * item id. When a step yields an artifact id, the accessory slot is cleared, one copy of each
 * artifact id is removed, and the new artifact is added and equipped, so the held artifact follows
 * the status.
 */
using System.Linq;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Classes;
using Assets.Scripts.Data.Items;
using Assets.Scripts.Models;

namespace Assets.Scripts.Player
{
	public class ElvenArtifactUpgradeHandler
	{
		public void UpgradeArtifact()
		{
			// All skill and equipment changes below go to this first Archer found.
			var playerActor = MainData.PlayerData.Party.FirstOrDefault(x => x.BaseClass == CharacterBaseClass.Archer);
			var unlockedElvenArtifact = 0;

			// The status is incremented before the switch, so each case handles the step just
			// reached.
			MainData.PlayerData.ElvenArtifactStatus++;
			switch (MainData.PlayerData.ElvenArtifactStatus)
			{
				case ElvenArtifactStatus.Initial:
					unlockedElvenArtifact = 1024;
					break;
				case ElvenArtifactStatus.ElvenFocus:
					playerActor.AddSkill(new CharacterSkill(SkillIds.LitaElvenFocus) { SkillStatus = SkillStatus.Unlocked });
					GameScreen.Instance.AddCornerNotification("Learned Skill:  {0}", true, "Elven Focus");
					break;
				case ElvenArtifactStatus.ChargedShot:
					GameScreen.Instance.AddCornerNotification("Skill Enhanced:  {0}", true, "Charged Shot");
					// The enhanced skill inherits the upgraded flag and both augmentation statuses
					// from the base skill, or Locked when the base skill is absent.
					var basePowerShot = playerActor.Skills.FirstOrDefault(x => x.SkillId == SkillIds.LitaBasePowerShot);
					playerActor.AddSkill(new CharacterSkill(SkillIds.LitaChargedShot)
					{
						SkillStatus = SkillStatus.Unlocked,
						Upgraded = basePowerShot != null && basePowerShot.Upgraded,
						LeftAugmentationStatus = basePowerShot == null ? SkillAugmentationStatus.Locked : basePowerShot.LeftAugmentationStatus,
						RightAugmentationStatus = basePowerShot == null ? SkillAugmentationStatus.Locked : basePowerShot.RightAugmentationStatus
					});
					if (basePowerShot != null)
					{
						// The base skill is removed only after its state has been copied into the
						// replacement.
						playerActor.RemoveSkill(basePowerShot);
					}
					break;
				case ElvenArtifactStatus.Ultimate:
					playerActor.AddSkill(new CharacterSkill(SkillIds.LitaUlt) { SkillStatus = SkillStatus.Unlocked });
					GameScreen.Instance.AddCornerNotification("Learned Skill:  {0}", true, "Sunlight Fury");
					unlockedElvenArtifact = 1102;
					break;
				case ElvenArtifactStatus.Cleanse:
					var firstAid = playerActor.Skills.FirstOrDefault(x => x.SkillId == SkillIds.LitaFirstAid);

					playerActor.AddSkill(new CharacterSkill(SkillIds.LitaCleanse)
					{
						SkillStatus = SkillStatus.Unlocked,
						Upgraded = firstAid != null && firstAid.Upgraded,
						LeftAugmentationStatus = firstAid == null ? SkillAugmentationStatus.Locked : firstAid.LeftAugmentationStatus,
						RightAugmentationStatus = firstAid == null ? SkillAugmentationStatus.Locked : firstAid.RightAugmentationStatus
					});
					GameScreen.Instance.AddCornerNotification("Skill Enhanced:  {0}", true, "First Aid");
					if (firstAid != null)
					{
						playerActor.RemoveSkill(firstAid);
					}
					unlockedElvenArtifact = 1103;
					break;
				case ElvenArtifactStatus.RapidFire:
					var rapidFire = playerActor.Skills.FirstOrDefault(x => x.SkillId == SkillIds.LitaBaseRapidFire);
					playerActor.AddSkill(new CharacterSkill(SkillIds.LitaEnhancedRapidFire)
					{
						SkillStatus = SkillStatus.Unlocked,
						Upgraded = rapidFire != null && rapidFire.Upgraded,
						LeftAugmentationStatus = rapidFire == null ? SkillAugmentationStatus.Locked : rapidFire.LeftAugmentationStatus,
						RightAugmentationStatus = rapidFire == null ? SkillAugmentationStatus.Locked : rapidFire.RightAugmentationStatus
					});
					GameScreen.Instance.AddCornerNotification("Skill Enhanced:  {0}", true, "Rapid Fire");
					if (rapidFire != null)
					{
						playerActor.RemoveSkill(rapidFire);
					}
					unlockedElvenArtifact = 1104;
					break;
				case ElvenArtifactStatus.Enchantments:
					MainData.PlayerData.AddItem(1206, 1);
					unlockedElvenArtifact = 1105;
					break;
				case ElvenArtifactStatus.UnstoneElves:
					unlockedElvenArtifact = 1106;
					break;
			}

			// ElvenFocus and ChargedShot only change skills and keep the current artifact
			// equipped.
			if (unlockedElvenArtifact == 0)
			{
				return;
			}

			var previousAccessory = playerActor.GetEquippedItem(ItemType.Accessory);
			if (previousAccessory != null)
			{
				var itemObj = MainData.PlayerData.Items.FirstOrDefault(x => x.ItemId == previousAccessory.Id);
			}
			// The slot is emptied whatever accessory it held, then one copy of every artifact id
			// is removed.
			playerActor.EquipItem(ItemType.Accessory, null);
			MainData.PlayerData.RemoveItem(1024, 1);
			MainData.PlayerData.RemoveItem(1102, 1);
			MainData.PlayerData.RemoveItem(1103, 1);
			MainData.PlayerData.RemoveItem(1104, 1);
			MainData.PlayerData.RemoveItem(1105, 1);
			MainData.PlayerData.RemoveItem(1106, 1);

			// For example, reaching Ultimate adds item 1102 and equips it in place of the removed
			// artifact.
			MainData.PlayerData.AddItem(unlockedElvenArtifact, 1);
			var itemToEquip = MainData.PlayerData.Items.FirstOrDefault(x => x.ItemId == unlockedElvenArtifact);
			playerActor.EquipItem(unlockedElvenArtifact);
		}
	}
}
