namespace Assets.Scripts.Content
{
    /// <summary>
    /// Ids of the game's variables that the code reads or sets by name.
    /// The teleporters' variables run from Avenglar Town to the last one; 9 means the teleporter is on.
    /// </summary>
    public enum GameVariablesETG
    {
        Teleport_to_Avenglar_Town = 322,
        Teleport_to_Last_Teleporter_Seen = 333,
        Rotters_Stone_Curse_1_Index = 340
    }
}
