/*
 * An IconTextBlock whose icon gets its own copy of the alpha-blend material so it can be tinted
 * separately from other icons. SetColor tints the icon light gray when the text color is the
 * highlight color and a darker gray otherwise, and carries over the text color's alpha.
 */
using Assets.Scripts.Graphics;
using Assets.Scripts.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Controls
{
    public class InjuryIcon : IconTextBlock, IColorableText
    {
        private Image _iconImage;

        public InjuryIcon(int x, int y, int z, string text, Color color, GameFontType font, Sprite icon)
            : base(x, y, z, text, color, font, icon, false, 0.5f)
        {
            _iconImage = Icon == null ? null : Icon.GetComponent<Image>();
            if (_iconImage != null)
            {
                // Instantiating a copy means this icon's tint changes do not spread to every other
                // user of the shared material.
                _iconImage.material = UnityEngine.Object.Instantiate(GameScreen.Instance.AlphaBlendMaterial);
            }
        }

        public override void SetColor(Color color)
        {
            base.SetColor(color);

            if (_iconImage == null)
            {
                return;
            }

            if (color == GameFont.GetColor(Graphics.SystemColor.Highlight))
            {
                _iconImage.material.SetColor("_Color", new Color(0.7f, 0.7f, 0.7f, color.a));
            }
            else
            {
                _iconImage.material.SetColor("_Color", new Color(0.5f, 0.5f, 0.5f, color.a));
            }
        }
    }
}
