using Assets.Scripts.Graphics;
using UnityEngine;

namespace Assets.Scripts.UI.Windows.Chat
{
    /// <summary>
    /// The currency icon a message shows for "$" and the symbol letter after it, shown once the text reaches it.
    /// The icon keeps its own colours; the text colour of its row does not tint it.
    /// </summary>
    public class IconChatWindowColumn : ChatWindowColumn
    {
        private readonly GameObject _icon;
        private readonly int _width;

        public override int Width => _width;

        public IconChatWindowColumn(int x, int y, int z, int charIndex, char symbol, SystemColor color) : base(x, y, z, charIndex, charIndex)
        {
            Texture2D texture = ResourceUtility.LoadTexture("Icons", "Coins");
            _icon = SpriteUtility.CreateSprite(x, y - 2, z, texture, null, "Chat icon " + symbol);
            _width = texture.width;
            _icon.SetActive(false);
        }

        public override void Update(int currentCharIndex)
        {
            base.Update(currentCharIndex);
            if (currentCharIndex >= CharStartIndex)
            {
                _icon.SetActive(true);
            }
        }

        public override void Dispose()
        {
            Object.Destroy(_icon);
        }
    }
}
