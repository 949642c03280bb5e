using UnityEngine;

namespace SRInputDeviceLib
{
    public static class SRHelper
    {
        /// <summary>
        /// Puts the object at its parent's origin: zero local position, no rotation, unit scale.
        /// </summary>
        public static void Reset(GameObject go)
        {
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
        }
    }
}
