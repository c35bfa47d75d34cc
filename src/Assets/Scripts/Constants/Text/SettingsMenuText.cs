namespace Assets.Scripts.Constants.Text {

  /// <summary>
  /// Text that appears during the settings menu.
  /// </summary>
  public sealed class SettingsMenuText {
    #region Tab Labels
    /// <summary>
    /// The tab label general.
    /// </summary>
    public const string TabLabelGeneral = "GeneralMenuLabel";
    /// <summary>
    /// The tab label video.
    /// </summary>
    public const string TabLabelVideo = "VideoMenuLabel";
    /// <summary>
    /// The tab label controls.
    /// </summary>
    public const string TabLabelControls = "ControlsMenuLabel";
    /// <summary>
    /// The name of the tab label audio.
    /// </summary>
    public const string TabLabelAudio = "AudioMenuLabel";
    /// <summary>
    /// The name of the tab label input.
    /// </summary>
    public const string TabLabelInput = "InputMenuLabel";
    #endregion

    #region Settings Menu Text
    /// <summary>
    /// The label colorblind mode.
    /// </summary>
    public const string LabelColorblindMode = "Colorblind Mode:";
    /// <summary>
    /// The label difficulty mode.
    /// </summary>
    public const string LabelDifficultyMode = "Difficulty Mode:";
    /// <summary>
    /// The label show tutorials.
    /// </summary>
    public const string LabelShowTutorials = "Show Tutorials:";
    /// <summary>
    /// The label flash intensity.
    /// </summary>
    public const string LabelFlashIntensity = "Flash Intensity:";
    /// <summary>
    /// The flash intensity minimum.
    /// </summary>
    public const string FlashIntensityMinimum = "Low";
    /// <summary>
    /// The flash intensity maximum.
    /// </summary>
    public const string FlashIntensityMaximum = "High";
    /// <summary>
    /// The aspect ratio 16x9.
    /// </summary>
    public const string AspectRatio16x9 = "16:9";
    /// <summary>
    /// The aspect ratio 16x10.
    /// </summary>
    public const string AspectRatio16x10 = "16:10";
    /// <summary>
    /// The aspect ratio 4x3.
    /// </summary>
    public const string AspectRatio4x3 = "4:3";
    /// <summary>
    /// The automatic.
    /// </summary>
    public const string AspectRatioAutomatic = "Automatic";
    /// <summary>
    /// The label aspect ratio.
    /// </summary>
    public const string LabelAspectRatio = "Aspect Ratio:";
    /// <summary>
    /// The label display buttons.
    /// </summary>
    public const string LabelDisplayButtons = "Display Buttons:";
    /// <summary>
    /// The name of the display buttons input type keyboard.
    /// </summary>
    public const string InputTypeKeyboard = "Keyboard";
    /// <summary>
    /// The name of the display buttons input type switch.
    /// </summary>
    public const string InputTypeSwitch = "Switch";
    /// <summary>
    /// The name of the display buttons input type playstation.
    /// </summary>
    public const string InputTypePlaystation = "Playstation";
    /// <summary>
    /// The name of the display buttons input type xbox.
    /// </summary>
    public const string InputTypeXbox = "Xbox";
    /// <summary>
    /// The name of the label action.
    /// </summary>
    public const string LabelResetControls = "Restore Default Controls";
    /// <summary>
    /// The name of the label touchjoystickposition.
    /// </summary>
    public const string LabelTouchJoystickPosition = "Touch Joystick Position:";
    /// <summary>
    /// The name of the touch joystick position type anchored.
    /// </summary>
    public const string TouchJoystickAnchoredPosition = "Anchored";
    /// <summary>
    /// The name of the touch joystick position type follow finger.
    /// </summary>
    public const string TouchJoystickFollowFingerPosition = "Follow Finger";
    /// <summary>
    /// The name of the label hidetouchjoystick.
    /// </summary>
    public const string LabelHideTouchJoystick = "Hide Touch Joystick:";
    /// <summary>
    /// The name of the label hide touch buttons.
    /// </summary>
    public const string LabelHideTouchButtons = "Hide Touch Buttons:";
    /// <summary>
    /// The name of the enable touch for ok.
    /// </summary>
    public const string EnableTouchForOk = "Enable Tap for OK:";
    /// <summary>
    /// The label master volume.
    /// </summary>
    public const string LabelMasterVolume = "Master Volume:";
    /// <summary>
    /// The label ambient volume.
    /// </summary>
    public const string LabelAmbientVolume = "Ambient Volume:";
    /// <summary>
    /// The label music volume.
    /// </summary>
    public const string LabelMusicVolume = "Music Volume:";
    /// <summary>
    /// The label sound effects volume.
    /// </summary>
    public const string LabelSoundEffectsVolume = "Sound Effects Volume:";
    #endregion
  }
}
