/*
 * Names skill scopes, and every member carries a Description attribute with its display text. Some
 * texts differ from the member names: SingleDeadAlly reads "Single Fallen Ally" and
 * SingleAllyDeadOrAlive reads "Single Ally (Alive or Fallen)". Self is value 0 and the default.
 */
using System.ComponentModel;

namespace Assets.Scripts.Data
{
    public enum SkillScope
    {
        [Description("Self")]
        Self,
        [Description("Single Enemy")]
        SingleEnemy,
        [Description("All Enemies")]
        AllEnemies,
        [Description("One or All Enemies")]
        OneOrAllEnemies,
        [Description("Single Unscouted Enemy")]
        SingleUnscoutedEnemy,
        [Description("All Unscouted Enemies")]
        AllUnscoutedEnemies,
        [Description("Single Ally")]
        SingleAlly,
        [Description("Single Fallen Ally")]
        SingleDeadAlly,
        [Description("Single Ally (Alive or Fallen)")]
        SingleAllyDeadOrAlive,
        [Description("All Allies")]
        AllAllies,
        [Description("One or All Allies")]
        OneOrAllAllies,
        [Description("Anyone")]
        Anyone,
        [Description("Everyone")]
        Everyone
    }
}
