/*
 * Methods invoked by animation events, each forwarding to the game player or game map or playing a
 * named sound effect, some at a given volume.
 */
using Assets.Scripts.Audio;
using UnityEngine;

namespace Assets.Scripts.Player
{
	public class PlayerAnimationEvents : MonoBehaviour
	{
		public void EndAnimation()
		{
			// Lets the player object know the current animation has finished.
			MainData.GamePlayer.EndAnimation();
		}

		public void PlayWaterEnterSoundEffect()
		{
			AudioInterface.PlaySound("water_dive");
		}

		public void PlayWaterExitSoundEffect()
		{
			AudioInterface.PlaySound("water_exit");
		}

		public void PlayWaterItemSoundEffect()
		{
			AudioInterface.PlaySound("water_item");
		}

		public void PlayItemSoundEffect()
		{
			AudioInterface.PlaySound("item1");
		}

		public void PlayFlyingTransformSoundEffect()
		{
			AudioInterface.PlaySound("Holy3", 100);
		}

		public void PlayFlyingTransformFinishedSoundEffect()
		{
			AudioInterface.PlaySound("Wind2", volume: 130);
		}

		public void PlayWaterSplashSoundEffect()
		{
			AudioInterface.PlaySound("water1", volume: 70);
		}

		/// <summary>
		/// Intentionally left empty in the shown code.
		/// </summary>
		public void EndBattleAnimation()
		{
		}

		/// <summary>
		/// Completes the gathering pick on the map, then plays the item sound.
		/// </summary>
		public void GatheringAnimationPayload()
		{
			GameMap.Instance.FinishPickingGatheringNode();
			AudioInterface.PlaySound("item1");
		}

		public void HideFishyGatheringNode()
		{
			GameMap.Instance.HideFishyGatheringNode();
		}

		public void PlayMiningSoundEffect()
		{
			AudioInterface.PlaySound("Mining", 100);
		}

		public void PlayHarvestingSoundEffect()
		{
			AudioInterface.PlaySound("Harvesting", 100);
		}
	}
}
