/*
 * Builds a fixed pool of poll options once, in the static constructor, and hands out random pairs
 * of them. Their effects change the player's party, inventory or aether bar, or turn nearby enemy
 * events into spawned encounters. The options are grouped into beneficial, detrimental and neutral
 * arrays and then joined into one array that GetRandomOptionPair draws from, so the grouping does
 * not weight the draw. Each effect is a lambda that runs later through Apply when a poll ends, so
 * it reads MainData and GameMap at that moment, not at construction.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Audio;
using Assets.Scripts.Battle;
using Assets.Scripts.Data;
using Assets.Scripts.Models;
using UnityEngine;
using Event = Assets.Scripts.Data.Event;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using ResourceUtility = Assets.Scripts.ResourceUtility;

namespace Assets.Libraries.Streaming.Polls
{
	public static class BinaryPollOptionFactory
	{
		private static BinaryPollOption[] _beneficialOptions;
		private static BinaryPollOption[] _detrimentalOptions;
		private static BinaryPollOption[] _neutralOptions;

		private static BinaryPollOption[] _allOptions;

		static BinaryPollOptionFactory()
		{
			_beneficialOptions = new BinaryPollOption[]
			{
				new GenericBinaryPollOption("Heal Injuries", ResourceUtility.LoadTexture("Icons/Twitch", "Poll_HealInjuries"), null, () =>
				{
					GameMap.Instance.ShowAnimation(609, CharacterEventIds.Player);

					for (var i = 0; i < MainData.PlayerData.Party.Length; i++)
					{
						// Replacing the list drops every stat modifier on each party member,
						// injuries included.
						MainData.PlayerData.Party[i].StatModifiers = new List<StatModifier>();
					}
				}),
				new GenericBinaryPollOption("Life Potion", ResourceUtility.LoadTexture("Icons/Twitch", "Poll_HealingPotion"), null, () =>
				{
					// The potion tier follows the highest party level: above 25 gives 1223, 11 to
					// 25 gives 1217, and 10 or less gives 42. Max throws on an empty party.
					var maxLevel = MainData.PlayerData.Party.Max(x => x.Level);
					var potionId = maxLevel > 25 ? 1223 : (maxLevel > 10 ? 1217 : 42);
					AddItem(potionId);
				}),
				new GenericBinaryPollOption("Revive Potion", ResourceUtility.LoadTexture("Icons/Twitch", "Poll_RevivePotion"), null, () => {
					var maxLevel = MainData.PlayerData.Party.Max(x => x.Level);
					// Level 20 or below gives 1214; level 21 and up gives 1225.
					AddItem(maxLevel <= 20 ? 1214 : 1225);
				}),
				new GenericBinaryPollOption("Aether Potion", ResourceUtility.LoadTexture("Icons/Twitch", "Poll_AetherPotion"), null, () =>
				{
					AddItem(1219);
				}),
				new GenericBinaryPollOption("Charge Aether", ResourceUtility.LoadTexture("Icons/Twitch", "Poll_ChargeAether"), null, () =>
				{
					GameMap.Instance.ShowAnimation(277, CharacterEventIds.Player);
					MainData.PlayerData.UltBarChargePercentage = 100.0;
				})
			};
			_detrimentalOptions = new BinaryPollOption[]
			{
				new GenericBinaryPollOption("Injury", ResourceUtility.LoadTexture("Icons/Twitch", "Poll_Injury"), null, () =>
				{
					GameMap.Instance.ShowAnimation(667, CharacterEventIds.Player);

					for (int i = 0; i < MainData.PlayerData.Party.Length; i++)
					{
						var newInjury = InjuryFactory.GetInjury(MainData.PlayerData.Party[i]);

						// Each injury name stacks at most five times per member, so a sixth
						// identical roll is dropped for that member only.
						if (MainData.PlayerData.Party[i].StatModifiers.Count(x => x.Name == newInjury.Name) < 5)
						{
							MainData.PlayerData.Party[i].StatModifiers.Add(newInjury);
						}
					}
				}),
				new GenericBinaryPollOption("Drain Aether", ResourceUtility.LoadTexture("Icons/Twitch", "Poll_DrainAether"), null, () =>
				{
					GameMap.Instance.ShowAnimation(652, CharacterEventIds.Player);
					MainData.PlayerData.UltBarChargePercentage = 0.0;
				})
			};
			_neutralOptions = new BinaryPollOption[]
			{
				new GenericBinaryPollOption("Spawn Miniboss", ResourceUtility.LoadTexture("Icons/Twitch", "Poll_SpawnMiniboss"), null, () =>
				{
					GameMap.Instance.ShowAnimation(632, CharacterEventIds.Player);
					var events = GameMap.Instance.AllEnemyEvents;

					// With no enemy events on the map nothing is spawned, although the animation
					// above has already played.
					if (events.Count > 0)
					{
						var gameEvent = events[Random.Range(0, events.Count)];
						var ev = gameEvent.Event;

						// Rewrites an existing enemy event rather than creating a new one. Its
						// pages are replaced by a single page that walks toward the player and
						// runs the two commands on touch.
						ev.EventPages = new EventPage[]
						{
							new EventPage
							{
								AnimationType = 0,
								Trigger = Trigger.EventTouch,
								EventLayer = EventLayer.SameAsCharacters,
								MoveSpeed = 3,
								MoveType = MoveType.ApproachPlayer,
								SpriteName = "Shrine Stuff",
								SpriteIndex = 7,
								MoveFrequency = 4,
								PageConditions = new EventPageCondition(),
								EventCommands = new EventCommand[]
								{
									new EventCommand{CommandCode = 12410, CommandText = "/battle 335"},
									new EventCommand{CommandCode = 12320 }
								}
							}
						};
						gameEvent.Refresh();
					}
				}),
				new GenericBinaryPollOption("Spawn Enemy", ResourceUtility.LoadTexture("Icons/Twitch", "Poll_SpawnEnemy"), null, () =>
				{
					GameMap.Instance.ShowAnimation(602, CharacterEventIds.Player);
					var events = GameMap.Instance.AllEnemyEvents;

					if (events.Count > 0)
					{
						var gameEvent = events[Random.Range(0, events.Count)];
						var ev = gameEvent.Event;

						// Same rewrite as the miniboss option; only the sprite and the battle
						// command text differ.
						ev.EventPages = new EventPage[]
						{
							new EventPage
							{
								AnimationType = 0,
								Trigger = Trigger.EventTouch,
								EventLayer = EventLayer.SameAsCharacters,
								MoveSpeed = 3,
								MoveType = MoveType.ApproachPlayer,
								SpriteName = "Misc1",
								SpriteIndex = 7,
								MoveFrequency = 4,
								PageConditions = new EventPageCondition(),
								EventCommands = new EventCommand[]
								{
									new EventCommand{CommandCode = 12410, CommandText = "/battle 334"},
									new EventCommand{CommandCode = 12320 }
								}
							}
						};
						gameEvent.Refresh();
					}
				})
			};

			// The pool holds nine options (five beneficial, two detrimental, two neutral), each
			// equally likely to be drawn.
			var allOptions = new List<BinaryPollOption>();
			allOptions.AddRange(_beneficialOptions);
			allOptions.AddRange(_detrimentalOptions);
			allOptions.AddRange(_neutralOptions);
			_allOptions = allOptions.ToArray();
		}

		private static void AddItem(int itemId)
		{
			// The id must exist in Database.Items. The item's sprite rect and name feed the corner
			// notification, then one copy is added to the inventory and a sound plays.
			var item = Database.Items.FirstOrDefault(x => x.Id == itemId);
			var itemSpriteSheet = ResourceUtility.LoadTexture("Icons", "ItemIcons");

			GameScreen.Instance.AddCornerNotification(itemSpriteSheet, item.SpriteRect, item.Name, 1, false);
			MainData.PlayerData.AddItem(item.Id, 1);

			AudioInterface.PlaySound("Item1");
		}

		public static BinaryPollOption[] GetRandomOptionPair()
		{
			// The first pick is uniform, and the second is redrawn until it is a different
			// instance, so a pair never repeats an option. This needs at least two options in the
			// pool, or the loop never ends.
			var firstOption = _allOptions[Random.Range(0, _allOptions.Length)];
			BinaryPollOption secondOption = null;

			while (firstOption == secondOption || secondOption == null)
			{
				secondOption = _allOptions[Random.Range(0, _allOptions.Length)];
			}

			return new BinaryPollOption[] { firstOption, secondOption };
		}
	}
}
