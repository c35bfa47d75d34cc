/*
 * Moves a position in a straight line over a duration. Begin sets the endpoints and resets the
 * clock; each Update then subtracts GameTime.DeltaTime and recomputes CurrentPosition until
 * IsDone.
 */
using UnityEngine;

namespace Assets.Scripts.Graphics
{
    /// <summary>
    /// Moves a position in a straight line from a start to a target over a time, frame by frame.
    /// </summary>
    public class PositionAdjuster
    {
        private Vector3 _startingPosition;
        private Vector3 _targetPosition;
        private float _duration;
        private float _timeRemaining;

        public Vector3 CurrentPosition { get; private set; }
        /// <summary>
        /// It starts true, so Update does nothing before the first Begin.
        /// </summary>
        public bool IsDone { get; private set; } = true;

        public void Begin(Vector3 startingPosition, Vector3 targetPosition, float duration)
        {
            _startingPosition = startingPosition;
            _targetPosition = targetPosition;
            _duration = duration;
            _timeRemaining = duration;
            // A zero or negative duration jumps straight to the target and finishes at once, so
            // Update never divides by a zero duration.
            CurrentPosition = duration > 0 ? startingPosition : targetPosition;
            IsDone = duration <= 0;
        }

        public void Update()
        {
            if (IsDone)
            {
                return;
            }

            _timeRemaining -= GameTime.DeltaTime;
            if (_timeRemaining <= 0)
            {
                _timeRemaining = 0;
                IsDone = true;
            }
            // This is the fraction of time elapsed: with a 2 s duration and 0.5 s left, 1 - 0.5/2
            // = 0.75 of the way. Clamping the time left to 0 makes the final frame land exactly on
            // the target.
            CurrentPosition = _startingPosition + (_targetPosition - _startingPosition) * (1 - _timeRemaining / _duration);
        }
    }
}
