/*
 * Builds and runs a tabbed settings screen inside one window, with General, optional Input,
 * Controls, Audio and Video pages. Start lays out the tabs and header, builds each page as a list
 * of ControlMenuRow objects, then shows page 0 with focus on the tab strip. Each frame, Update
 * first gives the frame to a pending confirmation, an open Twitch channel form or an active key
 * binding. Otherwise it copies control values into CustomSettings and uses input either to move
 * between tabs or to move a row and column cursor within the current page. Closing saves
 * CustomSettings, and Dispose tears down every control the pages created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Audio;
using Assets.Scripts.Config;
using Assets.Scripts.Graphics;
using Assets.Scripts.Input;
using static Assets.Scripts.Input.GameMapping;
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using Assets.Scripts.UI.Windows;
using UnityEngine;
using Rect = UnityEngine.Rect;

using Assets.Scripts.Game;

namespace Assets.Scripts.UI.Menus
{
	/// <summary>
	/// Scene whose focus is either the tab strip or the content of the current page, tracked by
	/// _selectingTab. The darkening overlays mark whichever of the two areas does not have focus.
	/// </summary>
	public class SettingsMenu : MenuScene
	{
		private const int HOTKEY_ROW_HEIGHT = 12;
		private const int HOTKEY_CELL_WIDTH = 54;
		private SideScrollSelector<AspectRatio> _aspectRatioSelector;
		private SideScrollSelector<HighlightColor> _highlightColorSelector;
		private SideScrollSelector<string> _touchJoystickPositionSelector;

		/// <summary>
		/// Indexes the current page's row list with _rowIndex, so _rowIndex must stay inside that
		/// list; ShowPage sets it back to 0 when the page changes.
		/// </summary>
		private ControlMenuRow CurrentRow => CurrentControlRows[_rowIndex];

		private ListColumn CurrentColumn
		{
			get
			{
				ControlMenuRow row = CurrentRow;
				// Rows that only hold content, such as a plain checkbox or slider row, have no
				// columns, so this returns null and the Action press in Update does nothing for
				// them.
				return row.Columns.Count <= _columnIndex ? null : row.Columns[_columnIndex];
			}
		}

		private List<ControlMenuRow> CurrentControlRows
		{
			get
			{
				// Pages are matched against the stored page indices rather than by position,
				// because the Input page is absent on some platforms and the other pages shift
				// down. Any index that matches none of these falls through to the video rows.
				if (_currentPageIndex == _generalPageIndex)
				{
					return _generalRows;
				}

				if (_currentPageIndex == _inputPageIndex)
				{
					return _inputsRows;
				}

				if (_currentPageIndex == _controlsPageIndex)
				{
					return _controlsRows;
				}

				if (_currentPageIndex == _audioPageIndex)
				{
					return _audioRows;
				}
				return _videoRows;
			}
		}

		private int _generalPageIndex;

		private int _inputPageIndex;

		private int _controlsPageIndex;

		private int _audioPageIndex;

		private int _videoPageIndex;

		private TextBlock _headerLabel;

		private GameObject _categoryHeaderDividerLine;

		/// <summary>
		/// True while the cursor is on the tab strip; false while it is inside the current page's
		/// rows.
		/// </summary>
		private bool _selectingTab;

		private GameObject _tabsAlpha;

		private GameObject _contentAreaAlpha;

		/// <summary>
		/// Cursor row within CurrentControlRows; _columnIndex below is the cursor column within
		/// that row's Columns.
		/// </summary>
		private int _rowIndex;

		private int _columnIndex;

		private List<ControlMenuRow> _inputsRows;

		private List<ControlMenuRow> _controlsRows;

		private List<ControlMenuRow> _generalRows;

		private List<ControlMenuRow> _videoRows;

		private Checkbox _colorblindMode;

		private Checkbox _showTutorial;

		private Checkbox _twitchMode;

		private TextBlock _twitchChannelName;

		/// <summary>
		/// Set while the external Twitch channel form is open; Update waits for the form to close
		/// and then syncs the channel label.
		/// </summary>
		private bool _showingTwitchForm;

		private SideScrollSelector<DifficultyMode> _difficultyModeSelector;

		private SideScrollSelector<Language> _languageSelector;

		private List<ControlMenuRow> _audioRows;

		private Slider _flashIntensitySlider;

		private Slider _overallVolumeSlider;

		private Slider _musicVolumeSlider;

		private Slider _ambientVolumeSlider;

		private Slider _soundEffectsVolumeSlider;

		private GameObject _menu;

		private int MinX => 8;

		private int _currentPageIndex;

		private List<TextTab> _tabs;

		private List<string> _tabNames;

		private Window _window;

		private SideScrollSelector<GamepadLayoutType> _gamepadLayoutSelector;

		private TextBlock _restoreDefaultControlsButtonText;

		private bool _updateGamepadLayoutsOnNextUpdate;

		private ButtonTooltip _viewOptionsButtonTooltip;

		private List<ButtonTooltip> _buttonTooltips;

		private HotkeyListWindow _hotkeyListWindow;

		private GameManager _gameManager;

		private int _tabHeight;

		/// <summary>
		/// Set while the restore-defaults confirmation is showing; while it is set, Update sends
		/// all input to the confirmation window.
		/// </summary>
		private bool _awaitingConfirmation;

		private ConfirmationWindow _confirmationWindow;

		private Checkbox _enableTouchInput;

		private Checkbox _hideTouchJoystick;

		private Checkbox _moveTouchJoystickToTouchPosition;

		private Checkbox _hideTouchButtons;

		private Checkbox _enableTouchForOk;

		public override void Start()
		{
			base.Start();
			// Stops here when the base scene reports it cannot start, leaving every field unset.
			if (!CanStart)
			{
				return;
			}
			_generalPageIndex = 0;
			if (PlatformSettings.IncludeInputSettings)
			{
				_inputPageIndex = 1;
				_controlsPageIndex = 2;
				_audioPageIndex = 3;
				_videoPageIndex = 4;
			}
			else
			{
				_controlsPageIndex = 1;
				_audioPageIndex = 2;
				_videoPageIndex = 3;
				// Without the Input page the other indices shift down by one. Only four tabs exist
				// then, so 99 is beyond any tab index and no page ever compares equal to the input
				// index.
				_inputPageIndex = 99;
			}
			int x = 0;
			int windowY = 15;
			// Draw depth shared by the tabs and tooltips; the header uses z + 2, and page controls
			// set their own value.
			int z = 32501;
			_tabNames = new List<string>();
			_buttonTooltips = new List<ButtonTooltip>();
			_buttonTooltips.Add(new ButtonTooltip(HorizontalAlignment.Left, VerticalAlignment.Top, z, GameButton.Left, "Previous Category"));
			_buttonTooltips.Add(new ButtonTooltip(HorizontalAlignment.Right, VerticalAlignment.Top, z, GameButton.Right, "Next Category"));
			ButtonTooltip backButtonTooltip = new ButtonTooltip(HorizontalAlignment.Right, VerticalAlignment.Bottom, z, GameButton.Cancel, "Back");
			_buttonTooltips.Add(backButtonTooltip);
			_viewOptionsButtonTooltip = new ButtonTooltip(HorizontalAlignment.Left, VerticalAlignment.Bottom, z, GameButton.Action, "View Options");
			_window = new Window(string.Empty, 0, WindowCorner.Bejeweled, WindowCorner.Bejeweled, WindowCorner.Bejeweled, WindowCorner.Bejeweled);
			_window.UpdatePositionAndBounds(0, windowY, 320, 210);
			_window.ShowFrameAndBackground = true;
			_tabs = new List<TextTab>();
			_tabHeight = 18;
			// Tab width divides the 320-pixel window evenly: five tabs give 64 pixels each, four
			// give 80.
			int tabCount = 4 + (PlatformSettings.IncludeInputSettings ? 1 : 0);
			int tabWidth = 320 / tabCount;
			_tabNames.Add("GeneralMenuLabel");
			_tabs.Add(new TextTab(x, windowY, z, tabWidth, _tabHeight, _tabNames[_tabNames.Count - 1]));
			x += tabWidth;
			if (PlatformSettings.IncludeInputSettings)
			{
				_tabNames.Add("InputMenuLabel");
				_tabs.Add(new TextTab(x, windowY, z, tabWidth, _tabHeight, _tabNames[_tabNames.Count - 1]));
				x += tabWidth;
			}
			_tabNames.Add("ControlsMenuLabel");
			_tabs.Add(new TextTab(x, windowY, z, tabWidth, _tabHeight, _tabNames[_tabNames.Count - 1]));
			x += tabWidth;
			_tabNames.Add("AudioMenuLabel");
			// The Audio tab is one pixel narrower and x advances by the same amount. With five
			// tabs the Video tab starts at 255 instead of 256; with four tabs it starts at 239.
			_tabs.Add(new TextTab(x, windowY, z, tabWidth - 1, _tabHeight, _tabNames[_tabNames.Count - 1]));
			x += tabWidth - 1;
			_tabNames.Add("VideoMenuLabel");
			_tabs.Add(new TextTab(x, windowY, z, tabWidth, _tabHeight, _tabNames[_tabNames.Count - 1]));
			// Overlay that darkens the tab strip while the page content has focus;
			// BeginSelectingContent turns it on.
			_tabsAlpha = TransitionManager.CreateAlphaWindow(2, windowY + 2, 316, _tabHeight, new Color(0f, 0f, 0f, DARKEN_LAYER_OPACITY));
			int headerRowHeight = 11;
			// Content starts below the tabs plus two header rows: 15 + 18 + 11 * 2 + 2 = 57. That
			// gives the content overlay a height of 225 - 57 - 2 = 166.
			int contentAreaY = windowY + _tabHeight + headerRowHeight * 2 + 2;
			_contentAreaAlpha = TransitionManager.CreateAlphaWindow(2, contentAreaY, 316, 225 - contentAreaY - 2, new Color(0f, 0f, 0f, DARKEN_LAYER_OPACITY));
			_confirmationWindow = new ConfirmationWindow(new string[1] { "Are you sure?" }, null, 32581, showAlpha: false);
			int headerX = 8;
			// Header text sits at 23 + 18 = 41, the divider one header row lower at 52, and page
			// rows start one more row lower at 63.
			int y = 23 + _tabHeight;
			_headerLabel = new TextBlock(headerX, y, z + 2, string.Empty, GameFont.GetColor(SystemColor.ColorDefault), GameFontType.MenuHeader);
			y += headerRowHeight;
			_categoryHeaderDividerLine = SpriteUtility.CreateSprite(headerX - 1, y, z + 2, ResourceUtility.LoadTexture("Menus", "ItemMenu_DividerBar"));
			y += headerRowHeight;
			CreateGeneralPage(y);
			// The Input page must be built before the Controls page. CreateControlsPage calls
			// PopulateHotkeyList and OnGamepadLayoutChanged, which read _gamepadLayoutSelector.
			// While that field is null, the hotkey colours fall back to the keyboard style and the
			// layout callback does nothing.
			if (PlatformSettings.IncludeInputSettings)
			{
				CreateInputPage(y);
			}
			CreateControlsPage(y);
			CreateAudioPage(y);
			CreateVideoPage(y);
			// Opens on the General page with focus on the tab strip, so the content overlay stays
			// visible until the player enters the page.
			ShowPage(0);
			BeginSelectingTabs();
		}

		/// <summary>
		/// Moves focus to the tab strip: the content area is darkened, the tabs are not, and the
		/// View Options tooltip is shown.
		/// </summary>
		private void BeginSelectingTabs()
		{
			_selectingTab = true;
			_tabsAlpha.SetActive(value: false);
			_contentAreaAlpha.SetActive(value: true);
			_viewOptionsButtonTooltip.Visible = true;
		}

		/// <summary>
		/// Moves focus into the page: the tabs are darkened instead and the View Options tooltip is
		/// hidden.
		/// </summary>
		private void BeginSelectingContent()
		{
			_selectingTab = false;
			_tabsAlpha.SetActive(value: true);
			_contentAreaAlpha.SetActive(value: false);
			_viewOptionsButtonTooltip.Visible = false;
		}

		/// <summary>
		/// Switches the visible page by setting each control's visibility from a comparison with
		/// its page index, so every page is refreshed on each call, not just the old and new ones.
		/// pageIndex indexes both _tabNames and _tabs, whose order matches the page indices set in
		/// Start.
		/// </summary>
		private void ShowPage(int pageIndex)
		{
			_currentPageIndex = pageIndex;
			_headerLabel.SetText(_tabNames[pageIndex]);
			// The input rows exist only when the platform includes input settings. The
			// restore-defaults label is reset to the default colour so it does not stay
			// highlighted after leaving the page.
			if (_inputsRows != null)
			{
				_inputsRows.ForEach(delegate(ControlMenuRow x)
				{
					x.Content.ForEach(delegate(IUIElement c)
					{
						c.Visible = _currentPageIndex == _inputPageIndex;
					});
				});
				_restoreDefaultControlsButtonText.SetColor(GameFont.GetColor(SystemColor.ColorDefault));
			}
			_controlsRows.ForEach(delegate(ControlMenuRow x)
			{
				x.Content.ForEach(delegate(IUIElement c)
				{
					c.Visible = _currentPageIndex == _controlsPageIndex;
				});
			});
			_generalRows.ForEach(delegate(ControlMenuRow x)
			{
				x.Content.ForEach(delegate(IUIElement c)
				{
					c.Visible = _currentPageIndex == _generalPageIndex;
				});
			});
			_audioRows.ForEach(delegate(ControlMenuRow x)
			{
				x.Content.ForEach(delegate(IUIElement c)
				{
					c.Visible = _currentPageIndex == _audioPageIndex;
				});
			});
			if (_videoRows != null)
			{
				_videoRows.ForEach(delegate(ControlMenuRow x)
				{
					x.Content.ForEach(delegate(IUIElement c)
					{
						c.Visible = _currentPageIndex == _videoPageIndex;
					});
				});
			}
			// Resets the row cursor, and the column with it, when the row is not already the
			// first.
			if (_rowIndex != 0)
			{
				_rowIndex = 0;
				_columnIndex = 0;
			}
			// The hotkey list is active only on the Controls page; Update also re-activates it
			// there each frame.
			_hotkeyListWindow.Active = _currentPageIndex == _controlsPageIndex;
			_tabs.ForEach(delegate(TextTab x)
			{
				x.Highlighted = false;
			});
			_tabs[_currentPageIndex].Highlighted = true;
		}

		/// <summary>
		/// Builds the General rows starting at y, advancing y after each row. The difficulty and
		/// Twitch rows are added only when their condition holds, so row positions and indices
		/// differ between runs.
		/// </summary>
		private void CreateGeneralPage(int y)
		{
			_generalRows = new List<ControlMenuRow>();
			int rowHeight = 16;
			int labelGap = 4;
			int labelWidth = 95;
			int minX = MinX;
			int z = 32506;
			ControlMenuRow languageRow = new ControlMenuRow();
			UsableOption<Language>[] languageOptions = new UsableOption<Language>[2]
			{
				new UsableOption<Language>(Language.English, SystemColor.ColorDefault, "English"),
				new UsableOption<Language>(Language.Japanese, SystemColor.ColorDefault, "Japanese")
			};
			languageRow.Content.Add(new SelectableTextBlock(minX, y, z, "Language:", GameFont.GetColor(SystemColor.ColorCritical), GameFontType.MenuText, false));
			// The selector sits right of the label at MinX + 95 + 4 = 107, one pixel higher than
			// the label. Its change callback writes the language to CustomSettings, applies it
			// through Localization and records that a language has been chosen.
			_languageSelector = new SideScrollSelector<Language>(minX + labelWidth + labelGap, y - 1, z, languageOptions, GameFont.GetColor(SystemColor.ColorDefault), false, false, delegate
			{
				CustomSettings.Language = _languageSelector.SelectedValue;
				Localization.SetLanguage(CustomSettings.Language);
				CustomSettings.HasSelectedLanguage = true;
			});
			_languageSelector.SetSelectedValue(CustomSettings.Language, true);
			languageRow.Content.Add(_languageSelector);
			_generalRows.Add(languageRow);
			y += rowHeight + 1;
			// Difficulty can only be changed while a playthrough is active. Otherwise
			// _difficultyModeSelector stays null and OnDifficultyModeChanged does nothing.
			if (PlayerSettings.PlaythroughCurrentlyActive)
			{
				ControlMenuRow difficultyRow = new ControlMenuRow();
				UsableOption<DifficultyMode>[] difficultyOptions = new UsableOption<DifficultyMode>[4]
				{
					new UsableOption<DifficultyMode>(DifficultyMode.Expert, SystemColor.ColorDefault, "Expert"),
					new UsableOption<DifficultyMode>(DifficultyMode.Hard, SystemColor.ColorDefault, "Hard"),
					new UsableOption<DifficultyMode>(DifficultyMode.Normal, SystemColor.ColorDefault, "Normal"),
					new UsableOption<DifficultyMode>(DifficultyMode.Story, SystemColor.ColorDefault, "Story")
				};
				difficultyRow.Content.Add(new SelectableTextBlock(minX, y, z, "Difficulty Mode:", GameFont.GetColor(SystemColor.ColorCritical), GameFontType.MenuText, false));
				_difficultyModeSelector = new SideScrollSelector<DifficultyMode>(minX + labelWidth + labelGap, y - 1, z, difficultyOptions, GameFont.GetColor(SystemColor.ColorDefault), false, false, delegate
				{
					OnDifficultyModeChanged();
				});
				_difficultyModeSelector.SetSelectedValue(MainData.PlayerData.DifficultyMode);
				difficultyRow.Content.Add(_difficultyModeSelector);
				_generalRows.Add(difficultyRow);
				y += rowHeight + 1;
			}
			// This row has no columns, so the Action press in Update does not reach it; the
			// checkbox value is copied into CustomSettings.ShowTutorialMessages every frame in
			// Update.
			_showTutorial = new Checkbox(minX, y, CustomSettings.ShowTutorialMessages, "Show Tutorials:", labelWidth);
			_generalRows.Add(new ControlMenuRow
			{
				Content = new List<IUIElement>(new Checkbox[1] { _showTutorial })
			});
			y += rowHeight;
			// Flash intensity ranges from 1 to 4 and is copied back to CustomSettings each frame,
			// like the checkbox above.
			_flashIntensitySlider = new Slider(MinX, y, 1, 4, CustomSettings.FlashIntensity, "Flash Intensity:", labelWidth, "Low", "High");
			_generalRows.Add(new ControlMenuRow
			{
				Content = new List<IUIElement>(new Slider[1] { _flashIntensitySlider })
			});
			y += rowHeight;
			_colorblindMode = new Checkbox(minX, y, CustomSettings.ColorblindMode, "Colorblind Mode:", labelWidth);
			_generalRows.Add(new ControlMenuRow
			{
				Content = new List<IUIElement>(new Checkbox[1] { _colorblindMode })
			});
			y += rowHeight;
			// Creates one option per HighlightColor enum value, each drawn in its own highlight
			// colour and labelled with the enum name, so new enum members appear here without
			// further changes.
			List<UsableOption<HighlightColor>> highlightColorOptions = ((IEnumerable<HighlightColor>)Enum.GetValues(typeof(HighlightColor))).Cast<HighlightColor>().Select((HighlightColor e) => new UsableOption<HighlightColor>(e, GameFont.GetHighlightColor(e), e.ToString())).ToList();
			_highlightColorSelector = new SideScrollSelector<HighlightColor>(MinX + labelWidth + labelGap, y - 1, z, highlightColorOptions, GameFont.GetColor(SystemColor.ColorDefault), false, false, delegate
			{
				OnHighlightColorChanged();
			});
			_highlightColorSelector.SetSelectedValue(CustomSettings.HighlightColor);
			_generalRows.Add(new ControlMenuRow
			{
				Content = new List<IUIElement>
				{
					new SelectableTextBlock(MinX, y, z, "Highlight Color:", GameFont.GetColor(SystemColor.ColorCritical)),
					_highlightColorSelector
				}
			});
			y += rowHeight;
			// Looked up by scene object name; the Twitch row and its handler use this component to
			// read the channel and switch the mode.
			_gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
			if (PlatformSettings.TwitchEnabled)
			{
				_twitchMode = new Checkbox(minX, y, _gameManager.TwitchModeEnabled, "Twitch:", labelWidth);
				_twitchChannelName = new TextBlock(minX + labelWidth + 24, y, z, _gameManager.TwitchChannel)
				{
					DoNotLocalize = true
				};
				_generalRows.Add(new ControlMenuRow
				{
					Content = new List<IUIElement>
					{
						_twitchMode,
						_twitchChannelName
					},
					Columns = new List<ListColumn>
					{
						new ListColumn
						{
							// When the checkbox reads off, the external channel form is opened,
							// and Update finishes the flow once the form closes. When the checkbox
							// reads on, the channel label is cleared and Twitch mode is turned
							// off.
							InputHandler = delegate
							{
								if (!_twitchMode.Value)
								{
									_showingTwitchForm = true;
									TwitchChannelFormHandler.ShowTwitchChannelForm();
								}
								else
								{
									_twitchChannelName.SetText(string.Empty);
									_gameManager.DeactivateTwitchMode();
								}
							}
						}
					}
				});
			}
		}

		/// <summary>
		/// Builds the Video rows. Each toggle row pairs a checkbox display with a column whose
		/// handler flips the stored setting. Captions for the Disable flags show the inverse value,
		/// so a checked box means the feature is on.
		/// </summary>
		private void CreateVideoPage(int y)
		{
			_videoRows = new List<ControlMenuRow>();
			int itemWidth = 115;
			int rowHeight = 16;
			int labelGap = 4;
			int minX = MinX;
			int z = 32506;
			// Fullscreen and aspect ratio are left out on platforms with limited video settings,
			// so the remaining rows start higher.
			if (!PlatformSettings.IncludeLimitedVideoSettings)
			{
				_videoRows.Add(new ControlMenuRow
				{
					Content = new List<IUIElement>
					{
						new Checkbox(minX, y, Screen.fullScreen, "Fullscreen:", itemWidth)
					},
					Columns = new List<ListColumn>
					{
						new ListColumn
						{
							InputHandler = delegate
							{
								// Toggles Unity's Screen.fullScreen directly rather than going
								// through CustomSettings.
								Screen.fullScreen = !Screen.fullScreen;
							}
						}
					}
				});
				y += rowHeight;
				UsableOption<AspectRatio>[] aspectRatioOptions = new UsableOption<AspectRatio>[4]
				{
					new UsableOption<AspectRatio>(AspectRatio.Automatic, SystemColor.ColorDefault, "Automatic"),
					new UsableOption<AspectRatio>(AspectRatio.Ratio16x9, SystemColor.ColorDefault, "16:9"),
					new UsableOption<AspectRatio>(AspectRatio.Ratio16x10, SystemColor.ColorDefault, "16:10"),
					new UsableOption<AspectRatio>(AspectRatio.Ratio4x3, SystemColor.ColorDefault, "4:3")
				};
				// The selector x is MinX + 115 + 4 = 127, further right than on other pages
				// because video labels use a 115-pixel width.
				_aspectRatioSelector = new SideScrollSelector<AspectRatio>(MinX + itemWidth + labelGap, y - 1, z, aspectRatioOptions, GameFont.GetColor(SystemColor.ColorDefault), false, false, delegate
				{
					OnAspectRatioSelectionChanged();
				});
				_aspectRatioSelector.SetSelectedValue(CustomSettings.ForcedAspectRatio);
				_videoRows.Add(new ControlMenuRow
				{
					Content = new List<IUIElement>
					{
						new SelectableTextBlock(MinX, y, z, "Aspect Ratio:", GameFont.GetColor(SystemColor.ColorCritical)),
						_aspectRatioSelector
					}
				});
				y += rowHeight;
			}
			_videoRows.Add(new ControlMenuRow
			{
				Content = new List<IUIElement>
				{
					new Checkbox(minX, y, !CustomSettings.DisableWeather, "Weather On:", itemWidth)
				},
				Columns = new List<ListColumn>
				{
					new ListColumn
					{
						InputHandler = delegate
						{
							CustomSettings.DisableWeather = !CustomSettings.DisableWeather;
							// Besides storing the flag, the active game screen is told to toggle
							// weather immediately.
							GameScreen.Instance.ToggleWeather();
						}
					}
				}
			});
			y += rowHeight;
			_videoRows.Add(new ControlMenuRow
			{
				Content = new List<IUIElement>
				{
					new Checkbox(minX, y, !CustomSettings.DisablePixelPerfect, "Pixel Perfect:", itemWidth)
				},
				Columns = new List<ListColumn>
				{
					new ListColumn
					{
						InputHandler = delegate
						{
							CustomSettings.DisablePixelPerfect = !CustomSettings.DisablePixelPerfect;
						}
					}
				}
			});
			y += rowHeight;
			_videoRows.Add(new ControlMenuRow
			{
				Content = new List<IUIElement>
				{
					new Checkbox(minX, y, CustomSettings.FastBattleAnimations, "Fast Battle Animations:", itemWidth)
				},
				Columns = new List<ListColumn>
				{
					new ListColumn
					{
						InputHandler = delegate
						{
							CustomSettings.FastBattleAnimations = !CustomSettings.FastBattleAnimations;
						}
					}
				}
			});
			y += rowHeight;
		}

		/// <summary>
		/// Builds the Input page: the button-icon layout selector, a restore-defaults action, and
		/// touch options when the platform supports touch.
		/// </summary>
		private void CreateInputPage(int y)
		{
			_menu = new GameObject
			{
				name = "Controls menu"
			};
			_inputsRows = new List<ControlMenuRow>();
			int z = 32506;
			int rowHeight = 14;
			int labelWidth = 95;
			int labelGap = 4;
			ControlMenuRow row = new ControlMenuRow();
			UsableOption<GamepadLayoutType>[] gamepadLayoutOptions = new UsableOption<GamepadLayoutType>[4]
			{
				new UsableOption<GamepadLayoutType>(GamepadLayoutType.Keyboard, SystemColor.ColorDefault, "Keyboard"),
				new UsableOption<GamepadLayoutType>(GamepadLayoutType.Playstation, SystemColor.ColorDefault, "Playstation"),
				new UsableOption<GamepadLayoutType>(GamepadLayoutType.Xbox, SystemColor.ColorDefault, "Xbox"),
				new UsableOption<GamepadLayoutType>(GamepadLayoutType.Switch, SystemColor.ColorDefault, "Switch")
			};
			_gamepadLayoutSelector = new SideScrollSelector<GamepadLayoutType>(MinX + labelWidth + labelGap, y - 1, z, gamepadLayoutOptions, GameFont.GetColor(SystemColor.ColorDefault), false, false, delegate
			{
				OnGamepadLayoutChanged();
			});
			row.Content.Add(new SelectableTextBlock(MinX, y, z, "Display Buttons:", GameFont.GetColor(SystemColor.ColorCritical)));
			row.Content.Add(_gamepadLayoutSelector);
			_inputsRows.Add(row);
			y += rowHeight;
			// The initial layout is set after the row is added. If this runs the change callback,
			// it only rewrites the same DisplayButtons value, because RefreshButtonIcons skips its
			// work while the hotkey window is still null.
			_gamepadLayoutSelector.SetSelectedValue(CustomSettings.DisplayButtons);
			row = new ControlMenuRow();
			_restoreDefaultControlsButtonText = new TextBlock(MinX + 80, y + 2, z, "Restore Default Controls");
			row.Content.Add(_restoreDefaultControlsButtonText);
			// The column supplies its own cursor rectangle, 12 pixels right of the label and sized
			// to the measured text plus 8, and recolours the label on select and deselect. Action
			// opens the confirmation, which Update resolves before handling any other input.
			ListColumn restoreDefaultControlsColumn = new ListColumn
			{
				CursorBounds = new Rect(MinX + 80 + 12, y + 3, GameFont.MeasureStringWidth("Restore Default Controls", true) + 8, 13f),
				InputHandler = delegate
				{
					_awaitingConfirmation = true;
					_confirmationWindow.Show();
				},
				OnSelected = delegate
				{
					_restoreDefaultControlsButtonText.SetColor(GameFont.GetColor(SystemColor.Highlight));
				},
				OnDeselected = delegate
				{
					_restoreDefaultControlsButtonText.SetColor(GameFont.GetColor(SystemColor.ColorDefault));
				}
			};
			row.Columns.Add(restoreDefaultControlsColumn);
			_inputsRows.Add(row);
			y += rowHeight;
			// The second advance leaves a blank row between the restore action and the touch
			// options.
			y += rowHeight;
			if (!PlatformSettings.IncludeTouchSettings)
			{
				return;
			}
			// Label width is recomputed from the longest touch label so every touch control lines
			// up after it.
			labelWidth = GameFont.MeasureStringWidth("Touch Joystick Position:", GameFontType.MenuText);
			UsableOption<string>[] touchJoystickPositionOptions = new UsableOption<string>[2]
			{
				new UsableOption<string>("Anchored", SystemColor.ColorDefault, "Anchored"),
				new UsableOption<string>("Follow Finger", SystemColor.ColorDefault, "Follow Finger")
			};
			_touchJoystickPositionSelector = new SideScrollSelector<string>(MinX + labelWidth + labelGap, y - 1, z, touchJoystickPositionOptions, GameFont.GetColor(SystemColor.ColorDefault), false, false, delegate
			{
				OnTouchJoystickPositionChanged();
			});
			// The boolean setting maps onto the two string options, and
			// OnTouchJoystickPositionChanged maps it back by comparing with "Anchored".
			_touchJoystickPositionSelector.SetSelectedValue(CustomSettings.AnchorTouchJoystick ? "Anchored" : "Follow Finger");
			_inputsRows.Add(new ControlMenuRow
			{
				Content = new List<IUIElement>
				{
					new SelectableTextBlock(MinX, y, z, "Touch Joystick Position:", GameFont.GetColor(SystemColor.ColorCritical)),
					_touchJoystickPositionSelector
				}
			});
			y += rowHeight;
			_hideTouchJoystick = new Checkbox(MinX, y, CustomSettings.HideTouchJoystick, "Hide Touch Joystick:", labelWidth);
			_inputsRows.Add(new ControlMenuRow
			{
				Content = new List<IUIElement>
				{
					_hideTouchJoystick
				},
				Columns = new List<ListColumn>
				{
					new ListColumn
					{
						// Each touch toggle flips its setting and then pushes the new touch
						// settings to the input manager so the change takes effect at once.
						InputHandler = delegate
						{
							CustomSettings.HideTouchJoystick = !CustomSettings.HideTouchJoystick;
							GameInput.Instance.InputManager.UpdateTouchSettings();
						}
					}
				}
			});
			y += rowHeight;
			_hideTouchButtons = new Checkbox(MinX, y, CustomSettings.HideTouchButtons, "Hide Touch Buttons:", labelWidth);
			_inputsRows.Add(new ControlMenuRow
			{
				Content = new List<IUIElement>
				{
					_hideTouchButtons
				},
				Columns = new List<ListColumn>
				{
					new ListColumn
					{
						InputHandler = delegate
						{
							CustomSettings.HideTouchButtons = !CustomSettings.HideTouchButtons;
							GameInput.Instance.InputManager.UpdateTouchSettings();
						}
					}
				}
			});
			y += rowHeight;
			_enableTouchForOk = new Checkbox(MinX, y, CustomSettings.EnableTouchForOk, "Enable Tap for OK:", labelWidth);
			_inputsRows.Add(new ControlMenuRow
			{
				Content = new List<IUIElement>
				{
					_enableTouchForOk
				},
				Columns = new List<ListColumn>
				{
					new ListColumn
					{
						InputHandler = delegate
						{
							CustomSettings.EnableTouchForOk = !CustomSettings.EnableTouchForOk;
							GameInput.Instance.InputManager.UpdateTouchSettings();
						}
					}
				}
			});
		}

		/// <summary>
		/// Builds the Controls page as a single row holding the hotkey list window, which Update
		/// drives directly while this page is shown.
		/// </summary>
		private void CreateControlsPage(int y)
		{
			_menu = new GameObject
			{
				name = "Controls menu"
			};
			_controlsRows = new List<ControlMenuRow>();
			int z = 32506;
			int minX = MinX;
			_hotkeyListWindow = new HotkeyListWindow(minX, y, z, 320, 240);
			ControlMenuRow hotkeyListRow = new ControlMenuRow
			{
				Content = new List<IUIElement>(new IUIElement[1] { _hotkeyListWindow })
			};
			// The column with an empty handler keeps this row counted as selectable by the Up/Down
			// row search in Update.
			hotkeyListRow.Columns = new List<ListColumn>
			{
				new ListColumn
				{
					CursorBounds = default(Rect),
					InputHandler = delegate
					{
					}
				}
			};
			_controlsRows.Add(hotkeyListRow);
			// Fills the list, then applies the current layout, which refreshes button icons now
			// that the hotkey window exists.
			PopulateHotkeyList();
			OnGamepadLayoutChanged();
		}

		/// <summary>
		/// Rebuilds the list of twelve bindable buttons. When a non-keyboard layout is selected,
		/// the four directions get the subtitle colour and the medical highlight instead of the
		/// defaults. With no layout selector, the list is coloured as for the keyboard.
		/// </summary>
		private void PopulateHotkeyList()
		{
			if (_hotkeyListWindow == null)
			{
				return;
			}
			GameButton[] buttons = new GameButton[12]
			{
				GameButton.Action,
				GameButton.Cancel,
				GameButton.Crawl,
				GameButton.MoreInfo,
				GameButton.Menu,
				GameButton.Map,
				GameButton.PageLeft,
				GameButton.PageRight,
				GameButton.Left,
				GameButton.Up,
				GameButton.Right,
				GameButton.Down
			};
			bool usingGamepadLayout = _gamepadLayoutSelector != null && _gamepadLayoutSelector.SelectedValue != GamepadLayoutType.Keyboard;
			List<UsableOption<GameButton>> options = new List<UsableOption<GameButton>>();
			foreach (GameButton gameButton in buttons)
			{
				bool isDirection = gameButton == GameButton.Left || gameButton == GameButton.Right || gameButton == GameButton.Up || gameButton == GameButton.Down;
				bool isGamepadDirection = usingGamepadLayout && isDirection;
				options.Add(new UsableOption<GameButton>(gameButton)
				{
					Color = GameFont.GetColor(isGamepadDirection ? SystemColor.Subtitle : SystemColor.ColorDefault),
					HighlightedColor = (isGamepadDirection ? SystemColor.ColorMedical : SystemColor.Highlight)
				});
			}
			_hotkeyListWindow.SetOptions(options);
			_hotkeyListWindow.Visible = _hotkeyListWindow.Visible;
		}

		/// <summary>
		/// Builds four volume sliders ranging from 0 to 100, spaced 21 pixels apart, with empty end
		/// captions. These rows have no columns, and their values are copied into CustomSettings
		/// every frame in Update.
		/// </summary>
		private void CreateAudioPage(int y)
		{
			_audioRows = new List<ControlMenuRow>();
			int itemWidth = 95;
			int rowHeight = 21;
			_overallVolumeSlider = new Slider(MinX, y, 0, 100, CustomSettings.MasterVolume, "Master Volume:", itemWidth, string.Empty, string.Empty);
			_audioRows.Add(new ControlMenuRow
			{
				Content = new List<IUIElement>
				{
					_overallVolumeSlider
				}
			});
			y += rowHeight;
			_musicVolumeSlider = new Slider(MinX, y, 0, 100, CustomSettings.MusicVolume, "Music Volume:", itemWidth, string.Empty, string.Empty);
			_audioRows.Add(new ControlMenuRow
			{
				Content = new List<IUIElement>
				{
					_musicVolumeSlider
				}
			});
			y += rowHeight;
			_ambientVolumeSlider = new Slider(MinX, y, 0, 100, CustomSettings.AmbientVolume, "Ambient Volume:", itemWidth, string.Empty, string.Empty);
			_audioRows.Add(new ControlMenuRow
			{
				Content = new List<IUIElement>
				{
					_ambientVolumeSlider
				}
			});
			y += rowHeight;
			_soundEffectsVolumeSlider = new Slider(MinX, y, 0, 100, CustomSettings.SoundEffectsVolume, "Sound Effects Volume:", itemWidth, string.Empty, string.Empty);
			_audioRows.Add(new ControlMenuRow
			{
				Content = new List<IUIElement>
				{
					_soundEffectsVolumeSlider
				}
			});
		}

		private void OnTouchJoystickPositionChanged()
		{
			// The null check covers platforms where the touch selector was never created.
			if (!(_touchJoystickPositionSelector == null))
			{
				CustomSettings.AnchorTouchJoystick = _touchJoystickPositionSelector.SelectedValue == "Anchored";
				GameInput.Instance.InputManager.UpdateTouchSettings();
			}
		}

		private void OnAspectRatioSelectionChanged()
		{
			if (!(_aspectRatioSelector == null))
			{
				// The aspect ratio is only stored here; nothing in this method applies it to the
				// screen.
				CustomSettings.ForcedAspectRatio = _aspectRatioSelector.SelectedValue;
			}
		}

		private void OnHighlightColorChanged()
		{
			// After storing the colour, any label in the current row is recoloured with the new
			// highlight colour and the selector refreshes its own display.
			if (!(_highlightColorSelector == null))
			{
				CustomSettings.HighlightColor = _highlightColorSelector.SelectedValue;
				CurrentRow.Content.ForEach(delegate(IUIElement x)
				{
					(x as SelectableTextBlock)?.SetColor(GameFont.GetColor(SystemColor.Highlight));
				});
				_highlightColorSelector.Refresh();
			}
		}

		private void OnGamepadLayoutChanged()
		{
			if (!(_gamepadLayoutSelector == null))
			{
				CustomSettings.DisplayButtons = _gamepadLayoutSelector.SelectedValue;
				RefreshButtonIcons();
			}
		}

		private void OnHotkeyBound()
		{
			RefreshButtonIcons();
		}

		private void OnDifficultyModeChanged()
		{
			if (_difficultyModeSelector != null)
			{
				// The difficulty is written straight into the player data.
				MainData.PlayerData.DifficultyMode = _difficultyModeSelector.SelectedValue;
			}
		}

		private void RestoreDefaultControls()
		{
			// Replaces the whole input configuration with a fresh InputConfig, then refreshes
			// tooltips and the hotkey list to show the restored bindings.
			GameInput.Instance.SetInputConfig(new InputConfig());
			SoundEffects.PlayDecision();
			RefreshButtonIcons();
		}

		private void RefreshButtonIcons()
		{
			// Tooltips are only refreshed once the hotkey window exists, so calls made while the
			// pages are still being built change nothing.
			if (_hotkeyListWindow != null)
			{
				ButtonTooltip.RefreshAllTooltips();
				_hotkeyListWindow.RefreshButtons();
			}
		}

		private void CloseMenu()
		{
			// Saves settings before leaving. If saving fails, the error notification scene is
			// shown and this menu is not removed.
			if (!SaveChanges())
			{
				GameScene.TransitionToScene(new ErrorNotificationScene(PlatformSettings.SaveFailureMessage));
			}
			else
			{
				GameScene.RemoveCurrentScene();
			}
		}

		private bool SaveChanges()
		{
			return CustomSettings.SaveCurrentConfigSettings();
		}

		/// <summary>
		/// Handles input while the tab strip has focus. The checks form a priority chain, so only
		/// one action runs per frame. Left and Right stop at the first and last tab, Cancel saves
		/// and closes, and Action or Down enters the page with a different sound for each.
		/// </summary>
		private void UpdateTabInput()
		{
			if (GameInput.Instance.IsTriggered(GameButton.PageLeft) || GameInput.Instance.IsTriggered(GameButton.Left))
			{
				if (_currentPageIndex > 0)
				{
					SoundEffects.PlayCursor();
					ShowPage(_currentPageIndex - 1);
				}
			}
			else if (GameInput.Instance.IsTriggered(GameButton.PageRight) || GameInput.Instance.IsTriggered(GameButton.Right))
			{
				if (_currentPageIndex + 1 < _tabs.Count)
				{
					SoundEffects.PlayCursor();
					ShowPage(_currentPageIndex + 1);
				}
			}
			else if (GameInput.Instance.IsTriggered(GameButton.Cancel))
			{
				SoundEffects.PlayCancel();
				CloseMenu();
			}
			else if (GameInput.Instance.IsTriggered(GameButton.Action) || GameInput.Instance.IsTriggered(GameButton.Down))
			{
				if (GameInput.Instance.IsTriggered(GameButton.Action))
				{
					SoundEffects.PlayDecision();
				}
				else
				{
					SoundEffects.PlayCursor();
				}
				BeginSelectingContent();
			}
		}

		/// <summary>
		/// The order of checks matters. A pending confirmation, an open Twitch form and a key
		/// binding in progress each use up the frame before anything else, so no menu navigation
		/// happens while one is active.
		/// </summary>
		protected override void Update()
		{
			base.Update();
			if (_awaitingConfirmation)
			{
				_confirmationWindow.Update();
				if (_confirmationWindow.HasResult)
				{
					_awaitingConfirmation = false;
					if (_confirmationWindow.Result)
					{
						RestoreDefaultControls();
					}
				}
				return;
			}
			if (_showingTwitchForm)
			{
				if (TwitchChannelFormHandler.IsModalActive)
				{
					return;
				}
				_showingTwitchForm = false;
				_twitchChannelName.SetText(_gameManager.TwitchChannel);
				if (string.IsNullOrWhiteSpace(_gameManager.TwitchChannel))
				{
					// An empty channel after the form closes means Twitch was not set up, so the
					// checkbox is turned back off without running its handlers.
					_twitchMode.SetValueWithoutTriggeringEvents(false);
				}
			}
			if (_hotkeyListWindow.WaitingForInputKey)
			{
				_hotkeyListWindow.Update();
				if (!_hotkeyListWindow.WaitingForInputKey)
				{
					// The binding just finished, so the icons are refreshed to show the new key.
					OnHotkeyBound();
				}
				return;
			}
			// Control values are copied into CustomSettings every frame, even while the tab strip
			// has focus. Slider and checkbox changes therefore apply immediately, and closing the
			// menu saves them.
			CustomSettings.ShowTutorialMessages = _showTutorial.Value;
			CustomSettings.ColorblindMode = _colorblindMode.Value;
			CustomSettings.FlashIntensity = _flashIntensitySlider.Value;
			CustomSettings.MasterVolume = _overallVolumeSlider.Value;
			CustomSettings.MusicVolume = _musicVolumeSlider.Value;
			CustomSettings.AmbientVolume = _ambientVolumeSlider.Value;
			CustomSettings.SoundEffectsVolume = _soundEffectsVolumeSlider.Value;
			if (_selectingTab)
			{
				UpdateTabInput();
				return;
			}
			bool onControlsPage = false;
			// On the Controls page the hotkey window is updated first. When key binding is
			// allowed, Action starts mapping, keyboard or gamepad depending on the display layout,
			// and ends the frame.
			if (_currentPageIndex == _controlsPageIndex)
			{
				onControlsPage = true;
				if (!_hotkeyListWindow.Active)
				{
					_hotkeyListWindow.Active = true;
				}
				_hotkeyListWindow.Update();
				if (PlatformSettings.CanEditKeyBindings && GameInput.Instance.IsTriggered(GameButton.Action))
				{
					_hotkeyListWindow.BeginMappingSelection(CustomSettings.DisplayButtons == GamepadLayoutType.Keyboard);
					return;
				}
			}
			List<ControlMenuRow> rows = CurrentControlRows;
			bool selectionChanged = false;
			// Captured before any move so its columns can receive OnDeselected if the cursor
			// changes rows.
			ControlMenuRow previousRow = rows[_rowIndex];
			if (GameInput.Instance.IsTriggered(GameButton.Up) || GameInput.Instance.IsRepeated(GameButton.Up))
			{
				if (_rowIndex > 0)
				{
					ControlMenuRow rowAbove = null;
					// Searches upward for the nearest row that has a column or a selectable
					// element, skipping rows that only display content; if none is found the
					// cursor stays put.
					for (int i = _rowIndex - 1; i >= 0; i--)
					{
						if (!rows[i].Columns.Any() && !rows[i].Content.Any((IUIElement x) => x is ISelectableUIElement))
						{
							continue;
						}
						rowAbove = rows[i];
						break;
					}
					if (rowAbove != null)
					{
						selectionChanged = true;
						_rowIndex = rows.IndexOf(rowAbove);
					}
				}
				else if (!onControlsPage)
				{
					SoundEffects.PlayCursor();
					BeginSelectingTabs();
					return;
				}
			}
			else if (GameInput.Instance.IsTriggered(GameButton.Down) || GameInput.Instance.IsRepeated(GameButton.Down))
			{
				ControlMenuRow rowBelow = null;
				// The same skip rule as for Up, searching downward; at the last selectable row the
				// cursor stays put.
				for (int i = _rowIndex + 1; i < rows.Count; i++)
				{
					if (!rows[i].Columns.Any() && !rows[i].Content.Any((IUIElement x) => x is ISelectableUIElement))
					{
						continue;
					}
					rowBelow = rows[i];
					break;
				}
				if (rowBelow != null)
				{
					selectionChanged = true;
					_rowIndex = rows.IndexOf(rowBelow);
				}
			}
			else if (GameInput.Instance.IsTriggered(GameButton.Left) || GameInput.Instance.IsRepeated(GameButton.Left))
			{
				if (_columnIndex > 0)
				{
					selectionChanged = true;
					_columnIndex--;
				}
			}
			else if (GameInput.Instance.IsTriggered(GameButton.Right) || GameInput.Instance.IsRepeated(GameButton.Right))
			{
				// Right stops at the last column; a row with no columns never moves right, since
				// Count - 1 is -1.
				if (_columnIndex < rows[_rowIndex].Columns.Count - 1)
				{
					selectionChanged = true;
					_columnIndex++;
				}
			}
			else if (GameInput.Instance.IsTriggered(GameButton.Action))
			{
				// Runs the selected column's handler if the row has a column at this index.
				CurrentColumn?.InputHandler?.Invoke();
			}
			else if (GameInput.Instance.IsTriggered(GameButton.Cancel))
			{
				SoundEffects.PlayCancel();
				BeginSelectingTabs();
				return;
			}
			else if (GameInput.Instance.IsTriggered(GameButton.PageLeft) || GameInput.Instance.IsRepeated(GameButton.PageLeft))
			{
				if (_currentPageIndex > 0)
				{
					SoundEffects.PlayCursor();
					ShowPage(_currentPageIndex - 1);
				}
			}
			else if ((GameInput.Instance.IsTriggered(GameButton.PageRight) || GameInput.Instance.IsRepeated(GameButton.PageRight)) && _currentPageIndex + 1 < _tabs.Count)
			{
				SoundEffects.PlayCursor();
				ShowPage(_currentPageIndex + 1);
			}
			// Re-read because PageLeft or PageRight may have switched pages above; ShowPage then
			// reset the row to 0, so the index is valid for the new list.
			rows = CurrentControlRows;
			if (selectionChanged)
			{
				// Deselect handlers run for every column of the old row and select handlers for
				// every column of the new one, then the column index is clamped. Example: at
				// column 1, moving to a row with one column gives 0; moving to a row with no
				// columns gives -1, which the next check turns into 0.
				for (int j = 0; j < previousRow.Columns.Count; j++)
				{
					previousRow.Columns[j].OnDeselected?.Invoke();
				}
				for (int k = 0; k < rows[_rowIndex].Columns.Count; k++)
				{
					rows[_rowIndex].Columns[k].OnSelected?.Invoke();
				}
				if (_columnIndex >= rows[_rowIndex].Columns.Count)
				{
					_columnIndex = rows[_rowIndex].Columns.Count - 1;
				}
				if (!rows[_rowIndex].Columns.Any())
				{
					_columnIndex = 0;
				}
				SoundEffects.PlayCursor();
			}
			// Each row is told whether it is the selected one so it can update for that state. The
			// Controls page skips this because its hotkey window was already updated above.
			if (!onControlsPage)
			{
				ControlMenuRow selectedRow = rows[_rowIndex];
				rows.ForEach(delegate(ControlMenuRow r)
				{
					r.Update(r == selectedRow);
				});
			}
		}

		/// <summary>
		/// Destroys the overlays and header objects and disposes every element in every page's
		/// rows, skipping the Input and Video lists when they were not built. The window, tooltips
		/// and tabs are disposed last.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			UnityEngine.Object.Destroy(_categoryHeaderDividerLine);
			UnityEngine.Object.Destroy(_contentAreaAlpha);
			UnityEngine.Object.Destroy(_tabsAlpha);
			_headerLabel.Dispose();
			_viewOptionsButtonTooltip.Dispose();
			_confirmationWindow.Dispose();
			if (_inputsRows != null)
			{
				_inputsRows.ForEach(delegate(ControlMenuRow x)
				{
					x.Content.ForEach(delegate(IUIElement c)
					{
						c.Dispose();
					});
				});
			}
			_controlsRows.ForEach(delegate(ControlMenuRow x)
			{
				x.Content.ForEach(delegate(IUIElement c)
				{
					c.Dispose();
				});
			});
			_audioRows.ForEach(delegate(ControlMenuRow x)
			{
				x.Content.ForEach(delegate(IUIElement c)
				{
					c.Dispose();
				});
			});
			_generalRows.ForEach(delegate(ControlMenuRow x)
			{
				x.Content.ForEach(delegate(IUIElement c)
				{
					c.Dispose();
				});
			});
			if (_videoRows != null)
			{
				_videoRows.ForEach(delegate(ControlMenuRow x)
				{
					x.Content.ForEach(delegate(IUIElement c)
					{
						c.Dispose();
					});
				});
			}
			UnityEngine.Object.Destroy(_menu);
			_window.Dispose();
			_buttonTooltips.ForEach(delegate(ButtonTooltip x)
			{
				x.Dispose();
			});
			_tabs.ForEach(delegate(TextTab x)
			{
				x.Dispose();
			});
		}
	}
}
