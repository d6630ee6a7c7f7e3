/*
 * Pulses the orthographic size of the camera on this object between values picked inside a zoom
 * range, then eases back to the size it had before the shake. Shake applies the same priority
 * rules as the other shakers, using the zoom settings of an ActivShake. WriteStartShake records
 * the size to return to and the range. FixedUpdate then interpolates between successive sizes from
 * RandomPosition, which alternate above and below the middle of the range. ZoomShake and ZoomRange
 * hold these settings, with a default range of 0.6 to 8.
 */
using Calretro.Game.Unit;
using UnityEngine;

namespace Calretro.Game.Camera
{
    /// <summary>
    /// Klasa zbli?ania i odda?lania kamery.
    /// </summary>
    public class ShakingZoom : MonoBehaviour
    {
        /// <summary>
        /// Klasa do zbli?ania i odda?lania kamery.
        /// </summary>
        [System.Serializable]
        public class ZoomShake
        {
            public bool isUsed;
            /// <summary>
            /// Ampituda 0 do 1.
            /// </summary>
            public float amplitude;
            /// <summary>
            /// N od 1 do x.
            /// </summary>
            public int frequency;
            /// <summary>
            /// Szyczko?? wyt?umienia amplituty.
            /// </summary>
            public float suppressAmplitude;
            /// <summary>
            /// Minimalna i maksymalna warto?? zbli?enia kamery. 
            /// </summary>
            public ZoomRange range;

            /// <summary>
            /// Konstruktor
            /// </summary>
            public ZoomShake()
            {
                isUsed = false;
                amplitude = 0.5f;
                frequency = 7;
                suppressAmplitude = 0.965f;
                range.max = 8;
                range.min = 0.6f;
            }
        }
        /// <summary>
        /// Struktura przechowuj?ca dane do zawastosowania Clamp.
        /// </summary>
        [System.Serializable]
        public struct ZoomRange
        {
            /// <summary>
            /// Minimalna dla klamej.
            /// </summary>
            public float min;
            /// <summary>
            /// Maksymalna dla klamej.
            /// </summary>
            public float max;
        }

        private float _amplitude = 0.5f;
        private float _currentTime = 1;
        private float _time  = 0;
        private float _timeToMove = 0;
        private float _speedTimeMove = 0;
        private float _suppressAmplitude = 0.965f;
        private float _suppressMove = 0.989f;

        private float _lastDirection = 1;
        private ZoomRange _range;
        private UnityEngine.Camera _currentCamera;
        private float _projectionBackup = 1;
        private float _projectionNew = 1;
        private float _projectionOld = 1;
        private ActivShake _lastAShake;

        /// <summary>
        /// Wykorzystuje metode Awake()
        /// </summary>
        public void Awake()
        {
            _currentCamera = GetComponent<UnityEngine.Camera>();
        }

        /// <summary>
        /// Wykorzystuje metode Start()
        /// </summary>
        public void Start()
        {
            _currentTime = 1;
            _time = 0;
            _lastAShake = null;
            // Needs Awake to have found a Camera on this object. The size at start becomes the
            // first backup.
            _projectionBackup = _currentCamera.orthographicSize;

        }

        /// <summary>
        /// Wykorzystuje metode FixedUpdate()
        /// </summary>
        public void FixedUpdate()
        {
            if (_currentTime >= _time)
            {
                // Eases back instead of snapping. With a 0.02 s fixed step the factor is 0.2, so
                // each step closes a fifth of the remaining gap.
                _currentCamera.orthographicSize = Mathf.Lerp(_currentCamera.orthographicSize, _projectionBackup,Time.fixedDeltaTime * 10);
                _lastAShake = null;
                return;
            }

            _timeToMove += Time.fixedDeltaTime * _speedTimeMove;
            if (_timeToMove > 1)
            {
                _timeToMove = 0;
                // The previous target becomes the new start, so sizes chain without jumps.
                _projectionOld = _projectionNew;
                _projectionNew = RandomPosition(_amplitude);
            }

            _currentCamera.orthographicSize = Mathf.Lerp(_projectionOld, _projectionNew, _timeToMove);
            _currentTime += Time.fixedDeltaTime;

            // zmn. amplitude
            _amplitude *= _suppressAmplitude;
            _speedTimeMove *= _suppressMove;
        }

        /// <summary>
        /// Metoda rozpo?czyna zbli?enie i oddalenie kamery.
        /// </summary>
        /// <param name="aShake"></param>
        public void Shake(ActivShake aShake)
        {
            if (_lastAShake != null)
            {
                if (aShake.priority > _lastAShake.priority)
                    WriteStartShake(aShake);
                else if(aShake.priority == _lastAShake.priority)
                {
                    if (aShake.zoom.amplitude > _lastAShake.zoom.amplitude)
                        _amplitude = aShake.zoom.amplitude;
                    if (aShake.zoom.frequency > _lastAShake.zoom.frequency)
                        _speedTimeMove = aShake.zoom.frequency;
                    _currentTime = 0;
                    _time = aShake.time;
                }
            }
            else WriteStartShake(aShake);
        }

        private void WriteStartShake(ActivShake aShake)
        {
            // The backup is taken only when no shake is running, so a higher-priority shake that
            // interrupts keeps the pre-shake size. Because _lastAShake is cleared on every idle
            // step, a shake that starts while the size is still easing back records that partial
            // size instead.
            bool atRest = _lastAShake == null;
            _amplitude = Mathf.Clamp(aShake.zoom.amplitude, 0, 1);
            _speedTimeMove = aShake.zoom.frequency;
            _lastDirection = 1;
            _currentTime = 0;
            _timeToMove = 0;
            _time = aShake.time;
           
            // The range must be set before RandomPosition below, which reads it.
            _range = aShake.zoom.range;
            _lastAShake = aShake;
            _projectionNew = RandomPosition(_amplitude);
            // Starting from the current size avoids a jump when a run begins mid-zoom.
            _projectionOld = _currentCamera.orthographicSize;
            if (atRest)
                _projectionBackup = _projectionOld;
            _suppressAmplitude = aShake.zoom.suppressAmplitude;
        }
        
        private float RandomPosition(float distance)
        {
            // Example: range 0.6 to 8, distance 0.5 and a random 0.4 give offset 0.2, so t is 0.7
            // and the size is 0.6 + 7.4 * 0.7 = 5.78. The flipped _lastDirection then puts the
            // next size below the middle.
            float offset = Utils.RandomRange(0, 0.5f) * distance * _lastDirection;
            _lastDirection *= -1;
            float size = Mathf.Lerp(_range.min,_range.max, 0.5f + offset);

            size = Mathf.Clamp(size, _range.min, _range.max);
            return size;
        }
    }
}
