/*
 * Creates a weather effect from a prefab chosen by weather type and strength. Each of the prefab's
 * particle systems is wrapped with a factor for how far its particles follow screen scrolling, and
 * all of them are started. Update shifts live particles by the screen movement; after Pause or
 * Stop it first drops systems that have no particles left, so Active turns false once a stopped
 * effect has faded out. Dispose destroys the prefab instance and empties the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Data;

namespace Assets.Scripts
{
	public class WeatherSystem
	{
		private sealed class WeatherParticleSystem
		{
			private readonly float _percentageMoveWithScreen;
			private readonly ParticleSystem _particleSystem;

			public bool Active
			{
				get
				{
					// This counts live particles rather than play state, so a stopped system stays
					// active until its last particles die.
					return _particleSystem.particleCount > 0;
				}
			}
			public WeatherParticleSystem(float percentageMoveWithScreen, ParticleSystem particleSystem)
			{
				_percentageMoveWithScreen = percentageMoveWithScreen;
				_particleSystem = particleSystem;
			}
			public void Pause()
			{
				_particleSystem.Pause();
			}
			public void Resume()
			{
				_particleSystem.Play();
			}
			public void Stop()
			{
				_particleSystem.Stop();
			}
			public void Update(float deltaScreenX, float deltaScreenY)
			{
				// A factor of 0 pins the particles, skipping the vertical shift as well as the
				// horizontal one.
				if (_percentageMoveWithScreen == 0)
				{
					return;
				}
				deltaScreenX *= _percentageMoveWithScreen;
				deltaScreenY *= 1;
				if (deltaScreenX == 0 && deltaScreenY == 0)
				{
					return;
				}
				// Particles are read into a new array, moved and written back; x adds the screen
				// delta and y subtracts it, since screen y grows opposite to world y. With factor
				// 1 and a delta of (2, 3), each particle moves +2 on x and -3 on y.
				ParticleSystem.Particle[] particles = new ParticleSystem.Particle[_particleSystem.particleCount];
				_particleSystem.GetParticles(particles);
				for (int i = 0; i < particles.Length; i++)
				{
					particles[i].position = new Vector3(particles[i].position.x + deltaScreenX, particles[i].position.y - deltaScreenY, particles[i].position.z);
				}
				_particleSystem.SetParticles(particles, particles.Length);
			}
		}
		private bool _disposed;
		private GameObject _gameObject;
		private bool _waitingToBeDisposed;
		private List<WeatherParticleSystem> _particleSystems
		{
			get;
			set;
		}
		public bool Active
		{
			get
			{
				return _particleSystems.Count > 0;
			}
		}
		public WeatherSystem(WeatherType weatherType, int weatherStrength, string weatherPrefabName = "")
		{
			_particleSystems = new List<WeatherParticleSystem>();
			if (weatherType == WeatherType.Snow)
			{
				_gameObject = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Weather/Snow"));

				_particleSystems.Add(new WeatherParticleSystem(1f, _gameObject.transform.Find("LayerA - BehindTiles").GetComponent<ParticleSystem>()));
				_particleSystems.Add(new WeatherParticleSystem(1f, _gameObject.transform.Find("LayerB - BehindTiles").GetComponent<ParticleSystem>()));
				_particleSystems.Add(new WeatherParticleSystem(1.0f, _gameObject.transform.Find("Layer1 - Furthest").GetComponent<ParticleSystem>()));
				_particleSystems.Add(new WeatherParticleSystem(1f, _gameObject.transform.Find("Layer2").GetComponent<ParticleSystem>()));
				_particleSystems.Add(new WeatherParticleSystem(1f, _gameObject.transform.Find("Layer3").GetComponent<ParticleSystem>()));
				_particleSystems.Add(new WeatherParticleSystem(1f, _gameObject.transform.Find("Layer4").GetComponent<ParticleSystem>()));
				_particleSystems.Add(new WeatherParticleSystem(1f, _gameObject.transform.Find("Layer5 - Closest").GetComponent<ParticleSystem>()));
				_particleSystems.Add(new WeatherParticleSystem(1f, _gameObject.transform.Find("Layer6 - Large").GetComponent<ParticleSystem>()));
			}
			else if (weatherType == WeatherType.Rain)
			{
				// Strength 0 selects light rain, 1 selects medium rain, and any other value
				// selects heavy rain.
				var weatherEffectName =
					weatherStrength == 0 ? "LightRain" :
					weatherStrength == 1 ? "MediumRain" :
					"HeavyRain";
				_gameObject = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Weather/" + weatherEffectName));

				// Light and medium rain share the same child layout, with streaks that follow the
				// screen and splashes that stay pinned; heavy rain pins all three layers,
				// including the fog.
				if (weatherStrength == 0)
				{
					_particleSystems.Add(new WeatherParticleSystem(1f, _gameObject.transform.Find("PS_RainStreak").GetComponent<ParticleSystem>()));
					_particleSystems.Add(new WeatherParticleSystem(0f, _gameObject.transform.Find("PS_RainStreak").Find("SE_RainSplash").GetComponent<ParticleSystem>()));
				}
				else if (weatherStrength == 1)
				{
					_particleSystems.Add(new WeatherParticleSystem(1f, _gameObject.transform.Find("PS_RainStreak").GetComponent<ParticleSystem>()));
					_particleSystems.Add(new WeatherParticleSystem(0f, _gameObject.transform.Find("PS_RainStreak").Find("SE_RainSplash").GetComponent<ParticleSystem>()));
				}
				else
				{
					//heavy rain
					_particleSystems.Add(new WeatherParticleSystem(0f, _gameObject.transform.Find("PS_RainStreak").GetComponent<ParticleSystem>()));
					_particleSystems.Add(new WeatherParticleSystem(0f, _gameObject.transform.Find("PS_RainStreak").Find("SE_RainSplash").GetComponent<ParticleSystem>()));
					_particleSystems.Add(new WeatherParticleSystem(0f, _gameObject.transform.Find("PS_RainStreak").Find("PS_Fog").GetComponent<ParticleSystem>()));
				}
			}
			else if (weatherType == WeatherType.Custom)
			{
				try
				{
					// Each direct child of the custom prefab is wrapped with factor 1; if loading
					// fails, the error is logged and any systems added before the failure are
					// kept.
					_gameObject = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Weather/" + weatherPrefabName));
					for (int i = 0; i < _gameObject.transform.childCount; i++)
					{
						_particleSystems.Add(new WeatherParticleSystem(1, _gameObject.transform.GetChild(i).gameObject.GetComponent<ParticleSystem>()));
					}
				}
				catch (Exception ex)
				{
					Logging.LogError("Failed to load weather prefab: " + weatherPrefabName + ".  Details: " + ex);
				}
			}
			else
			{
				// An unimplemented type returns with no GameObject and an empty list, so Active is
				// false.
				Logging.LogWarning("Weather effect not implemented: " + weatherType.ToString());
				return;
			}

			// Playback starts only here, after every layer has been collected.
			for (int i = 0; i < _particleSystems.Count; i++)
			{
				_particleSystems[i].Resume();
			}
		}
		public void Pause()
		{
			// Pause marks the effect for removal the same way Stop does; Resume clears the mark.
			_waitingToBeDisposed = true;
			for (int i = 0; i < _particleSystems.Count; i++)
			{
				_particleSystems[i].Pause();
			}
		}
		public void Resume()
		{
			_waitingToBeDisposed = false;
			for (int i = 0; i < _particleSystems.Count; i++)
			{
				_particleSystems[i].Resume();
			}
		}
		public void Stop()
		{
			_waitingToBeDisposed = true;
			for (int i = 0; i < _particleSystems.Count; i++)
			{
				_particleSystems[i].Stop();
			}
		}
		public void Update(float deltaScreenX, float deltaScreenY)
		{
			if (_waitingToBeDisposed)
			{
				// Finished systems are nulled in place and then removed in one pass, so the
				// indexes stay valid while looping.
				for (int i = 0; i < _particleSystems.Count; i++)
				{
					if (!_particleSystems[i].Active)
					{
						_particleSystems[i] = null;
					}
				}

				_particleSystems.RemoveAll(x => x == null);
			}

			for (int i = 0; i < _particleSystems.Count; i++)
			{
				_particleSystems[i].Update(deltaScreenX, deltaScreenY);
			}
		}
		public void Dispose()
		{
			if (_disposed)
			{
				return;
			}

			_disposed = true;

			UnityEngine.Object.Destroy(_gameObject);
			// Clearing the list makes Active false after disposal.
			_particleSystems.Clear();
		}
	}
}
