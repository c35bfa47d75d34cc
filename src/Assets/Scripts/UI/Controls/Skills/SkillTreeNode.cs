/*
 * Builds one skill's node in the skill tree. The icon is cut from the skill icon sheet by the
 * skill's sprite rect. A border appears when the skill is upgraded or augmented. For each of
 * upgrade and augmentation, the node shows either a gem when it is already applied or a plus icon
 * when the actor can still apply it. Highlighted switches the icon between full brightness and an
 * 80% grey tint. Dispose destroys every sprite it created.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Data.Classes;
using UnityEngine;

namespace Assets.Scripts.UI.Controls.Skills {

    public class SkillTreeNode {
        private GameObject _skillIcon;
        private GameObject _border;
        private GameObject _upgradeGem;
        private GameObject _augmentedGem;
        private GameObject _upgradePlusIcon;
        private GameObject _augmentPlusIcon;
        private bool _highlighted;

        public CharacterSkill Skill { get; private set; }

        public bool Highlighted {
            get { return _highlighted; }
            set {
                _highlighted = value;
                // The tint multiplies the icon colour: white leaves it unchanged, and 0.8 darkens
                // each channel by a fifth.
                _skillIcon.GetComponent<SpriteRenderer>().color = _highlighted ? new Color(1f, 1f, 1f, 1f) : new Color(0.8f, 0.8f, 0.8f, 1f);
            }
        }

        public SkillTreeNode(int x, int y, int z, GameActor actor, CharacterSkill skill, CharacterSpecializationClass specClass) {
            Skill = skill;

            Texture2D skillIconsTexture = (skill.SkillStatus != SkillStatus.Unlocked) ? ResourceUtility.LoadTexture(string.Empty, "Icons/Skills/SkillIcons") : ResourceUtility.LoadTexture(string.Empty, "Icons/Skills/SkillIcons");
            _skillIcon = SpriteUtility.CreateSprite(x, y, skillIconsTexture, skill.IconSpriteRect, z);

            // The border is created only for upgraded or augmented skills. Otherwise _border stays
            // null.
            if (skill.Upgraded || skill.ActiveAugmentation != null) {
                _border = SpriteUtility.CreateSprite(x - 2, y - 2, z + 1, ResourceUtility.LoadTexture("Menus", "SkillMenu_SkillBorder"));
            }

            if (skill.Upgraded) {
                // The gem texture is picked by base class. Any class other than Archer, Warrior or
                // Mage gets the last texture.
                string gemName = (skill.Class == CharacterBaseClass.Archer) ? "SkillMenu_UpgradeGem_Lita"
                    : (skill.Class == CharacterBaseClass.Warrior) ? "SkillMenu_UpgradeGem_Adrian"
                    : (skill.Class == CharacterBaseClass.Mage) ? "SkillMenu_UpgradeGem_Seri"
                    : "SkillMenu_UpgradeGem_Doren";
                // The gem sits at the border's offset, one layer above it. The augmented gem uses
                // the same position and layer.
                _upgradeGem = SpriteUtility.CreateSprite(x - 2, y - 2, z + 2, ResourceUtility.LoadTexture("Menus", gemName));
            } else if (actor.CanSkillBeUpgraded(skill)) {
                // The upgrade and augment plus icons share the same spot and layer, so when both
                // are available they overlap.
                _upgradePlusIcon = SpriteUtility.CreateSprite(x, y + 17, z + 3, ResourceUtility.LoadTexture("Icons", "PlusIcon"));
            }

            if (skill.ActiveAugmentation != null) {
                _augmentedGem = SpriteUtility.CreateSprite(x - 2, y - 2, z + 2, ResourceUtility.LoadTexture("Menus", "SkillMenu_AugmentedGem"));
            } else if (actor.CanSkillBeAugmented(skill)) {
                _augmentPlusIcon = SpriteUtility.CreateSprite(x, y + 17, z + 3, ResourceUtility.LoadTexture("Icons", "PlusIcon"));
            }

            // Applies the unhighlighted tint, since the icon sprite starts untinted.
            this.Highlighted = false;
        }


        public void Dispose() {
            UnityEngine.Object.Destroy(_skillIcon);
            UnityEngine.Object.Destroy(_border);
            if (_upgradeGem != null) {
                UnityEngine.Object.Destroy(_upgradeGem);
            }
            if (_augmentedGem != null) {
                UnityEngine.Object.Destroy(_augmentedGem);
            }
            if (_upgradePlusIcon != null) {
                UnityEngine.Object.Destroy(_upgradePlusIcon);
            }
            if (_augmentPlusIcon != null) {
                UnityEngine.Object.Destroy(_augmentPlusIcon);
            }
        }
    }
}
