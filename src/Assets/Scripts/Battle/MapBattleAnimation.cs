/*
 * Keeps a battle animation pinned to a map character: the constructor and every Update recompute
 * the position after the base update, so the animation follows the character as it moves.
 * Screen-scoped animations stay at a fixed point instead.
 */
using Assets.Scripts.Data;

namespace Assets.Scripts.Battle
{
    public class MapBattleAnimation : BattleAnimation
    {
        private GameCharacter _characterToFollow;

        public MapBattleAnimation(GameScreen screen, Animation animation, GameCharacter characterToFollow) 
            : base(screen, animation, 0, 0, 28902, null, 0, 0, new[] { characterToFollow })
        {
            _characterToFollow = characterToFollow;
            UpdatePosition();
        }

        public override void Update()
        {
            base.Update();
            UpdatePosition();
        }

        private void UpdatePosition()
        {
            if (_animation.Scope == AnimationScope.Screen)
            {
                SetPosition(160, 120);
                return;
            }

            // The character is treated as 24 pixels tall. With ScreenY 100 the base top is 88, Top
            // gives 76, Feet gives 100, and any other position stays at 88.
            var targetHeight = 24;
            var targetTop = _characterToFollow.ScreenY - targetHeight / 2;
            var verticalOffset = GetAnimationVerticalOffset(_animation.PerTargetPosition, targetHeight);
            var actualTop = targetTop + verticalOffset;

            SetPosition(_characterToFollow.ScreenX, actualTop);
        }

        private int GetAnimationVerticalOffset(AnimationPosition animationPosition, int targetHeight)
        {
            switch (animationPosition)
            {
                case AnimationPosition.Top:
                    return -(targetHeight / 2);
                case AnimationPosition.Feet:
                    return targetHeight / 2;
            }

            return 0;
        }
    }
}
