/*
 * Keeps NormalFOV equal to the vertical angle matching the horizontal field of view chosen in the
 * options. It recomputes when the options are invalidated or when the world camera's aspect ratio
 * changes. Subclasses write CurrentFOV from SightedAmount. Only clients subscribe to option
 * changes.
 */
using UnityEngine;

namespace Assets.Scripts.Core
{
    public class CamPositionBase : HurtMonoBehavior
    {
        public float SightedFOV = 40;
        public float NormalFOV = 60;
        public float CurrentFOV = 60;

        private Camera _main;
        private float _aspectCache;

        public void OnEnable()
        {
            if (uLink.Network.isClient)
            {
                Singleton<OptionsManager>.Instance.OnInvalidated.AddListener(OnInvalidated);
                OnInvalidated(Singleton<OptionsManager>.Instance.CurrentOptions);
            }
        }

        private void Update()
        {
            // _main is resolved lazily inside HorizontalFoVToVertical, so this check does nothing
            // until the first conversion has run.
            if (!_main || !Singleton<OptionsManager>.HasInstance()) return;

            // _aspectCache starts at 0, so the first check after _main is set always recomputes.
            if(!Mathf.Approximately(_aspectCache, _main.aspect))
            {
                float horizontalFoV;
                var options = Singleton<OptionsManager>.Instance.CurrentOptions;
                horizontalFoV = options.Graphics.FoV;

                NormalFOV = HorizontalFoVToVertical(horizontalFoV);
                _aspectCache = _main.aspect; 
            }
        }

        private void OnInvalidated(OptionsConfiguration config)
        {
            NormalFOV = HorizontalFoVToVertical(config.Graphics.FoV);
        }

        public virtual void SetSightedAmount(float sightedAmount)
        {
        }

        private float HorizontalFoVToVertical(float horizontalFOV)
        {
            if (!_main) _main = Singleton<CameraManager>.Instance.WorldCamera;

            float hRad = horizontalFOV * Mathf.Deg2Rad;
            // The formula is vertical = 2·atan(tan(h/2)/aspect); for example, 90° at aspect 16/9
            // gives tan 45° = 1, then 1/1.778 = 0.5625, atan ≈ 29.4°, and a vertical angle of
            // about 58.7°.
            float vRad = Mathf.Tan(hRad / 2) / _main.aspect;
            float vFov = Mathf.Atan(vRad) * 2;
            return vFov * Mathf.Rad2Deg;
        }

        public void OnDisable()
        {
            // The HasInstance check lets the component be disabled during teardown after the
            // options singleton is gone.
            if (uLink.Network.isClient && Singleton<OptionsManager>.HasInstance())
                Singleton<OptionsManager>.Instance.OnInvalidated.RemoveListener(OnInvalidated);
        }
    }
}
