using System;
using System.Collections.Generic;
using UnityEngine;

namespace SRInputDeviceLib
{
    public interface ISRRaycaster
    {
        bool enabled { get; set; }
        List<SRRaycastMethodMode> raycastMethodContainer { get; }
        void Init();
    }

    /// <summary>
    /// A raycaster on its object: the methods it listens to, and the callback that tells its
    /// owner when it is destroyed.
    /// </summary>
    public class SRRaycaster : MonoBehaviour, ISRRaycaster
    {
        public SRRaycastMode raycastMode;
        public Action onRemoved;

        public List<SRRaycastMethodMode> raycastMethodContainer { get; private set; }

        public void Init()
        {
            raycastMethodContainer = new List<SRRaycastMethodMode>();
        }

        void OnDestroy()
        {
            onRemoved?.Invoke();
        }
    }

    public static class SRRaycasterFactory
    {
        public static ISRRaycaster createRay(SRRaycastMode mode, GameObject gameObject, Action onRemoved)
        {
            SRRaycaster raycaster = gameObject.AddComponent<SRRaycaster>();
            raycaster.raycastMode = mode;
            raycaster.onRemoved = onRemoved;
            return raycaster;
        }
    }
}
