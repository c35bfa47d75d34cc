/*
 * Shows a modal confirmation window over a dark alpha layer and stops the playthrough timer while
 * active. Input is ignored for the first second. After that the window is updated each frame, and
 * once it has a result the scene either pops itself or, when auto-close is off, stays until the
 * caller reads HasResult and removes it.
 */
using Assets.Scripts.UI.Windows;


namespace Assets.Scripts
{
    public class ErrorNotificationScene : GameScene
    {
        private ConfirmationWindow _window;
        private bool _automaticallyCloseOnConfirm;
        /// <summary>
        /// Seconds of grace before the window receives input, which keeps a button still held from
        /// the previous screen from confirming at once.
        /// </summary>
        private float _delayRemainingBeforeAcceptingInput = 1f;

        protected override bool PauseTimerWhileActive => true;
        protected override bool ShowAlphaLayer => true;
        public override GameSceneType GameSceneType => GameSceneType.ErrorNotification;
        public bool HasResult => _window.HasResult;

        public ErrorNotificationScene(string[] messageLines, string[][] messageParameters = null, bool automaticallyCloseOnConfirm = true)
        {
            _window = new ConfirmationWindow(messageLines, messageParameters, 32757, false, true, true, false);
            _automaticallyCloseOnConfirm = automaticallyCloseOnConfirm;
        }

        public override void Start()
        {
            base.Start();

            _window.Show();
        }

        protected override void Update()
        {
            base.Update();

            if (_delayRemainingBeforeAcceptingInput > 0)
                _delayRemainingBeforeAcceptingInput -= GameTime.DeltaTime;
            else
            {
                _window.Update();
                if (_window.HasResult && _automaticallyCloseOnConfirm)
                    RemoveCurrentScene(0f, 0f, null);
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            _window.Dispose();
        }
    }
}
