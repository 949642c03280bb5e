/*
 * Plugs an HTC Vive headset into the input framework under the key "HtcViveInput".
 * HtcViveInput.InitDefault resolves keyed parts from the container and adds them to the active
 * device part manager: the main input, key codes, cursor and two gamepads numbered 1 and 2. Each
 * Update refreshes controller state on the HtcViveDevice singleton and then processes the
 * registered gamepads. HtcViveKeyCode forwards every key query to that same singleton.
 */
using System;
using System.Collections.Generic;
using Autofac;
using SRInputDeviceLib;
using UnityEngine;

namespace Tomato.VRDevice.HTC {
    /// <summary>
    /// Holds a VLKeyCode, its string name and the controller/button pair it belongs to.
    /// </summary>
    public class HTCKeyCodeInfo {
        public VLKeyCode    vkeycode;
        public string       skeycode;
        public ViveDataWarp vivedatawrap;

        public HTCKeyCodeInfo(VLKeyCode vkeycode, string skeycode, ViveDataWarp vivedatawrap) {
            this.vkeycode    = vkeycode;
            this.skeycode    = skeycode;
            this.vivedatawrap = vivedatawrap;
        }
    }

    /// <summary>
    /// Pairs a controller index with an OpenVR button id.
    /// </summary>
    public class ViveDataWarp {
        public int                m_controllerIndex;
        public Valve.VR.EVRButtonId m_key;

        public ViveDataWarp(int controllerIndex, Valve.VR.EVRButtonId key) {
            this.m_controllerIndex = controllerIndex;
            this.m_key             = key;
        }
    }

    [Register(typeof(ISRDeviceInputBase), keyed: "HtcViveInput")]
    public class HtcViveInput : SRDeviceInputBase {
        ISRDeviceMainInput m_HTCCamera;

        public override void Init() {
            base.Init();
            unityKeyCodeSurpport = true;
        }

        public override void InitDefault() {
            base.InitDefault();
            // If there is no active part manager, the ?. skips registration silently, and
            // deviceMainInput later returns null.
            SRVLInputManager.GetActiveDevicePartManager()?.AddDevicePart(DependencyInjection.Container.ResolveKeyed<ISRDeviceMainInput>("HtcViveInput"));
            var keyCode = DependencyInjection.Container.ResolveKeyed<ISRDeviceKeyCode>("HtcViveInput");
            SRVLInputManager.GetActiveDevicePartManager()?.AddDevicePart(keyCode);
            cursorPart = DependencyInjection.Container.Resolve<ISRCursor>();
            SRVLInputManager.GetActiveDevicePartManager()?.AddDevicePart(cursorPart);
            var leftGamePad = DependencyInjection.Container.ResolveKeyed<ISRDeviceGamePad>("HtcViveInput");
            // IDs 1 and 2 match the numbers GetControllerIndex returns for the left and right
            // hands and the indices CreateGamePad walks.
            leftGamePad.ID = 1;
            SRVLInputManager.GetActiveDevicePartManager()?.AddDevicePart(leftGamePad);
            var rightGamePad = DependencyInjection.Container.ResolveKeyed<ISRDeviceGamePad>("HtcViveInput");
            rightGamePad.ID = 2;
            SRVLInputManager.GetActiveDevicePartManager()?.AddDevicePart(rightGamePad);
            // Init already sets this flag, so running InitDefault after Init calls SetPCKeyCode a
            // second time.
            unityKeyCodeSurpport = true;
        }

        public override string VRSdkName => "OpenVR";

        public override ISRDeviceMainInput deviceMainInput {
            get {
                // Only a non-null lookup is cached, so while no main input is registered every
                // read searches the manager again.
                if (m_HTCCamera == null) {
                    m_HTCCamera = SRVLInputManager.GetActiveDevicePartManager()?.GetDevicePartByType<ISRDeviceMainInput>();
                }

                return m_HTCCamera;
            }
        }

