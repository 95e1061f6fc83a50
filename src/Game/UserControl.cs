/*
 * Reads player input through CrossPlatformInputManager into a five-slot cache on each Update: two
 * axes zeroed inside a 0.05 dead zone and three buttons stored as 1 or 0. The axes also form a
 * ground-plane direction, which GetShiftedDirectionWithCamera turns into camera-relative movement.
 * UserControlMapping maps the key indices to input axis and button names, and a sample deadline
 * spaces direction sampling at 20 per second.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using GCore;

namespace Game
{
    /// <summary>
    /// Indices shared by the raw cache and the name mapping; TOTAL_NUM is the slot count.
    /// </summary>
    class UserControlKey
    {
        public const int HORIZONTAL = 0;
        public const int VERTICAL = 1;
        public const int ACTION1 = 2;
        public const int ACTION2 = 3;
        public const int ACTION3 = 4;
        public const int TOTAL_NUM = 5;
    }

    class UserControlMapping
    {
        private string[] _keyMapping = new string [5];

        public UserControlMapping()
        {
            _keyMapping[UserControlKey.HORIZONTAL] = "Horizontal";
            _keyMapping[UserControlKey.VERTICAL] = "Vertical";
            _keyMapping[UserControlKey.ACTION1] = "Action1";
            _keyMapping[UserControlKey.ACTION2] = "Action2";
            _keyMapping[UserControlKey.ACTION3] = "Action3";
        }

        public string GetKeyDesc(int key)
        {
            // Out-of-range keys give an empty name instead of an index error.
            if(key < 0 || key >= UserControlKey.TOTAL_NUM)
            {
                return string.Empty;
            }

            return _keyMapping[key];
        }
    }

    class UserControl
    {
        public UserControl()
        {
            _inputDirectionSampleRate = 20.0f;
            _nextSampleTime = 0.0f;
            _deadZone = 0.05f;
        }

        private float _inputDirectionSampleRate;
        private float _nextSampleTime;
        private float _deadZone;

        private UserControlMapping _ucMapping = new UserControlMapping();
        private float[] _rawDataCache = new float[UserControlKey.TOTAL_NUM];
        private Vector3 _direction = new Vector3();

        public float[] RawDataCache
        {
            get { return _rawDataCache; }
            private set { }
        }

        public void Update(float gameTime, float deltaTime)
        {
            _rawDataCache[UserControlKey.HORIZONTAL] = 
                CrossPlatformInputManager.GetAxis(_ucMapping.GetKeyDesc(UserControlKey.HORIZONTAL));
            // Example: a raw axis of 0.03 is under 0.05 and becomes 0, while 0.07 passes through
            // unchanged, with no rescaling.
            if (Mathf.Abs(_rawDataCache[UserControlKey.HORIZONTAL]) - _deadZone < 0f)
            {
                _rawDataCache[UserControlKey.HORIZONTAL] = 0;
            }

            _rawDataCache[UserControlKey.VERTICAL] = 
                CrossPlatformInputManager.GetAxis(_ucMapping.GetKeyDesc(UserControlKey.VERTICAL));
            if (Mathf.Abs(_rawDataCache[UserControlKey.VERTICAL]) - _deadZone < 0f)
            {
                _rawDataCache[UserControlKey.VERTICAL] = 0;
            }

            // Only x and z are written, so _direction.y stays 0 from construction.
            _direction.x = _rawDataCache[UserControlKey.HORIZONTAL];
            _direction.z = _rawDataCache[UserControlKey.VERTICAL];

            _rawDataCache[UserControlKey.ACTION1] = 
                CrossPlatformInputManager.GetButton(_ucMapping.GetKeyDesc(UserControlKey.ACTION1)) ? 1.0f : 0.0f;

            _rawDataCache[UserControlKey.ACTION2] = 
                CrossPlatformInputManager.GetButton(_ucMapping.GetKeyDesc(UserControlKey.ACTION2)) ? 1.0f : 0.0f;

            _rawDataCache[UserControlKey.ACTION3] = 
                CrossPlatformInputManager.GetButton(_ucMapping.GetKeyDesc(UserControlKey.ACTION3)) ? 1.0f : 0.0f;
        }

        /// <summary>
        /// GetButtonDown and GetButtonUp are true only in the frame the state changes, unlike the
        /// held state cached by Update.
        /// </summary>
        public bool IsButtonJustPressed(int key)
        {
            return CrossPlatformInputManager.GetButtonDown(_ucMapping.GetKeyDesc(key));
        }

        public bool IsButtonJustReleased(int key)
        {
            return CrossPlatformInputManager.GetButtonUp(_ucMapping.GetKeyDesc(key));
        }

        public Vector3 GetDirection()
        {
            return _direction;
        }

        public Vector3 GetShiftedDirectionWithCamera(Camera camera)
        {
            // Combines camera right and forward, each passed through Vector3ZeroY, weighted by the
            // horizontal and vertical axes.
            return MathUnity.Vector3ZeroY(camera.transform.right) * _direction.x +
                MathUnity.Vector3ZeroY(camera.transform.forward) * _direction.z;
        }

        public bool IsSampleTimeExpired(float gameTime)
        {
            // Used with UpdateNextSampleTime, which adds 1/20 = 0.05 s to the previous deadline
            // rather than to gameTime, so after a long gap several checks in a row can return true
            // until the deadline catches up.
            return gameTime >= _nextSampleTime;
        }

        public void UpdateNextSampleTime(float gameTime)
        {
            _nextSampleTime += (1.0f / _inputDirectionSampleRate);
        }
    }
}
