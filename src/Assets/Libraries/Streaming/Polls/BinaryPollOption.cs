/*
 * Base for one choice in a two-way chat poll: a display name, an icon texture with an optional
 * sub-rectangle, and an effect that subclasses run in Apply.
 */
using UnityEngine;

namespace Assets.Libraries.Streaming.Polls
{
	public abstract class BinaryPollOption
	{
		public string Name { get; private set; }
		public Texture2D IconTexture { get; private set; }
		public Rect? IconRect { get; private set; }

		protected BinaryPollOption(string name, Texture2D iconTexture, Rect? iconRect)
		{
			Name = name;
			IconTexture = iconTexture;
			IconRect = iconRect;
		}

		public abstract void Apply();
	}
}
