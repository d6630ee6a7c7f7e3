/*
 * Moves this object's local position in a decaying back-and-forth jitter while a shake runs, and
 * snaps it to the origin when the shake's time is up. Shake uses priority to decide whether an
 * incoming ActivShake starts a fresh run through WriteStartShake, restarts the current one, or is
 * ignored. Shakes arriving within firstSleepTime seconds of Start are dropped. FixedUpdate steps
 * between targets from RandomPosition, each on the opposite side of the last, while amplitude and
 * step speed shrink every fixed step.
 */
using Calretro.Game.Unit;
using UnityEngine;

namespace Calretro.Game.Camera
{
    /// <summary>
    /// Klasa drg?u?enia kamery w pozycji X i Y
    /// </summary>
    public class Shaking : MonoBehaviour
    {
        public float firstSleepTime = 3;

        private float _amplitude;
        private bool _lockX;
        private bool _lockY;
        private float _currentTime = 1;
        private float _time;
        private float _timeToMove;
        private float _speedTimeMove;
        private float _suppressAmplitude = 0.965f;
        private float _suppressMove = 0.989f;
        private float _firstSleepEndTime;

        private Transform _tm;
        private Vector2 _nextPosition = Vector2.up;
        private Vector2 _oldPosition = Vector2.zero;
        private ActivShake _lastAShake;

        /// <summary>
        /// Wykorzystuje metode Start()
        /// </summary>
        public void Start()
        {
            _tm = transform;
            _currentTime = 1;
            _time = 0;
            _lastAShake = null;
            _firstSleepEndTime = Time.time + firstSleepTime;
        }

        /// <summary>
        /// Wykorzystuje metode FixedUpdate()
        /// </summary>
        public void FixedUpdate()
        {
            // When elapsed time reaches the shake length, the offset is reset to zero on every
            // step and the next Shake call counts as a fresh start.
            if (_currentTime >= _time)
            {
                _tm.localPosition = Vector2.zero;
                _lastAShake = null;
                return;
            }
            // _timeToMove is the 0..1 progress toward the current target. With frequency 5 and a
            // 0.02 s fixed step it gains 0.1 per step, so a new target is picked about every ten
            // steps.
            _timeToMove += Time.deltaTime * _speedTimeMove;
            if (_timeToMove > 1)
            {
                _timeToMove = 0;
                _nextPosition = RandomPosition(_lockX, _lockY, _amplitude);
                _oldPosition = transform.localPosition;
            }

            _tm.localPosition = Vector2.Lerp(_oldPosition, _nextPosition, _timeToMove);
            _currentTime += Time.deltaTime;

            // zmn. amplitude
            _amplitude *= _suppressAmplitude;
            // Both decays apply per fixed step. At 0.965 the amplitude is about 0.17 of its start
            // after 50 steps, and the decay only affects targets picked later.
            _speedTimeMove *= _suppressMove;
        }

        /// <summary>
        /// Funkcja drgni?cia kamery
        /// </summary>
        /// <param name="aShake"></param>
        public void Shake(ActivShake aShake)
        {
            if (UnityEngine.Time.time < _firstSleepEndTime)
                return;
            if (_lastAShake != null)
            {
                if (aShake.priority > _lastAShake.priority)
                    WriteStartShake(aShake);
                else if (aShake.priority == _lastAShake.priority)
                {
                    // An equal priority restarts the run with new amplitude, frequency and length,
                    // but keeps the current locks, suppress factors and target.
                    _amplitude = aShake.amplitude;
                    _speedTimeMove = aShake.frequency;
                    _currentTime = 0;
                    _timeToMove = 0;
                    _time = aShake.time;
                    _lastAShake = aShake;
                }
            }
            else WriteStartShake(aShake);
        }

        private void WriteStartShake(ActivShake aShake)
        {
            _amplitude = aShake.amplitude;
            _speedTimeMove = aShake.frequency;
            _lockX = aShake.lockX;
            _lockY = aShake.lockY;
            _currentTime = 0;
            _timeToMove = 0;
            _time = aShake.time;
            // Seeds the direction that RandomPosition flips. A locked shake then keeps alternating
            // along Y when lockX is set, and along X when only lockY is set.
            _nextPosition = aShake.lockX ? Vector2.up : aShake.lockY ? Vector2.right : Vector2.up;
            _nextPosition = RandomPosition(aShake.lockX, aShake.lockY, aShake.amplitude);
            _oldPosition = transform.localPosition;
            _suppressAmplitude = aShake.suppressAmplitude;
            _suppressMove = aShake.suppressMove;
            _lastAShake = aShake;
        }

        private Vector2 RandomPosition(bool lockX, bool lockY, float distance)
        {
            if (lockX || lockY)
                return _nextPosition.normalized * -1 * distance;
            else
            {
                Vector2 opposite = _nextPosition.normalized * -1;

                return UnityEngine.Quaternion.Euler(0, 0, Utils.RandomRange(-50f, 50f)) * opposite * distance;
            }
        }
    }
}
