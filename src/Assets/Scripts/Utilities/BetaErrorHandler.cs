/*
 * Logs every exception and, when bug reports are allowed, opens a bug-report modal. It also counts
 * errors that arrive within 0.1 seconds of the previous one. Once that run reaches five, it logs a
 * fatal error and quits the application if the title-screen quit option is enabled.
 */
using System;

namespace Assets.Scripts.Utilities
{
    public class BetaErrorHandler : IErrorHandler
    {
        private const int SUCCESSIVE_ERROR_TOLERANCE = 5;
        private const float ERROR_SUCCESSION_WINDOW = 0.1f;

        private int _successiveErrorCount;
        private float _previousErrorTimestamp;

        public void HandleError(Exception ex)
        {
            Logging.LogMessage("Error encountered: " + ex.ToString());
            // The gap is measured from the previous error before the timestamp is overwritten.
            // Before any error the stored time is 0, so an error in the first 0.1 seconds of game
            // time already counts.
            float difference = GameTime.Time - _previousErrorTimestamp;
            _previousErrorTimestamp = GameTime.Time;

            if (PlatformSettings.AllowTrelloBugReports)
            {
                PlayerSettings.ShowBugReportModal("Fatal Error!", ex.ToString());
            }
            
            if (difference <= ERROR_SUCCESSION_WINDOW)
            {
                // Errors at 1.00, 1.05, 1.10, 1.15, 1.20 and 1.25 seconds reach a count of 5 on
                // the sixth error. The count is not reset there, so each further quick error
                // reaches this branch again.
                _successiveErrorCount++;
                if (_successiveErrorCount >= SUCCESSIVE_ERROR_TOLERANCE)
                {
                    // kill the game (only if we have the UI to be able to restart);
                    Logging.LogError("Fatal error, exiting game.  Details: " + ex.ToString());

                    if(PlatformSettings.IncludeTitleScreenQuitOption)
                    {
                        UnityEngine.Application.Quit();
                    }
                }
            }
            else
            {
                _successiveErrorCount = 0;
            }
        }
    }
}
