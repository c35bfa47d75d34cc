namespace Assets.Scripts.Data
{
    /// <summary>
    /// RPG Maker 2003's move route command codes that carry parameters.
    /// </summary>
    public enum InstructionSet
    {
        SwitchOn = 0x20,
        SwitchOff = 0x21,
        ChangeGraphic = 0x22,
        PlaySound = 0x23
    }
}
