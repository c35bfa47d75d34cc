/*
 * Drives a set of scrolling cloud panoramas over the map, active only while the current map
 * background is one of the configured texture names. Update notices a map change by comparing map
 * ids, reads the background texture name from the scene's spriteset and passes it to
 * PanoramaChanged, which either disposes every cloud or arms an immediate spawn. While active and
 * visible, a countdown fed by game delta time calls SpawnCloud at random intervals. SpawnCloud
 * first disposes clouds whose panorama reports it is waiting to repeat, then adds one more if
 * under the cap. After Dispose, Update does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Graphics;
using UnityEngine;

namespace Assets.Scripts
{
	public abstract class CloudManager
	{
		#region Instance Variables

		private readonly int _z;

		// Cloud Spawning-related constants
		private readonly float _cloudSpawnMinInterval;
		private readonly float _cloudSpawnMaxInterval;
		private readonly int _maxClouds;
		private readonly string[] _mapBackgroundTextureNames;
		private readonly float[] _cloudScrollSpeeds;
		private readonly string[] _cloudTextureNames;

		// State
		private int _currentMapId;
		private string _currentMapPanoramaTextureName;
		private bool _cloudsAreActive;

		/// <summary>
		/// Live cloud panoramas; each is disposed before it leaves this list, and Visible is pushed
		/// to all of them.
		/// </summary>
		private List<Panorama> _clouds;
		private float _timeUntilNextCloudSpawn;

		private bool _disposed;
		#endregion

		#region Properties

		/// <summary>
		/// Whether or not the clouds are visible.
		/// </summary>
		private bool _visible;
		public bool Visible
		{
			get { return _visible; }
			set
			{
				_visible = value;
				// Only the clouds alive now are changed; while hidden, Update still moves them but
				// spawns no new ones.
				_clouds.ForEach(x =>
				{
					x.Visible = value;
				});
			}
		}

		#endregion

		#region Constructor

		protected CloudManager(
			int z,
			float cloudSpawnMinInterval,
			float cloudSpawnMaxInterval,
			int maxClouds,
			string[] mapBackgroundTextureNames,
			float[] cloudScrollSpeeds,
			string[] cloudTextureNames
			)
		{
			_z = z;

			_cloudSpawnMinInterval = cloudSpawnMinInterval;
			_cloudSpawnMaxInterval = cloudSpawnMaxInterval;
			_maxClouds = maxClouds;
			_mapBackgroundTextureNames = mapBackgroundTextureNames;
			_cloudScrollSpeeds = cloudScrollSpeeds;
			_cloudTextureNames = cloudTextureNames;

			_visible = true;
			_clouds = new List<Panorama>();
		}

		#endregion

		#region Main Methods

		public void PanoramaChanged(string newPanoramaName)
		{
			// A repeated name is ignored, so a spawn countdown already running is not reset.
			if (newPanoramaName == _currentMapPanoramaTextureName)
            {
				return;
            }
			_currentMapPanoramaTextureName = newPanoramaName;

			// Any name outside the configured list turns clouds off and disposes the live ones at
			// once.
			if (!_mapBackgroundTextureNames.Contains(newPanoramaName))
            {
				_cloudsAreActive = false;
				_clouds.ForEach(x => x.Dispose());
				_clouds.Clear();
				return;
            }

			_cloudsAreActive = true;
			// Zero makes the next visible Update spawn a cloud straight away.
			_timeUntilNextCloudSpawn = 0;
		}

		private void SpawnCloud(GameScreen screen)
		{
			// Clean out any completed clouds.
			var cloudsToRemove = new List<Panorama>();
			// Clouds are disposed during the scan but removed afterwards, so the indices stay
			// valid while looping.
			for (int i = 0; i < _clouds.Count; i++)
			{
				if (_clouds[i].WaitingToRepeat)
				{
					cloudsToRemove.Add(_clouds[i]);
					_clouds[i].Dispose();
				}
			}

			if (cloudsToRemove.Count > 0)
			{
				_clouds.RemoveAll(x => cloudsToRemove.Contains(x));
			}

			// Add a new cloud.
			if (_clouds.Count >= _maxClouds)
			{
				return;
			}

			var nextZ = _z;
			// Takes the lowest Z from _z to _z + 99 that no live cloud uses; e.g. with _z 10 and
			// clouds at 10 and 11, the new cloud gets 12. If all 100 are taken, nextZ stays _z.
			for (int i = _z; i < _z + 100; i++)
			{
				bool found = false;
				for (int j = 0; j < _clouds.Count; j++)
				{
					if (_clouds[j].Z == i)
					{
						found = true;
					}
				}

				if (!found)
				{
					nextZ = i;
					break;
				}
			}

			var cloudTexture = ResourceUtility.LoadTexture("Clouds", _cloudTextureNames[UnityEngine.Random.Range(0, _cloudTextureNames.Length)]);
			var cloudScrollSpeed = _cloudScrollSpeeds[UnityEngine.Random.Range(0, _cloudScrollSpeeds.Length)];
			// The integer overload of Random.Range excludes its maximum, so a 64-pixel-tall
			// texture gets a Y from -32 to 207.
			var cloudY = UnityEngine.Random.Range(-1 * cloudTexture.height / 2, 240 - cloudTexture.height / 2);
			_clouds.Add(new Panorama(screen, cloudTexture, cloudScrollSpeed, 0, 9999, true, nextZ, null, cloudY, true, true));
		}

		#endregion

		#region Unity lifecycle methods

		public void Update(GameMap gameMap, GameScreen screen)
		{
			if (_disposed || SceneMap.Instance == null || SceneMap.Instance.Spriteset == null)
			{
				return;
			}

			if (gameMap.MapId != _currentMapId)
			{
				_currentMapId = gameMap.MapId;
				// A missing background gives an empty name, which turns clouds off unless that
				// name is listed.
				var panoramaTextureName = SceneMap.Instance.Spriteset.MapBackground == null ? string.Empty : SceneMap.Instance.Spriteset.MapBackground.TextureName;
				PanoramaChanged(panoramaTextureName);
			}

			if (!_cloudsAreActive)
			{
				return;
			}

			// Existing clouds keep updating even when hidden; only spawning below is gated on
			// Visible.
			for (int i = 0; i < _clouds.Count; i++)
			{
				_clouds[i].Update(gameMap, screen);
			}

			if (!Visible)
			{
				return;
			}

			_timeUntilNextCloudSpawn -= GameTime.DeltaTime;
			if (_timeUntilNextCloudSpawn <= 0)
			{
				// The float overload picks an interval anywhere from the minimum to the maximum.
				_timeUntilNextCloudSpawn = UnityEngine.Random.Range(_cloudSpawnMinInterval, _cloudSpawnMaxInterval);
				SpawnCloud(screen);
			}
		}

		public void Dispose()
		{
			// A second call does nothing.
			if (_disposed)
			{
				return;
			}
			_disposed = true;
			_clouds.ForEach(x => x.Dispose());
			_clouds.Clear();
		}

		#endregion
	}
}
