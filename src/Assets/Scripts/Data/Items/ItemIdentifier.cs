namespace Assets.Scripts.Data.Items
{
    /// <summary>
    /// Ids of the items the code handles by name; they match the ids in the items data.
    /// </summary>
    public enum ItemIdentifier
    {
        UpgradeStoneArcane = 1099,
        UpgradeStoneArcher = 1259,
        UpgradeStoneWarrior = 1260,
        UpgradeStoneBard = 1261,
        UpgradeStoneMage = 1262,

        Talon = 1300,
        Arrowhead = 1301,
        Scale = 1302,
        Scroll = 1303,
        Quill = 1304,
        Tablet = 1305,
        Codex = 1306,
        Cake = 1307,
        RelicBread = 1308,
        Compass = 1309,
        Doll = 1310,
        Horn = 1311,
        Goblet = 1312,
        Charm = 1313,
        Necklace = 1314,
        Pendant = 1315,
        Locket = 1316,
        Medallion = 1317,
        Sword = 1318,
        Berries = 1319,
        Apple = 1320,
        HolyFragment = 1321,

        DisentegrationAmulet = 1330,
        GargoyleKey = 1331,
        Tobaccowad = 1332,
        Journal = 1333,
        Seal = 1334,
        Kanitos15 = 1335,

        // A loaded save turns each old item into the one after it (Bread into RelicBread).
        WeatheredRuststone = 1340,
        SageWhetstone = 1341,
        RustyHardening = 1342,
        QuakeStudBracelet = 1343,
        Bread = 1344
    }
}
