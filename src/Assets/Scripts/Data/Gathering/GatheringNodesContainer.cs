using System;

namespace Assets.Scripts.Data.Gathering {

  /// <summary>
  /// Container for Gathering Node data.
  /// </summary>
  [Serializable]
  public class GatheringNodesContainer : DataContainer<GatheringNodesContainer, GatheringNode> {
    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="GatheringNodesContainer"/> class.
    /// </summary>
    public GatheringNodesContainer() : base("gatheringNodes") {
    }
    #endregion
  }
}
