/*
 * Sends every message through Debug.Log and marks severity only with a text prefix: errors get
 * "ERROR: ", warnings "WARNING: ", and plain messages none.
 */
using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// Easy logging class for debugging.
    /// </summary>
    public static class Logging
    {
        public static void LogMessage(string message)
        {
            Log(MessageType.Message, message);
        }

        public static void LogWarning(string message)
        {
            Log(MessageType.Warning, message);
        }

        public static void LogError(string message)
        {
            Log(MessageType.Error, message);
        }

        private static void Log(MessageType messageType, string message)
        {
            // Warnings and errors also go through Debug.Log rather than Debug.LogWarning or
            // Debug.LogError, so Unity's console lists them at info level.
            Debug.Log((messageType == MessageType.Error ? "ERROR: " : messageType == MessageType.Warning ? "WARNING: " : string.Empty) + message);
        }

        private enum MessageType
        {
            Message,
            Warning,
            Error
        }
    }

}
