/*
 * Configures the base CloudManager for panorama clouds: depth 50, spawn interval bounds of 1 and
 * 8, at most five clouds, and fixed lists of background textures, scroll speeds and cloud
 * textures.
 */
namespace Assets.Scripts
{
	public class PanoramaCloudManager : CloudManager
	{
		const float CLOUD_SPAWN_MIN_INTERVAL = 1f;
		const float CLOUD_SPAWN_MAX_INTERVAL = 8f;
		const int MAX_CLOUDS = 5;
		const int CLOUD_Z = 50;

		/// <summary>
		/// The background names, speeds and cloud textures pass unchanged to the base constructor.
		/// </summary>
		static readonly string[] _cloudMapBackgroundTextureNames = new string[] { "Balgres", "Islands01", "island6" };
		static readonly float[] _cloudScrollSpeeds = new float[] { 4, 5, 6, 7, 8, 9, 10, 11, 12 };
		static readonly string[] _cloudTextureNames = new string[] { "Cloud1", "Cloud2", "Cloud3", "Cloud5", "Cloud6", "Cloud7", "Cloud8", "Cloud9", "Cloud11", "Cloud14", "Cloud15", "Cloud16", "Cloud17", "Cloud18" };

		public PanoramaCloudManager() :
			base(CLOUD_Z, CLOUD_SPAWN_MIN_INTERVAL, CLOUD_SPAWN_MAX_INTERVAL, MAX_CLOUDS, _cloudMapBackgroundTextureNames, _cloudScrollSpeeds, _cloudTextureNames)
		{
		}
	}
}
