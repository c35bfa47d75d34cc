/*
 * Pairs PlayerPreset entries with the name "debugPlayerPresets", handed to the DataContainer base
 * constructor.
 */
using Assets.Scripts.Data;

namespace Assets.Scripts.Testing
{
    [System.Serializable]
    public class PlayerPresetsContainer : DataContainer<PlayerPresetsContainer, PlayerPreset>
    {
        public PlayerPresetsContainer() : base("debugPlayerPresets")
        {

        }
    }
}
