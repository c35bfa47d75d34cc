using Assets.Scripts.Audio;
using Assets.Scripts.Data.Quests;
using Assets.Scripts.Data.Gathering;
using System;
using UnityEngine;
using Assets.Scripts.Data.Items;
using Assets.Scripts.Game;

namespace Assets.Scripts.Data.Save {
  /// <summary>
  /// System save data.
  /// </summary>
	[Serializable]
  public class SystemSaveData {

    #region Fields
    /// <summary>
    /// The name of the last played music.
    /// </summary>
    public Music CachedMusic;
    /// <summary>
    /// Music to play when battle ends.
    /// </summary>
    public Music MusicBeforeBattle;
    /// <summary>
    /// The current music.
    /// </summary>
    public Music CurrentMusic;
    /// <summary>
    /// The battle music.
    /// </summary>
    public Music BattleMusic;
    /// <summary>
    /// The victory music.
    /// </summary>
    public Music VictoryMusic;
    /// <summary>
    /// Global switches.
    /// </summary>
    public bool[] Switches;
    /// <summary>
    /// Global variables.
    /// </summary>
    public int[] Variables;
    /// <summary>
    /// The id for the chat window's face.
    /// </summary>
    public int ChatWindowFaceId;
    /// <summary>
    /// The name of the chat window's face.
    /// </summary>
    public string ChatWindowFaceName;
    /// <summary>
    /// Whether the chat window's face has a horizontal flip applied.
    /// </summary>
    public bool ChatWindowFaceHorizontalFlip;
    /// <summary>
    /// Whether the chat window's face should be right aligned.
    /// </summary>
    public bool ChatWindowRightAlignFace;
    /// <summary>
    /// Whether the chat window should be transparent.
    /// </summary>
    public int ChatWindowTransparent;
    /// <summary>
    /// Whether or not the window should be positioned in such a way as to avoid
    /// overlapping the player.
    /// </summary>
    public int ChatWindowPreventOverlappingPlayer;
    /// <summary>
    /// Whether the vendor continues running events after a show message event.
    /// </summary>
    public int ChatWindowContinueEventsWhileShowing;
    /// <summary>
    /// The whether the chat window should display at the top, bottom, or middle of
    /// the screen.
    /// </summary>
    public int ChatWindowVerticalPosition;
    #endregion

    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="SystemSaveData"/> class.
    /// </summary>
    public SystemSaveData() {
      // A new save starts with the current music named "(OFF)". The other Music fields, the switch
      // and variable arrays and the face name stay null until assigned.
      this.CurrentMusic = new Music() {
        name = "(OFF)"
      };
      // The chat window settings are stored as ints, not bools. A new save starts with vertical
      // position 2, and the settings not set here start at 0.
      this.ChatWindowVerticalPosition = 2;
      // Overlap avoidance starts at 1 for a new save.
      this.ChatWindowPreventOverlappingPlayer = 1;
    }
    #endregion
  }
}
