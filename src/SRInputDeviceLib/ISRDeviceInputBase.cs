/*
 * Declares the device contract and an abstract base for it. SRVLInputManager.Awake resolves a
 * device from the container under "HtcViveInput" and calls Init, then InitDefault, then starts the
 * main input. That input's nested callbacks end in CreateGamePad with both arguments null, and
 * after that Update runs once a frame. The base leaves the SDK-specific members abstract and
 * shares only GetGamePad. GetGamePad reads the static active part manager, not state of its own.
 */
using System;
using UnityEngine;

namespace SRInputDeviceLib
{
    public interface ISRDeviceInputBase
    {
        void Init();
        void InitDefault();
        void Update();
        string VRSdkName { get; }
        ISRDeviceMainInput deviceMainInput { get; }
        bool unityKeyCodeSurpport { set; }
        int GetControllerIndex(Transform target);
        void CreateGamePad(Action<int> OnPreCreateGamePadFinish, Action<int> OnAfterCreateGamePadFinish);
        ISRDeviceGamePad GetGamePad(int id);
    }

    /// <summary>
    /// Base of the devices. Init, InitDefault and Update are hooks that a device extends.
    /// </summary>
    public abstract class SRDeviceInputBase : ISRDeviceInputBase
    {
        protected ISRCursor cursorPart;

        public virtual void Init()
        {
        }

        public virtual void InitDefault()
        {
        }

        public virtual void Update()
        {
        }

        public abstract string VRSdkName { get; }
        public abstract ISRDeviceMainInput deviceMainInput { get; }
        public abstract bool unityKeyCodeSurpport { set; }
        public abstract int GetControllerIndex(Transform target);
        public abstract void CreateGamePad(Action<int> OnPreCreateGamePadFinish, Action<int> OnAfterCreateGamePadFinish);

        /// <summary>
        /// The gamepad part with this ID in the active part manager, or null.
        /// </summary>
        public ISRDeviceGamePad GetGamePad(int id)
        {
            // Needs SRVLInputManager.Awake to have created the part manager first; before that the
            // getter returns null and this call throws. With duplicate IDs, the pad registered
            // first is returned.
            foreach (ISRDeviceGamePad gamePad in SRVLInputManager.GetActiveDevicePartManager().GetDevicePartsByType<ISRDeviceGamePad>())
            {
                if (gamePad.ID == id)
                    return gamePad;
            }
            return null;
        }
    }
}
