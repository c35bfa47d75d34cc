/*
 * Shows a MapWindow as a menu scene. Each frame it updates the map and, on Cancel, removes the
 * scene. Dispose releases the map.
 */
using Assets.Scripts.Audio;
using Assets.Scripts.Graphics;
using Assets.Scripts.Input;
using Assets.Scripts.Serialization;
using Assets.Scripts.UI.Windows.Map;

namespace Assets.Scripts.UI.Menus
{
    public class MapMenu : MenuScene
    {
        private MapWindow _map;

        public override void Start()
        {
            base.Start();
            if (!CanStart)
            {
                return;
            }
            _map = new MapWindow();
        }
        protected override void Update()
        {
            base.Update();
            _map.Update();
            // Cancel is checked after the map's own update, so the map still receives that frame.
            if (GameInput.Instance.IsTriggered(GameButton.Cancel))
            {
                SoundEffects.PlayCancel();
                GameScene.RemoveCurrentScene(0.4f, 0.4f, null);
            }
        }
        public override void Dispose()
        {
            base.Dispose();
            _map.Dispose();
        }
    }
}