        /// <summary>
        /// Setter-only override: true calls SetPCKeyCode, false does nothing.
        /// </summary>
        public override bool unityKeyCodeSurpport {
            set {
                if (value)
                    HtcViveDevice.Instance.SetPCKeyCode();
            }
        }

        public override int GetControllerIndex(Transform target) {
            if (target == HtcViveDevice.Instance.leftHandPos)
                return 1;
            else if (target == HtcViveDevice.Instance.rightHandPos)
                return 2;
            // Any transform that is neither hand, including null, gives -1.
            return -1;
        }

        public override void Update() {
            base.Update();
            // Controller state is refreshed before any gamepad's Process call in the same frame.
            HtcViveDevice.Instance.UpdateControllerHandleState();

            // When no active part manager exists there are no gamepads to process.
            foreach (var gamePad in
                SRVLInputManager.GetActiveDevicePartManager()?.GetDevicePartsByType<ISRDeviceGamePad>() ?? new List<ISRDeviceGamePad>()) {
                gamePad.Process();
            }
        }

        /// <summary>
        /// Wraps each gamepad's raycast check in the optional callbacks, left (1) then right (2).
        /// For example, the pre and post callbacks receive 1 around the first check and 2 around
        /// the second.
        /// </summary>
        public override void CreateGamePad(Action<int> OnPreCreateGamePadFinish, Action<int> OnAfterCreateGamePadFinish) {
            OnPreCreateGamePadFinish?.Invoke(1);
            GetGamePad(1).CheckRaycastExist();
            OnAfterCreateGamePadFinish?.Invoke(1);
            OnPreCreateGamePadFinish?.Invoke(2);
            GetGamePad(2).CheckRaycastExist();
            OnAfterCreateGamePadFinish?.Invoke(2);
        }
    }
    
    [Register(typeof(ISRDeviceKeyCode), keyed: "HtcViveInput")]
    public class HtcViveKeyCode : ISRDeviceKeyCode {
        public List<VLKeyCode> keyCodes {
            get => HtcViveDevice.Instance.GetVLKeyCode();
        }

        /// <summary>
        /// Building the instance fills the device's key code list through Init.
        /// </summary>
        public HtcViveKeyCode(IContainer container) {
            Init();
        }

        public void Init() {
            HtcViveDevice.Instance.InitKeyCodeList();
        }

        public virtual bool anyKey {
            get { return HtcViveDevice.Instance.GetAny(); }
        }

        public virtual bool anyKeyDown {
            get { return HtcViveDevice.Instance.GetAnyKeyDown(); }
        }

        public virtual string compositionString {
            get { return Input.compositionString; }
        }

        public virtual Gyroscope gyro {
            get { return Input.gyro; }
        }

        public virtual bool mousePresent {
            // Vive input reports no mouse, so mouseScrollDelta below is always (0, 0).
            get { return false; }
        }

        public Vector2 mouseScrollDelta {
            get { return new Vector2(); }
        }

        public bool GetKey(String keyName) {
            return HtcViveDevice.Instance.GetKey(keyName);
        }

        public bool GetKey(VLKeyCode key) {
            return HtcViveDevice.Instance.GetKey(key);
        }

        public bool GetKeyDown(String keyName) {
            return HtcViveDevice.Instance.GetKeyDown(keyName);
        }

        public bool GetKeyDown(VLKeyCode key) {
            return HtcViveDevice.Instance.GetKeyDown(key);
        }

        public bool GetKeyUp(String keyName) {
            return HtcViveDevice.Instance.GetKeyUp(keyName);
        }

        public bool GetKeyUp(VLKeyCode key) {
            return HtcViveDevice.Instance.GetKeyUp(key);
        }

        public VLKeyCode[] GetVLKeyCode() {
            // Copies the device's current list into a new array.
            return HtcViveDevice.Instance.GetVLKeyCode().ToArray();
        }
    }
}
