using UnityEngine;
using System;

namespace Assets.Scripts.Data.Gathering {

  /// <summary>
  /// Represents data for an item that can be gathered out in the world.
  /// </summary>
  [Serializable]
  public class GatheringNode {
    #region Fields
    /// <summary>
    /// The identifier.
    /// </summary>
    public int Id;
    /// <summary>
    /// The name of the gathering node for debugging/editing purposes, i.e. to
    /// help find the right one in the list in the database.
    /// </summary>
    public string EditorName;
    /// <summary>
    /// The item identifier.
    /// </summary>
    public int ItemId;
    /// <summary>
    /// The type of gathering node.
    /// </summary>
    public GatheringNodeType NodeType;
    /// <summary>
    /// Whether this node has an item.
    /// </summary>
    public bool HasNoItem;
    /// <summary>
    /// The minimum yield.
    /// </summary>
    public int MinYield;
    /// <summary>
    /// The maximum yield.
    /// </summary>
    public int MaxYield;
    /// <summary>
    /// Whether the horn of plenty can affect the drop amount.
    /// </summary>
    public bool CanBeAffectedByHornOfPlentyRelic;
    /// <summary>
    /// Whether this gathering node is two tiles tall instead of just one.
    /// </summary>
    public bool IsExtraTall;
    /// <summary>
    /// The respawn time in minutes.
    /// </summary>
    public int RespawnTimeInMinutes;
    /// <summary>
    /// Whether a timer should run, holding off on running the associated event
    /// to so that some kind of animation or other effect may play out first.
    /// </summary>
    public bool RunCommonEventAfterPayload;
    /// <summary>
    /// The common event to run after the item is received and any animation plays out.
    /// </summary>
    public int PostPayloadCommonEventId;
    /// <summary>
    /// The type of animation to play.
    /// </summary>
    public int AnimationType;
    /// <summary>
    /// Whether to not play a particle effect at the same time.
    /// </summary>
    public bool NoParticleEffect;
    /// <summary>
    /// The direction to face when harvesting.
    /// </summary>
    public int NewPlayerDirectionBeforeHarvesting;
    /// <summary>
    /// The event layer to apply before harvesting.
    /// </summary>
    public EventLayer EventLayerBeforeHarvesting;
    /// <summary>
    /// The event layer to apply after harvesting.
    /// </summary>
    public EventLayer EventLayerAfterHarvesting;
    /// <summary>
    /// Name of the spritesheet that contains the unspoiled sprites.
    /// </summary>
    public string UnspoiledSpritesheetName;
    /// <summary>
    /// The frame on the unspoiled spritesheet.
    /// </summary>
    public int UnspoiledSpritesheetFrame;
    /// <summary>
    /// Whether the pattern and direction matter to use this sprite.
    /// </summary>
    public bool UnspoiledAnyPatternOrDirection;
    /// <summary>
    /// The pattern of the unspoiled sprites.
    /// </summary>
    public int UnspoiledSpritesheetPattern;
    /// <summary>
    /// The direction on the unspoiled spritesheet.
    /// </summary>
    public int UnspoiledSpritesheetDirection;
    /// <summary>
    /// Whether this resource node can be harvested twice.
    /// </summary>
    public bool CanBeHarvestedTwice;
    /// <summary>
    /// The name of the sprite used for the halfway habvested state.
    /// </summary>
    public string HalfwayHarvestedSpriteName;
    /// <summary>
    /// The frame on the spritesheet used for the halfway harvested state.
    /// </summary>
    public int HalfwayHarvestedSpritesheetFrame;
    /// <summary>
    /// The pattern on the spritesheet used for the halfway harvested state.
    /// </summary>
    public int HalfwaySpritesheetPattern;
    /// <summary>
    /// The direction on the spritesheet used for the halfway harvested state.
    /// </summary>
    public int HalfwaySpritesheetDirection;
    /// <summary>
    /// The spritesheet texture.
    /// </summary>
    public string HarvestedSpriteName;
    /// <summary>
    /// The frame on the spritesheet for the harvested state.
    /// </summary>
    public int HarvestedSpritesheetFrame;
    /// <summary>
    /// The pattern on the spritesheet for the harvested state.
    /// </summary>
    public int HarvestedSpritesheetPattern;
    /// <summary>
    /// The direction on the spritesheet for the harvested state.
    /// </summary>
    public int HarvestedSpritesheetDirection;
		#endregion
	}
}
