/*
 * Floats an icon sprite up and down above a point. Update counts down game time and, every 0.18
 * seconds, steps a pixel offset and repositions the sprite. Dispose destroys the sprite.
 */
using UnityEngine;

namespace Assets.Scripts.Battle.StatusEffects
{
    /// <summary>
    /// Represents a non-interactive icon that floats above a specified Point in a BattleParty window.
    /// </summary>
    public class StatusEffectHoverIcon
    {
        private GameObject _icon;
        private const int FLOAT_POSITION_ADJUSTMENT_MAX = 2;
        private const float FLOAT_POSITION_ADJUSTMENT_SPEED = 0.18f;
        private float _floatingTimeUntilAdjustPosition;
        private int _floatingOffset;
        private int _floatingDirection;
        private int _x;
        private int _y;

        public bool Visible
        {
            get { return _icon.activeSelf; }
            set { _icon.SetActive(value); }
        }

        public StatusEffectHoverIcon(int x, int y, int z, string textureName)
        {
            _x = x;
            // The stored position is raised 5 pixels and then centered horizontally on x. The
            // sprite keeps its raw creation position until the first Update or SetX applies these
            // values.
            _y = y - 5;
            _icon = SpriteUtility.CreateSprite(x, y, z, ResourceUtility.LoadTexture("Icons", textureName));
            _x -= (int)(_icon.GetComponent<SpriteRenderer>().sprite.rect.width / 2);
            _floatingDirection = 1;
        }

        public void SetX(int x)
        {
            _x = x;
            UpdatePosition();
        }

        public void Update()
        {
            _floatingTimeUntilAdjustPosition -= GameTime.DeltaTime;
            if (_floatingTimeUntilAdjustPosition <= 0)
            {
                _floatingTimeUntilAdjustPosition = FLOAT_POSITION_ADJUSTMENT_SPEED;
                _floatingOffset += _floatingDirection;
                // The offset bounces between -1 and 2: starting from 0 it steps to 1, then 2
                // (reverse), 1, 0, -1 (reverse), 0, and so on.
                if (_floatingOffset >= FLOAT_POSITION_ADJUSTMENT_MAX || _floatingOffset < 0)
                {
                    _floatingDirection *= -1;
                }

                UpdatePosition();
            }
        }

        private void UpdatePosition()
        {
            // Pixel coordinates become world units at 16 pixels per unit, with y inverted and
            // shifted by 15 units, so a larger offset lifts the icon.
            _icon.transform.position = new Vector3(_x * 0.0625f, (_y - _floatingOffset) * -0.0625f + 15f, 1f);
        }

        public void Dispose()
        {
            Object.Destroy(_icon);
        }
    }
}
