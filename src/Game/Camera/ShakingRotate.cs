/*
 * Rocks this object around its Z axis in a decaying back-and-forth motion, and returns it to the
 * identity rotation when the shake's time ends. Shake reads the rotate settings of an ActivShake
 * and applies the same priority rules as the positional shaker. FixedUpdate interpolates from the
 * previous target angle to the next, flipping the sign each time. RotateShake is the serializable
 * block of these settings, defaulting to amplitude 0.1, frequency 7 and suppression 0.965.
 */
using UnityEngine;

using Calretro.Game.Unit;


namespace Calretro.Game.Camera
{
    /// <summary>
    /// Klasa drg?u?enia kamery o osi Z. Funkcjonalno?ci s? podobne jak i w klasie <see cref="Calretro.Game.Camera.Shaking"/>
    /// </summary>
    public class ShakingRotate : MonoBehaviour
    {
        /// <summary>
        /// Klasa obrotu drgania
        /// </summary>
        [System.Serializable]
        public class RotateShake
        {
            /// <summary>
            /// Czy drganie obrotu o oi Z jest uzywane.
            /// </summary>
            [TooltipAttribute("od 0 do 1")]
            public bool isUsed;
            /// <summary>
            /// Ampituda drgania.
            /// </summary>
            public float amplitude;
            /// <summary>
            /// Minimalne obroty.
            /// </summary>
            public int frequency;
            /// <summary>
            /// Szyczko?? wyt?umienia amplituty.
            /// </summary>
            public float suppressAmplitude;

            /// <summary>
            /// Konstruktor
            /// </summary>
            public RotateShake()
            {
                isUsed = false;
                amplitude = 0.1f;
                frequency = 7;
                suppressAmplitude = 0.965f;
            }
        }

        private float _amplitude = 0.1f;
        private float _currentTime = 1;
        private float _time;
        private float _timeToMove;
        private float _speedTimeMove;
        private float _suppressAmplitude = 0.965f;
        private float _suppressMove = 0.989f;

        private Transform _tm;
        private float _nextRotation = 90;
        private float _oldRotation = 0;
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
        }

        /// <summary>
        /// Wykorzystuje metode FixedUpdate()
        /// </summary>
        public void FixedUpdate()
        {
            if (_currentTime >= _time)
            {
                _tm.localRotation = Quaternion.identity;
                _lastAShake = null;
                return;
            }

            _timeToMove += Time.deltaTime * _speedTimeMove;
            if (_timeToMove > 1)
            {
                _timeToMove = 0;
                // The old angle is the previous target rather than the current rotation, so each
                // swing starts exactly where the last one was heading.
                _oldRotation = _nextRotation;
                _nextRotation = RandomRotation(_amplitude);
            }

            _tm.localRotation = Quaternion.Euler(0, 0, Mathf.Lerp(_oldRotation, _nextRotation, _timeToMove));
            _currentTime += Time.deltaTime;

            // zmn. amplitude
            _amplitude *= _suppressAmplitude;
            // _suppressMove is only set by its field initializer in this class, so the step speed
            // always decays by 0.989.
            _speedTimeMove *= _suppressMove;
        }

        /// <summary>
        /// Funkcja drgni?cia o wsp. Z (obrt obektu wok ? wasnej osi w prawo i w lewo).
        /// </summary>
        /// <param name="aShake"></param>
        public void Shake(ActivShake aShake)
        {
            if (_lastAShake != null)
            {
                if (aShake.priority > _lastAShake.priority)
                    WriteStartShake(aShake);
                else if (aShake.priority == _lastAShake.priority)
                {
                    // An equal priority can only raise amplitude or frequency. The comparison is
                    // against the settings of the shake that started the run, since _lastAShake is
                    // not replaced here. The run time restarts, but the current swing continues.
                    if (aShake.rotate.amplitude > _lastAShake.rotate.amplitude)
                        _amplitude = aShake.rotate.amplitude;
                    if (aShake.rotate.frequency > _lastAShake.rotate.frequency)
                        _speedTimeMove = aShake.rotate.frequency;
                    _currentTime = 0;
                    _time = aShake.time;
                }
            }
            else WriteStartShake(aShake);
        }

        private void WriteStartShake(ActivShake aShake)
        {
            // Clamping to 0..1 caps a swing at 180 degrees in RandomRotation.
            _amplitude = Mathf.Clamp(aShake.rotate.amplitude, 0, 1);
            _speedTimeMove = aShake.rotate.frequency;
            _suppressAmplitude = aShake.rotate.suppressAmplitude;
            _currentTime = 0;
            _timeToMove = 0;
            _time = aShake.time;
            _nextRotation = RandomRotation(_amplitude);
            _oldRotation = 0;
            _lastAShake = aShake;
        }

        private float RandomRotation(float amp)
        {

            // sign is -1 when the last target was positive and +1 when it was negative, so
            // successive targets alternate sides. The initial value 90 makes the first target
            // negative.
            float sign = Mathf.Abs(_nextRotation) / _nextRotation * -1;
            // Example: amp 0.1 gives a magnitude of up to 18 degrees. Clamping keeps it between
            // 0.01 and 180, so the target is never zero and the sign test above stays defined.
            float rotation = Utils.RandomRange(0, 180 * amp) * sign;

            if (rotation < 0)
                rotation = Mathf.Clamp(rotation, -180, -0.01f);
            else rotation = Mathf.Clamp(rotation, 0.01f, 180);
            return rotation;
        }
    }
}
