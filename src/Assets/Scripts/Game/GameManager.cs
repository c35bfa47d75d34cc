/*
 * Drives the game from Unity's lifecycle. Start sets up file I/O, Steam achievements and the beta
 * error handler, then hands this object to PlayerSettings.Run, and Update runs
 * PlayerSettings.MainLoop each frame. Twitch mode pairs a chat connection with a poll manager.
 * ActivateTwitchMode creates the two together and DeactivateTwitchMode tears them down together;
 * OnDestroy also calls it before it shuts down achievements and I/O.
 */
using System;
using Assets.Libraries.Steam;
using Assets.Libraries.Streaming;
using Assets.Scripts.Serialization;
using Assets.Scripts.Utilities;
using UnityEngine;

namespace Assets.Scripts.Game
{
    /// <summary>
    /// The start scene's "GameManager" object: starts the game's services and scenes and runs the main loop each frame.
    /// Its fields are set in the start scene.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        public GameObject InputCanvas;
        public string TwitchServerAddress = "irc.chat.twitch.tv";
        public int TwitchServerPort = 6667;
        public string TwitchChannel = string.Empty;

        private IStreamingService _streamingService;
        /// <summary>
        /// This is set only when the beta is enabled. While it is null, Update does not catch
        /// exceptions, and they escape.
        /// </summary>
        private IErrorHandler _errorHandler;

        public int PlaySpeed { get; set; } = 1;
        public StreamingPollManager StreamingPollManager { get; private set; }
        /// <summary>
        /// Twitch mode counts as on while a poll manager exists. ActivateTwitchMode creates one
        /// only after a successful connect.
        /// </summary>
        public bool TwitchModeEnabled => StreamingPollManager != null;

        private void Start()
        {
            IOWrapper.Init(new IOHandler());

            if (PlatformSettings.SteamEnabled)
            {
                AchievementHandler.Initialize(new SteamAchievementHandler());
            }

            if (PlatformSettings.BetaEnabled)
            {
                _errorHandler = new BetaErrorHandler();
            }

            // This runs last, after I/O, achievements and the error handler are in place.
            PlayerSettings.Run(this);
        }

        private void Update()
        {
            try
            {
                PlayerSettings.MainLoop();
            }
            catch (Exception ex) when (_errorHandler != null)
            {
                // The filter catches an exception only when a handler exists. In either case the
                // rest of that frame's MainLoop does not run.
                _errorHandler.HandleError(ex);
            }
        }

        public void ActivateTwitchMode()
        {
            // Returns at once if Twitch is off for the platform, the channel is blank, or Twitch
            // mode is already on, so repeated calls never open a second connection.
            if (!PlatformSettings.TwitchEnabled || string.IsNullOrWhiteSpace(TwitchChannel) || TwitchModeEnabled)
            {
                return;
            }

            var streamingService = new TwitchApiService();
            try
            {
                // The channel is trimmed and lowercased first, so " SomeChannel " becomes
                // "somechannel". A false result or an exception both leave Twitch mode off, and
                // only the exception is logged.
                if (!streamingService.Connect(TwitchServerAddress, TwitchServerPort, string.Empty, string.Empty, TwitchChannel.Trim().ToLowerInvariant()))
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Logging.LogError("Failed to connect to Twitch chat.  Details: " + ex.Message);
                return;
            }

            // The service is stored only after a successful connect, so a failed attempt leaves
            // both fields null.
            _streamingService = streamingService;
            StreamingPollManager = new StreamingPollManager(_streamingService);
            StreamingPollManager.ActivatePolling();
        }

        public void DeactivateTwitchMode()
        {
            // Stops polling before disconnecting the service it polls. Both fields are cleared, so
            // a second call does nothing.
            if (StreamingPollManager != null)
            {
                StreamingPollManager.DeactivatePolling();
                StreamingPollManager = null;
            }

            if (_streamingService != null)
            {
                _streamingService.Disconnect();
                _streamingService = null;
            }
        }

        private void OnDestroy()
        {
            // Shuts down in the reverse order of Start: Twitch first, then achievements, then I/O
            // last.
            DeactivateTwitchMode();
            AchievementHandler.Shutdown();
            IOWrapper.Dispose();
        }
    }
}
