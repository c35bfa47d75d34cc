/*
 * Concrete poll option whose Apply invokes the delegate given at construction, which lets the
 * factory define each option's effect as a lambda.
 */
using System;
using Assets.Scripts;
using UnityEngine;
using Assets.Scripts.Models;
using Assets.Scripts.Audio;
using static Assets.Scripts.MainData;

namespace Assets.Libraries.Streaming.Polls
{
	public class GenericBinaryPollOption : BinaryPollOption
	{
		private Action _applyAction;

		public GenericBinaryPollOption(string name, Texture2D iconTexture, Rect? iconRect, Action applyAction)
			: base(name, iconTexture, iconRect)
		{
			_applyAction = applyAction;
		}

		public override void Apply()
		{
			_applyAction();
		}
	}
}
