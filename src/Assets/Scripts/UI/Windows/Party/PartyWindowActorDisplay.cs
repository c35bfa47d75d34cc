/*
 * Lays out one party member's row in the party menu: a face portrait, the name, and a small icon
 * per stat modifier. Outside the epilogue it also shows a level readout, an experience bar, five
 * gear slot icons and a "+Skills" notice. The constructor places everything by advancing x and y
 * from the portrait's corner, then calls Refresh to load current values. In the epilogue the
 * level, experience, gear and skills parts are never built, so those fields stay null and Visible,
 * Refresh and Dispose each check them before use.
 */
using Assets.Scripts.Battle.StatusEffects;
using Assets.Scripts.Data;
using Assets.Scripts.Graphics;
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using Assets.Scripts.UI.Controls.HudBars;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.UI.Windows.Party
{
    public class PartyWindowActorDisplay
    {
        private GameActor _character;
        private GameObject _actorFace;
        private TextBlock _actorName;
        private StatRow<GameActor, int> _actorLevel;
        private IHudBar _expBar;
        private List<InjuryIcon> _injuryIcons;
        private TextBlock _skillsUpgradable;

        private List<GearStatusIcon> _gearIcons;

        public bool Visible
        {
            // Visibility is read from the portrait alone, because it is created for every row.
            get { return _actorFace.activeSelf; }
            set
            {
                _actorFace.SetActive(value);
                _actorName.Visible = value;
                if (_actorLevel != null)
                    _actorLevel.Visible = value;

                if (_expBar != null)
                    _expBar.Visible = value;

                if (_gearIcons != null)
                    _gearIcons.ForEach(x => x.Visible = value);

                if (_injuryIcons != null)
                    _injuryIcons.ForEach(x => x.Visible = value);

                if (_skillsUpgradable != null)
                    _skillsUpgradable.Visible = value;
            }
        }

        public PartyWindowActorDisplay(GameActor character, int x, int y, int z)
        {
            _character = character;

            int statRowHeight = 10;
            // This shifted depth is used only by the level row.
            int statOffsetZ = z - 32501;

            string actorSpriteName = string.Empty;

            // The portrait texture is picked by matching the character's name against fixed
            // substrings, checked in this order. A name that matches none leaves only the epilogue
            // suffix, if any.
            if (character.Name.Contains("Lita"))
            {
                actorSpriteName = "PartyMenu_LitaFace";
            }
            else if (character.Name.Contains("Adrian"))
            {
                actorSpriteName = "PartyMenu_AdrianFace";
            }
            else if (character.Name.Contains("Doren"))
            {
                actorSpriteName = "PartyMenu_DorenFace";
            }
            else if (character.Name.Contains("Seri"))
            {
                actorSpriteName = "PartyMenu_SeriFace";
            }

            if (MainData.PlayerData.IsEpilogue)
            {
                actorSpriteName += "_Epilogue";
            }

            var actorSprite = ResourceUtility.LoadTexture("Menus", actorSpriteName);
            _actorFace = SpriteUtility.CreateSprite(x, y, z, actorSprite);

            // Text starts 38 pixels right of the portrait's left edge and 2 pixels down.
            y += 2;
            x += 38;
            _actorName = new TextBlock(x, y, z, character.Name, GameFont.GetColor(SystemColor.ColorDefault));

            _injuryIcons = new List<InjuryIcon>();
            // Injury icons start 8 pixels past the width of a fixed sample name, so they line up
            // across rows whatever each name's length, and they step 10 pixels apart.
            int currentX = x + GameFont.MeasureStringWidth("Adrian Omani", GameFontType.MenuText, true) + 8; //placeholder text to determine the width of the text area
            for (int i = 0; i < character.StatModifiers.Count; i++)
            {
                Sprite iconSprite = StatusEffectIconFactory.CreateIconSprite(character.StatModifiers[i].IconRect);
                var injuryIcon = new InjuryIcon(currentX, y, z, string.Empty, GameFont.GetColor(SystemColor.ColorDefault), GameFontType.MenuText, iconSprite);
                _injuryIcons.Add(injuryIcon);

                currentX += 10;
            }


            y += statRowHeight + 1;
            if (!MainData.PlayerData.IsEpilogue)
            {
                _actorLevel = new StatRow<GameActor, int>(
                    x, y,
                    "Level:",
                    c => c.Level,
                    GameFont.MeasureStringWidth("Level:", GameFontType.MenuText, true),
                    0,
                    HorizontalAlignment.Left,
                    HorizontalAlignment.Left,
                    false,
                    SystemColor.ColorDefault,
                    statOffsetZ);

                int expStart = x + GameFont.MeasureStringWidth("Level:", GameFontType.MenuText, true) + 16;
                int expBarWidth = 78;

                // The bar shows progress inside the current level, not total experience: with the
                // level starting at 100, 150 experience and the next level at 200, it shows 50 of
                // 100.
                _expBar = new ShortHudBar<GameActor>(character, expStart, y, z,
                    expBarWidth,
                    actor => actor.Experience - actor.CurrentLevelStartExperience,
                    actor => actor.NextLevelExperience - actor.CurrentLevelStartExperience,
                    new Color(0.34f, 0.89f, 1f, 1f), false, "ShortBar");

                y += statRowHeight + 2;
                // Five slots 18 pixels apart put the weapon at x and the accessory at x + 72. The
                // "+Skills" label then starts at x + 92, 5 pixels lower.
                int gearIconGap = 18;
                int currentGearIconX = x;

                _gearIcons = new List<GearStatusIcon>();

                // Add each gear slot icon
                _gearIcons.Add(new GearStatusIcon(currentGearIconX, y, z, character, ItemType.Weapon));
                currentGearIconX += gearIconGap;

                _gearIcons.Add(new GearStatusIcon(currentGearIconX, y, z, character, ItemType.Offhand));
                currentGearIconX += gearIconGap;

                _gearIcons.Add(new GearStatusIcon(currentGearIconX, y, z, character, ItemType.Helm));
                currentGearIconX += gearIconGap;

                _gearIcons.Add(new GearStatusIcon(currentGearIconX, y, z, character, ItemType.Armor));
                currentGearIconX += gearIconGap;

                _gearIcons.Add(new GearStatusIcon(currentGearIconX, y, z, character, ItemType.Accessory));
                currentGearIconX += gearIconGap;

                currentGearIconX += 2;
                _skillsUpgradable = new TextBlock(currentGearIconX, y + 5, z, "+Skills", GameFont.GetColor(SystemColor.ColorHeal), GameFontType.MenuText);
            }

            // Refresh runs last because it reads the level row, bar and gear icons built above.
            Refresh();

        }

        /// <summary>
        /// Updates the level, experience bar and gear icons from the character's current state. It
        /// shows "+Skills" only when a skill can be upgraded or augmented; the injury icons are
        /// left as built.
        /// </summary>
        public void Refresh()
        {
            if (_actorLevel != null)
            {
                _actorLevel.UpdateValue(_character, false);
            }

            if (_expBar != null)
            {
                _expBar.Update();
            }

            if (_gearIcons != null)
            {
                _gearIcons.ForEach(x => x.Refresh());
            }

            if (_skillsUpgradable != null)
            {
                // This overrides the Visible setter, which shows the label whenever the row is
                // shown. Calling Refresh after making the row visible hides the label again when
                // no skill qualifies.
                _skillsUpgradable.Visible = _character.HasUpgradableOrAugmentableSkills();
            }
        }

        /// <summary>
        /// Destroys the portrait and disposes every child control, skipping the parts never created
        /// in the epilogue.
        /// </summary>
        public void Dispose()
        {
            GameObject.Destroy(_actorFace);
            _actorName.Dispose();

            if (_actorLevel != null)
                _actorLevel.Dispose();

            if (_expBar != null)
                _expBar.Dispose();

            if (_gearIcons != null)
                _gearIcons.ForEach(x => x.Dispose());

            if (_injuryIcons != null)
                _injuryIcons.ForEach(x => x.Dispose());

            if (_skillsUpgradable != null)
                _skillsUpgradable.Dispose();
        }
    }
}
