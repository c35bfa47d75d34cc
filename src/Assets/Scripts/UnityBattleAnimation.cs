/*
 * Plays battle effect animations through a static pool of prefab instances, each driven by an
 * Animator, reusing a free container before instantiating a new one. The constructor claims a
 * container, marks it in use and places it relative to the target rectangle. It then plays the
 * animation at once or leaves Update to count down a delay before playing. A container frees and
 * deactivates itself once its animator's layer-0 state has passed normalized time 1 and is not
 * transitioning, which IsDone then reports. Containers are deactivated for reuse, not destroyed.
 */
using System.Collections.Generic;
using Assets.Scripts.Graphics;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Scripts
{
	public class UnityBattleAnimation : IAnimation, IColorable
	{
		#region Variables

		private int _x;
		private int _y;
		private int _z;

		private int _width;
		private int _height;

		private GameObject _parent;

		/// <summary>
		/// Static, so it is shared by all instances and created on first construction; this code
		/// never removes containers from it.
		/// </summary>
		private static List<AnimationContainer> _animationContainers;

		private AnimationContainer _animationContainer;

		private float _delayBeforeStarting;

		private BattleAnimations _animation;

		/// <summary>
		/// Also false after Dispose, since the container reference is then null.
		/// </summary>
		public bool IsDone => _animationContainer != null && !_animationContainer.InUse;

		#region IAnimation interface

		public bool Loop { get; set; }
		public int Frame => 0;
		public bool Visible { get; set; }

		#endregion

		#region IColorable interface

		public Color Color { get; set; }

		#endregion

		#endregion

		#region Constructor

		public UnityBattleAnimation(BattleAnimations animation, Vector2 targetPosition, int targetWidth, int targetHeight, int millisecondsToDelayBeforeStarting = 0)
		{
			// Milliseconds to seconds; e.g. 500 becomes 0.5.
			_delayBeforeStarting = millisecondsToDelayBeforeStarting / 1000f;

			if (_animationContainers == null)
			{
				_animationContainers = new List<AnimationContainer>();
			}

			for (int i = 0; i < _animationContainers.Count; i++)
			{
				if (!_animationContainers[i].InUse)
				{
					_animationContainer = _animationContainers[i];
					break;
				}
			}

			if (_animationContainer == null)
			{
				_animationContainers.Add(new AnimationContainer());
				_animationContainer = _animationContainers[_animationContainers.Count - 1];
			}

			// The container is marked in use before any delay, so an animation created during the
			// delay cannot claim it too.
			_animationContainer.QueueAnimation();
			_animationContainer.SetPosition(GetAlignedPosition(animation, targetPosition, targetWidth, targetHeight));
			_animation = animation;

			if (_delayBeforeStarting <= 0)
			{
				BeginAnimation();
			}
		}

		private Vector2 GetAlignedPosition(BattleAnimations animation, Vector2 targetPosition, int targetWidth, int targetHeight)
		{
			// Integer division: a width of 45 adds 22, not 22.5.
			var center = new Vector2(targetPosition.x + targetWidth / 2, targetPosition.y - targetHeight / 2);
			switch (animation)
			{
				case BattleAnimations.Earth:
					return new Vector2(targetPosition.x + targetWidth - 20, targetPosition.y - 45);
				case BattleAnimations.Thunder:
					return new Vector2(center.x, center.y - 35);
				case BattleAnimations.Ice:
					return new Vector2(targetPosition.x + 35 + targetWidth, targetPosition.y - 35 - targetHeight);
				default:
					return center;
			}
		}

		private void BeginAnimation()
		{
			_animationContainer.PlayAnimation(_animation);
		}

		#endregion

		#region Unity lifecycle methods

		public virtual void Update()
		{
			// During the delay the container is not updated, so it stays in use.
			if (_delayBeforeStarting > 0)
			{
				_delayBeforeStarting -= GameTime.DeltaTime;
				if (_delayBeforeStarting <= 0)
				{
					BeginAnimation();
				}
				return;
			}

			_animationContainer.Update();
		}

		#endregion

		#region IAnimation Interface

		public void Dispose()
		{
			// Drops only this instance's reference; the pooled GameObject is kept for reuse.
			_animationContainer = null;
		}

		#endregion

		#region Subclasses

		private class AnimationContainer
		{
			public GameObject Owner { get; private set; }
			public bool InUse { get; private set; }

			private Animator _animator;

			public AnimationContainer()
			{
				Owner = Object.Instantiate(Resources.Load<GameObject>("Animations/BattleAnimationContainer"));
				_animator = Owner.GetComponent<Animator>();
			}

			public void SetPosition(Vector2 position)
			{
				// Converts pixels to world units at 1/16 each, flipping Y around 15; e.g. pixel
				// (160, 120) becomes (10, 7.5).
				Owner.transform.position = new Vector3(position.x * .0625f, position.y * -.0625f + 15f);
			}

			public void QueueAnimation()
			{
				InUse = true;
			}

			public void PlayAnimation(BattleAnimations animation)
			{
				InUse = true;
				Owner.SetActive(true);

				// The enum's integer value selects the clip through the BattleAnimation parameter,
				// then the trigger starts it.
				_animator.SetInteger("BattleAnimation", (int)animation);
				_animator.SetTrigger("PlayAnimation");
			}

			public void Update()
			{
				if (!InUse)
				{
					return;
				}
				
				// A normalized time above 1 means the current layer-0 state has played past one
				// full cycle.
				if (_animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 1 && !_animator.IsInTransition(0))
				{
					InUse = false;
					Owner.SetActive(false);
				}
			}
		}

		#endregion
	}
}
