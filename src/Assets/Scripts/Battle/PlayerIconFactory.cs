/*
 * Maps the four party members' full names to their battle turn-window icon textures, loading each
 * from the Icons resources on request.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Battle
{
    public static class PlayerIconFactory
    {
        public static Texture2D GetTurnWindowIcon(string playerName)
        {
            switch (playerName)
            {
                case "Lita LeCotta":
                    return ResourceUtility.LoadTexture("Icons", "Battle Window Icon - Lita");
                case "Adrian Omani":
                    return ResourceUtility.LoadTexture("Icons", "Battle Window Icon - Adrian");
                case "Seri Kesu":
                    return ResourceUtility.LoadTexture("Icons", "Battle Window Icon - Seri");
                case "Doren Indiel":
                    return ResourceUtility.LoadTexture("Icons", "Battle Window Icon - Doren");
            }

            // Any other name, including null, ends here with an exception.
            throw new Exception("Actor turn icon not found for name: " + playerName);
        }
    }
}
