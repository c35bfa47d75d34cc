/*
 * A hold-to-confirm control. A fresh press of the charge button starts charging, holding the
 * button fills a bar over the charge duration, and releasing early cancels. Reaching the full
 * duration plays a finish sound and sets Completed. Update is the per-frame entry point: it does
 * nothing until ListenForInput is true, and nothing after Completed until Reset is called. Turning
 * ListenForInput off stops the charging sound and resets everything.
 */
using Assets.Scripts.Audio;
using Assets.Scripts.Config;
using Assets.Scripts.Graphics;
using Assets.Scripts.Input;
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls.HudBars;
using System;
using UnityEngine;

namespace Assets.Scripts.UI.Controls
{
    public class InteractiveProgressBar
    {
        private string _finishSoundEffectName = "Skill Purchase";
        private IHudBar _hudBar;

        public string ChargeUpSoundEffectName { get; set; }

        public bool Charging { get; private set; }
        public bool Completed { get; private set; }

        private Guid? _chargingSoundEffectId = null;

        private const float DEFAULT_CHARGE_TIME = 1;
        private Input.GameButton _chargeButton = GameButton.Action;
        private float _chargeTimeElapsed = 0;
        private float _chargeDuration = DEFAULT_CHARGE_TIME;

        private bool _visible;
        public bool Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                _visible = value;
                // The bar shows only during a charge, even while the control itself is visible.
                _hudBar.Visible = _visible && Charging;
            }
        }

        private bool _listenForInput = false;
        public bool ListenForInput
        {
            get
            {
                return _listenForInput;
            }
            set
            {
                _listenForInput = value;
                // Disabling input cancels any charge and clears Completed, so the control starts
                // fresh when it is enabled again.
                if (!_listenForInput)
                {
                    StopCharging();
                    Reset();
                }
            }
        }

        public InteractiveProgressBar(
            int x,
            int y,
            int z,
            int width,
            GameButton chargeButton = GameButton.Action,
            string soundEffectName = "Charge Up",
            string finishSoundEffectName = "Skill Purchase",
            float chargeDuration = DEFAULT_CHARGE_TIME)
        {
            _chargeButton = chargeButton;
            ChargeUpSoundEffectName = soundEffectName;
            _finishSoundEffectName = finishSoundEffectName;
            _chargeDuration = chargeDuration;

            _hudBar = new ShortHudBar<InteractiveProgressBar>(this, x, y, z, width,
                (t) =>
                {
                    // Progress is measured against the duration minus 0.1 seconds, so the bar
                    // reads full before the charge completes. For example, duration 1 and elapsed
                    // 0.45 give 45 / 0.9 = 50 percent, and the last 0.1 seconds stay clamped at
                    // 100.
                    return Mathf.Clamp((int)(_chargeTimeElapsed * 100 / (_chargeDuration - 0.1f)), 0, 100);
                },
                (t) =>
                {
                    return 100;
                },
                GameFont.GetColor(SystemColor.ColorHeal));

            // Setting ListenForInput to false here runs StopCharging, which does nothing because
            // no charge is active, and then Reset, leaving the bar hidden and empty.
            Visible = false;
            ListenForInput = false;
        }

        private void BeginCharging()
        {
            // Charging must be true before Visible is assigned below, because the Visible setter
            // shows the bar only during a charge.
            Charging = true;
            _chargeTimeElapsed = 0;
            _hudBar.UpdateInstantly();

            _chargingSoundEffectId = AudioInterface.PlaySound(ChargeUpSoundEffectName);
            Visible = true;
        }

        private void StopCharging()
        {
            if (!Charging)
            {
                return;
            }

            if (_chargingSoundEffectId != null)
            {
                AudioInterface.StopSpecificSound((Guid)_chargingSoundEffectId);
            }
            // Reset clears Charging and the elapsed time and hides the bar.
            Reset();
        }

        private void UpdateCharging()
        {
            if (!ListenForInput)
            {
                return;
            }
            _chargeTimeElapsed += GameTime.DeltaTime;
            _hudBar.Update();
            // On completion the bar stays on screen at full, because Charging is cleared without
            // reassigning Visible. It stays until Reset or the next Visible assignment.
            if (_chargeTimeElapsed >= _chargeDuration)
            {
                AudioInterface.StopSpecificSound((Guid)_chargingSoundEffectId);
                AudioInterface.PlaySound(_finishSoundEffectName);
                Completed = true;
                Charging = false;
            }
        }

        public void Reset()
        {
            Charging = false;
            _chargeTimeElapsed = 0;
            _hudBar.UpdateInstantly();
            Completed = false;
            Visible = false;
        }

        public void Update()
        {
            if (Completed)
            {
                return;
            }

            if (!ListenForInput)
            {
                return;
            }

            if (Charging)
            {
                // A charge continues only while the button is held. The first frame of release
                // cancels it through StopCharging.
                if (GameInput.Instance.IsPressed(_chargeButton))
                {
                    UpdateCharging();
                }
                else
                {
                    StopCharging();
                }
            }
            else if (GameInput.Instance.IsTriggered(_chargeButton))
            {
                BeginCharging();
            }
        }

        public void Dispose()
        {
            _hudBar.Dispose();
        }
    }
}
