/*
 * Base scene for menus: it keeps the GameScreen instance taken at construction and updates its
 * notifications every frame after the base update. The constants give shared transition times and
 * the darkening opacity.
 */
using Assets.Scripts.Audio;
using Assets.Scripts.UI.Controls;

namespace Assets.Scripts {
	public class MenuScene : GameScene {
		protected GameScreen GameScreen { get; private set; }
		public const float MENU_TRANSITION_TIME = 0.4f;
		public const float MENU_CLOSE_TRANSITION_TIME = 0.4f;
		public const float DARKEN_LAYER_OPACITY = 0.75f;

		protected override string[] RequiredAssetPacks { get { return new string[] { "Menus", "Menus/GamepadButtons", "Icons", "Icons/Buttons", "Icons/Twitch", "Icons/Skills" }; } }
		protected override bool ShowAlphaLayer { get { return true; } }

		public MenuScene() {
			// Captured once, so the scene uses the instance that existed when it was built.
			this.GameScreen = Assets.Scripts.GameScreen.Instance;
		}

		public override void Start() {
			base.Start();

			if (!CanStart)
				return;
		}

		protected override void Update() {
			base.Update();
			this.GameScreen.UpdateNotifications();
		}
	}
}
