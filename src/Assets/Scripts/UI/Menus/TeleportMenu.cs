/*
 * Menu scene that shows a TeleportWindow for the teleporter ID given at construction. Each frame
 * it forwards the update to that window, and it closes itself with a 0.4 second transition out and
 * in when Cancel is triggered.
 */
using Assets.Scripts.Audio;
using Assets.Scripts.Input;
using Assets.Scripts.UI.Windows.Map;

namespace Assets.Scripts.UI.Menus
{
    public class TeleportMenu : MenuScene
    {
        public TeleportMenu(int teleporterId)
        {
            _teleporterId = teleporterId;
        }

        public override GameSceneType GameSceneType
        {
            get { return GameSceneType.Teleport; }
        }

        public override void Start()
        {
            base.Start();
            if (!CanStart)
                return;
            // Created only after base.Start succeeds; Update and Dispose then use _teleportMap
            // directly.
            _teleportMap = new TeleportWindow(_teleporterId);
        }

        protected override void Update()
        {
            base.Update();
            _teleportMap.Update();

            // Cancel
            var input = GameInput.Instance;
            if (input.IsTriggered(GameButton.Cancel))
            {
                SoundEffects.PlayCancel();
                GameScene.RemoveCurrentScene(0.4f, 0.4f);
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            _teleportMap.Dispose();
        }

        private TeleportWindow _teleportMap;
        private readonly int _teleporterId;
    }
}
