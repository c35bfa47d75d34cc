/*
 * Sorts sound clip names into ambient and music groups by exact name lookup in two fixed lists.
 * The two lookups are independent, so a clip may match neither list.
 */
namespace Assets.Scripts
{
    /// <summary>
    /// Tracks which sound clips are music tracks and which ones are ambient tracks
    /// </summary>
    public static class AudioTracks
    {
        /// <summary>
        /// The names must match clip names exactly, including spaces and case, because lookups use
        /// plain string equality.
        /// </summary>
        private static readonly string[] _ambientTrackNames =
        {
            "ambience_cave",
            "ambience_forest",
            "ambience_town",
            "ambience_tropicalforest",
            "ambience_tundra town",
            "ambience_tundra"
        };

        /// <summary>
        /// Scans the list in order with ordinal, case-sensitive equality. A null or empty name
        /// matches no entry and returns false. For example, "ambience_cave" returns true, but
        /// "Ambience_Cave" returns false.
        /// </summary>
        public static bool IsAmbientTrack(string soundClipName)
        {
            for (var i = 0; i < _ambientTrackNames.Length; i++)
            {
                if (_ambientTrackNames[i] == soundClipName)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Several names contain spaces, apostrophes and parentheses, and these must be kept
        /// exactly as written. A lookup for "Niro" matches, while "Niro.ogg" does not.
        /// </summary>
        private static readonly string[] _musicTrackNames =
        {
            "Ara Fell Dungeon",
            "Ara Fell End 1 final",
            "Ara Fell Final Boss Music",
            "Ara Fell Final Dungeon",
            "Ara_Fell_Theme",
            "Arkadya_City_B",
            "Arkadya_Towns_B",
            "Book Of Secrets",
            "Cave Creature (1.30)",
            "Chacais_Caves_And_Ruins",
            "Chacais_City_B",
            "Chacais_Fields_B",
            "Chacais_Towns_B",
            "Desert_Collusus_B",
            "Frozen Lake (christmas)",
            "Ghost Of Forest B",
            "Ground Zero (2.08)",
            "Holyland_Fields_B",
            "Inkubation Variation 1 (1.39)",
            "Inspiring Piano",
            "Inyuna's Boss Battle A",
            "Inyuna's Tower B",
            "Irimbe_City_B",
            "Land of the Brave 1 (2.04)",
            "Man of Steel Theme (3.36)",
            "Ma's Theme Part 1",
            "Ma's Theme Part 2",
            "Melody in my head (Audiojungle)",
            "Moonstone_Boss_B",
            "Moonstone_Dungeon_1_B",
            "Night of the Hero (2.47)",
            "Niro",
            "Original_Theme_2_B",
            "Pretty Little Piano (AKA Mighty Oaks)",
            "Sad_1_B",
            "Sad_Theme_2_B",
            "Sky_Rats_B",
            "Stop To Think",
            "Story_Advancement_B",
            "Sunstone_Palace_B",
            "Victory_B",
            "Water Cave",
            "Yanhara"
        };

        /// <summary>
        /// Works the same way as IsAmbientTrack: a linear, exact-match search that returns false
        /// for null or unknown names.
        /// </summary>
        public static bool IsMusicTrack(string soundClipName)
        {
            for (var i = 0; i < _musicTrackNames.Length; i++)
            {
                if (_musicTrackNames[i] == soundClipName)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
