/*
 * Builds the game-over screen: a centred title image and a row of portraits, one for each base
 * class found in the party, drawn in the order archer, bard, mage, warrior. Start also clears any
 * leftover screen erase so the scene can be seen. Pressing Action begins a long fade, and during
 * it the last save of the current playthrough id is loaded.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Input;

using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace Assets.Scripts
{
    public class SceneGameOver : GameScene
    {
        private GameObject _gameOverTitle;
        private List<GameObject> _characterSprites;

        public override void Start()
        {
            base.Start();
            if (!CanStart)
                return;

            int y = 50;
            int depth = 32501;

            Texture2D titleTex = ResourceUtility.LoadTexture("GameOver", "GameOverText");
            _gameOverTitle = SpriteUtility.CreateSprite(160 - titleTex.width / 2, y, depth, titleTex, null, "");

            Texture2D archerTex = ResourceUtility.LoadTexture("GameOver", "GameOverLita");
            Texture2D warriorTex = ResourceUtility.LoadTexture("GameOver", "GameOverAdrian");
            Texture2D mageTex = ResourceUtility.LoadTexture("GameOver", "GameOverSeri");
            Texture2D bardTex = ResourceUtility.LoadTexture("GameOver", "GameOverDoren");

            y += 85;

            int spacing = 0;
            // The row is centred on x 160 using party size times the archer texture width. For
            // example, four members with 64-pixel textures start at 160 - 128 = 32.
            int xstart = 160 - MainData.PlayerData.Party.Length * (archerTex.width + spacing) / 2;
            _characterSprites = new List<GameObject>();

            // Each class gets at most one portrait however many members share it, and every
            // portrait steps x by the archer texture's width.
            if (MainData.PlayerData.Party.Any(a => a.BaseClass == CharacterBaseClass.Archer))
            {
                _characterSprites.Add(SpriteUtility.CreateSprite(xstart, y, depth, archerTex, null, ""));
                xstart += archerTex.width + spacing;
            }
            if (MainData.PlayerData.Party.Any(a => a.BaseClass == CharacterBaseClass.Bard))
            {
                _characterSprites.Add(SpriteUtility.CreateSprite(xstart, y, depth, bardTex, null, ""));
                xstart += archerTex.width + spacing;
            }
            if (MainData.PlayerData.Party.Any(a => a.BaseClass == CharacterBaseClass.Mage))
            {
                _characterSprites.Add(SpriteUtility.CreateSprite(xstart, y, depth, mageTex, null, ""));
                xstart += archerTex.width + spacing;
            }
            if (MainData.PlayerData.Party.Any(a => a.BaseClass == CharacterBaseClass.Warrior))
            {
                _characterSprites.Add(SpriteUtility.CreateSprite(xstart, y, depth, warriorTex, null, ""));
                xstart += archerTex.width + spacing;
            }

            // Remove the transition if there is one
            if (TransitionManager.ScreenErased)
                TransitionManager.RestoreScreen();
        }

        protected override void Update()
        {
            base.Update();

            if (GameInput.Instance.IsTriggered(GameButton.Action))
            {
                // The load runs inside a 3-second/2-second transition, using the id stored when
                // the playthrough began.
                TransitionManager.Transition(() =>
                {
                    PlayerSettings.LoadLastSave(MainData.PlaythroughId);
                }, 3f, 2f);
            }
        }

        public override void Dispose()
        {
            // Destroys the title and portrait sprites created in Start.
            Object.Destroy(_gameOverTitle);
            _characterSprites.ForEach(x => Object.Destroy(x));
        }
    }
}
