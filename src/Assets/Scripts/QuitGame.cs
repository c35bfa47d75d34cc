/*
 * Asks the player whether to quit, with No selected first. Start lays out two centered instruction
 * lines and the Yes and No options, and UpdateSelection colors the chosen option white. Cancel, or
 * choosing No, removes the scene; choosing Yes fades the music and runs a transition that resets
 * PlayerSettings. The game timer pauses while the scene is active.
 */
using Assets.Scripts.Audio;
using Assets.Scripts.Graphics;
using Assets.Scripts.Input;
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using System;
using UnityEngine;

namespace Assets.Scripts {
	public class QuitGame : GameScene {
		private TextBlock _instructionsLine1;
		private TextBlock _instructionsLine2;

		private TextBlock _yesOption;
		private TextBlock _noOption;

		/// <summary>
		/// False by default, so No is the initial choice.
		/// </summary>
		private bool _yesSelected;

		protected override string[] RequiredAssetPacks { get { return new string[] { "Menus", "Menus/GamepadButtons", "Icons", "Icons/Buttons", "Icons/Twitch", "Icons/Skills" }; } }
		protected override bool PauseTimerWhileActive { get { return true; } }
		protected override bool ShowAlphaLayer { get { return true; } }

		public QuitGame() {

		}

		public override void Start() {
			base.Start();

			if (!CanStart)
				return;

			// Rows: 85 and 101 for the instructions, 122 and 133 for Yes and No.
			int height = 85;
			const int Z = 32511;

			Func<string, int> instructionsLine1XFunc = (s) => { return 160 - GameFont.MeasureStringWidth(s, GameFontType.MenuText, false) / 2; };
			string instructionsLine1 = "Quit game?";
			_instructionsLine1 = new TextBlock(instructionsLine1XFunc, height, Z, instructionsLine1, GameFont.GetColor(SystemColor.ColorCritical), GameFontType.MenuText);
			height += 16;

			Func<string, int> instructionsLineXFunc = (s) => { return 160 - GameFont.MeasureStringWidth(s, GameFontType.MenuText, false) / 2; };
			string instructionsLine2 = "All unsaved progress will be lost.";
			_instructionsLine2 = new TextBlock(instructionsLineXFunc, height, Z, instructionsLine2);

			height += 21;
			// Options use the default font measure and are centered on x = 160 like the
			// instruction lines.
			Func<string, int> optionXFunc = (s) => { return 160 - GameFont.MeasureStringWidth(s, false) / 2; };
			_yesOption = new TextBlock(optionXFunc, height, Z, "Yes"); height += 11;
			_noOption = new TextBlock(optionXFunc, height, Z, "No");

			UpdateSelection();
		}

		private void UpdateSelection() {
			// The selected option is white and the other uses the generic color.
			_yesOption.SetColor(GameFont.GetColor(_yesSelected ? SystemColor.ColorWhite : SystemColor.ColorGeneric));
			_noOption.SetColor(GameFont.GetColor(_yesSelected ? SystemColor.ColorGeneric : SystemColor.ColorWhite));
		}

		protected override void Update() {
			base.Update();

			if (GameInput.Instance.IsTriggered(GameButton.Cancel)) {
				SoundEffects.PlayCancel();
				GameScene.RemoveCurrentScene();
			}
			else if (GameInput.Instance.IsTriggered(GameButton.Action)) {
				if (_yesSelected) {
					SoundEffects.PlayDecision();

					AudioInterface.FadeMusic(1000);

					// Both transition times are 0.4 + 0.25 = 0.65, and PlayerSettings.Reset runs
					// inside the transition callback.
					TransitionManager.Transition(() => {
						PlayerSettings.Reset();
					}, MenuScene.MENU_TRANSITION_TIME + 0.25f, MenuScene.MENU_CLOSE_TRANSITION_TIME + 0.25f);
				}
				else
					GameScene.RemoveCurrentScene();
			}
			else if (GameInput.Instance.IsTriggered(GameButton.Up) && !_yesSelected) {
				// Up acts only while No is selected and Down only while Yes is, so each press
				// switches option without wrapping.
				SoundEffects.PlayCursor();
				_yesSelected = !_yesSelected;
				UpdateSelection();
			}
			else if (GameInput.Instance.IsTriggered(GameButton.Down) && _yesSelected) {
				SoundEffects.PlayCursor();
				_yesSelected = !_yesSelected;
				UpdateSelection();
			}
		}

		public override void Dispose() {
			base.Dispose();

			_instructionsLine1.Dispose();
			_instructionsLine2.Dispose();
			_yesOption.Dispose();
			_noOption.Dispose();
		}
	}
}
