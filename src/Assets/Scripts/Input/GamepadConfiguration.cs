/*
 * Serializable pairing of a gamepad name with the layout type it uses.
 */
using System;
using static Assets.Scripts.Input.GamepadMapping;

namespace Assets.Scripts.Input
{
	[Serializable]
	public class GamepadConfiguration
	{
		public string GamepadName;
		public GamepadLayoutType LayoutType;
	}
}
