/*
 * Draws a tavern slot marker at a fixed HUD position and, once SetNpc is called, an icon for the
 * NPC type placed beside it. Dispose removes both sprites.
 */
using Assets.Scripts;
using UnityEngine;

namespace Assets.Libraries.Streaming.Polls
{
	public class TavernNpcDisplay
	{
		private GameObject _tavernPositionIcon;
		private GameObject _npcIcon;

		private readonly int _x;
		private readonly int _y;
		private readonly int _z;

		public TavernNpcDisplay(int x, int y, int z)
		{
			_x = x;
			_y = y;
			_z = z;

			var tavernPositionIconTexture = ResourceUtility.LoadTexture("Icons/Twitch", "TavernPositionIcon");
			// The marker sits 9 units right of x and the NPC icon 1 unit left of it, both at draw
			// order z.
			_tavernPositionIcon = SpriteUtility.CreateSprite(x + 9, y, tavernPositionIconTexture, null, z);
		}

		public void SetNpc(SpawnableTavernNpcType npcType)
		{
			string npcIconSpriteName = "";

			switch (npcType)
			{
				case SpawnableTavernNpcType.Generic:
					npcIconSpriteName = "NpcIcon1";
					break;
				case SpawnableTavernNpcType.CraftingMerchant:
					npcIconSpriteName = "NpcIcon2";
					break;
				case SpawnableTavernNpcType.QuizMaster:
					npcIconSpriteName = "NpcIcon3";
					break;
				// Artifact merchants reuse the crafting merchant's icon.
				case SpawnableTavernNpcType.ArtifactMerchant:
					npcIconSpriteName = "NpcIcon2";
					break;
			}

			var npcIconTexture = ResourceUtility.LoadTexture("Icons/Twitch", npcIconSpriteName);
			_npcIcon = SpriteUtility.CreateSprite(_x - 1, _y, npcIconTexture, null, _z);
		}

		public void Dispose()
		{
            Object.Destroy(_tavernPositionIcon);

            // The NPC icon exists only if SetNpc has run.
            if (_npcIcon != null)
			{
                Object.Destroy(_npcIcon);
			}
		}
	}
}
