/*
 * Cuts an icon sprite from the shared icon sheet, flipping the rect's top-down y into texture
 * coordinates. For example, sheet height 256 with y 16 and height 16 gives 224.
 */
using UnityEngine;

namespace Assets.Scripts.Battle.StatusEffects
{
    public static class StatusEffectIconFactory
    {
        public static Sprite CreateIconSprite(Rect spriteRect)
        {
            var texture = ResourceUtility.LoadTexture("Icons", "bufficons");
            var iconPosition = new Rect(spriteRect.x, texture.height - spriteRect.y - spriteRect.height, spriteRect.width, spriteRect.height);
            return Sprite.Create(texture, iconPosition, Vector2.zero, 16f);
        }
    }
}
