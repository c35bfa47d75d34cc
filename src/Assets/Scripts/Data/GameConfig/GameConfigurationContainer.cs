using System;

namespace Assets.Scripts.Data.GameConfig {

  /// <summary>
  /// Container class for the game configuration data.
  /// </summary>
	[Serializable]
  public class GameConfigurationContainer : DataContainer<GameConfigurationContainer, GameConfiguration> {
    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="GameConfigurationContainer"/> class.
    /// </summary>
    public GameConfigurationContainer() : base("gameConfiguration") {
    }
    #endregion
  }
}
