/*
 * Lists animation textures and character sets that must skip tinting, all matched by exact name.
 * An animation has a light layer when its name with "-light" appended is also listed. That overlay
 * can then be drawn untinted over the tinted base animation.
 */
namespace Assets.Scripts
{
    /// <summary>
    /// Textures and character sets that must not be tinted. Light layer textures are overlays that are shoved on top of
    /// the actual character's animation, such as light-effects and explosions and various character effects.
    /// </summary>
    public static class NoTintTextures
    {
        /// <summary>
        /// Entries ending in "-light" are light layers found through AnimationHasLightLayer. The
        /// other entries are whole effects that are never tinted.
        /// </summary>
        private static readonly string[] _animations =
        {
            "2003 Dark",
            "AdrianIdleLG-light",
            "AdrianShield-light",
            "BaramonWarp1-light",
            "BattleLitaAngelicBarrage-light",
            "BattleLitaCastB-light",
            "BattleLitaHolytArrw-light",
            "BattleLitaItemHeal-light",
            "BattleLitaMultiCast-light",
            "BattleSeriMagicA-light",
            "Bite",
            "DorenBuffRD",
            "DorenConfuse",
            "DorenManaINTO",
            "DorenTransfer-light",
            "Explosion-light",
            "Extra Poses2-light",
            "Extra Poses-light",
            "Firefly1",
            "Lightning2",
            "Lightning3",
            "LitaBarrage2-light",
            "LitaBarrageArrow",
            "LitaBarrage-light",
            "LitaCastB-light",
            "Magic-Bolt1",
            "Magic-Earth1",
            "Magic-Earth2",
            "Magic-Earth3",
            "Magic-Fire1",
            "Magic-Fire2",
            "Magic-Heal",
            "Magic-Ice1",
            "Magic-Ice2Hail",
            "Magic-Rainbow",
            "Mudball01",
            "Numbers",
            "Oil-01",
            "PoisonSnot1",
            "PotionBlue",
            "PotionGreen",
            "PotionPurple",
            "PotionRed",
            "Seri-Cast-P2-light",
            "Seri-Cast-P-light",
            "Seri-IdleL2-light",
            "Seri-Item2-light",
            "ShadowArmv",
            "Skill_Bolt",
            "Skill_Wind",
            "Skill-BloodySlash",
            "Skill-DarkAll",
            "Skill-DarkSword2",
            "Skill-FlameShot",
            "Skill-Octi-Grab",
            "Skill-Splash",
            "Sleep01",
            "StasisA",
            "Stun"
        };

        private static readonly string[] _characterSets =
        {
            "Lita2",
            "Lita3",
            "LitaTransform",
            "Misc2",
            "Water and Keys",
            "AFRExtras",
            "Puzzle Stuff",
            "Shrine Stuff"
        };

        /// <summary>
        /// Matches by exact, case-sensitive name. "Explosion" returns false because only
        /// "Explosion-light" is listed, while "Explosion-light" returns true.
        /// </summary>
        public static bool IsNoTintAnimation(string textureName)
        {
            for (var i = 0; i < _animations.Length; i++)
            {
                if (_animations[i] == textureName)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds the overlay name by plain concatenation, so "Explosion" becomes
        /// "Explosion-light". A null name gives just "-light".
        /// </summary>
        public static string GetLightLayerTextureName(string textureName)
        {
            return textureName + "-light";
        }

        /// <summary>
        /// Searches the same animation list for the derived name. "LitaCastB" returns true because
        /// "LitaCastB-light" exists, and "Bite" returns false. A null name becomes "-light", which
        /// matches nothing.
        /// </summary>
        public static bool AnimationHasLightLayer(string textureName)
        {
            var lightLayerName = GetLightLayerTextureName(textureName);

            for (var i = 0; i < _animations.Length; i++)
            {
                if (_animations[i] == lightLayerName)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Character sets are listed apart from animations, so a name is checked only against the
        /// list for its kind.
        /// </summary>
        public static bool IsNoTintCharacterSet(string textureName)
        {
            for (var i = 0; i < _characterSets.Length; i++)
            {
                if (_characterSets[i] == textureName)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
