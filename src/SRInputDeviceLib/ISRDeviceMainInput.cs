/*
 * Declares the camera rig part a device registers: the Root, Slider, Rotator and Scaler objects
 * with the camera, getters and setters for their transforms, raycasters by mode, and stereo
 * settings. Startup runs through chained callbacks. SRVLInputManager.Awake calls Init, Init's
 * callback calls InitSDK, and InitSDK's callback has the device create its gamepads. So gamepads
 * exist only after both callbacks have fired, and an implementation that never invokes them leaves
 * the device without pads. The example looks this part up as the first of its type in the active
 * part manager.
 */
using System;
using UnityEngine;

namespace SRInputDeviceLib
{
    public interface ISRDeviceMainInput
    {
        GameObject Root { get; set; }
        GameObject Slider { get; set; }
        GameObject Rotator { get; set; }
        GameObject Scaler { get; set; }
        GameObject CameraGameObject { get; set; }
        Camera CameraComponent { get; set; }
        bool YAxisMoveIgnore { get; set; }
        bool IsHMDMount { get; }
        bool IsInitFinish { get; }
        GameObject PuppetCamera { get; }
        bool IsVRDeviceCameraSupport { get; }
        bool EnableRaycaster { get; set; }
        bool Is3DRenderingSupport { get; }
        bool StereoEnabled { get; }
        Camera.MonoOrStereoscopicEye stereoActiveEye { get; }
        /// <summary>
        /// The example tries every SRRaycastMode value and treats a null result as no raycaster for
        /// that mode, so implementations should return null rather than throw for a mode they lack.
        /// </summary>
        ISRRaycaster Raycaster(SRRaycastMode raycastType);
        void Create(Action<ISRDeviceMainInput> OnCreate3DInputModelFinish);
        /// <summary>
        /// SRVLInputManager ignores the returned bool and relies on the callback alone to continue
        /// startup.
        /// </summary>
        bool Init(Action<ISRDeviceMainInput> OnCreate3DInputModelFinish);
        bool Destroy(bool isImmediate = false);
        void InitSDK(Action<ISRDeviceMainInput> OnDeviceInitFinish);
        Vector3 GetForwardDir();
        Vector3 GetUpDir();
        Vector3 GetRightDir();
        /// <summary>
        /// The example ignores the returned bool and prints only the out value as the rig's name.
        /// </summary>
        bool GetName(out string name);
        Vector3 GetRootEulerAngles(bool isLocal = false);
        Vector3 GetRootPosition(bool isLocal = false);
        Quaternion GetRootRotation(bool isLocal = false);
        Vector3 GetRootScale();
        Vector3 GetVector3Rotator(bool isLocal = false);
        Vector3 GetSlider(bool isLocal = false);
        Quaternion GetQuaternionRotator(bool isLocal = false);
        Vector3 GetScaler();
        void SetTransformNode(Transform node);
        bool SetCamera(GameObject cameraObject, Action<bool> callback = null, bool isTransformNode = true);
        bool Show();
        bool Hide();
        bool SetRotator(Vector3 angle, bool isLocal = false);
        bool SetRotator(Quaternion rotation, bool isLocal = false);
        bool SetSlider(Vector3 pos, bool isLocal = false);
        bool TranslateSlider(Vector3 pos, bool isLocal = false);
        bool SetScaler(Vector3 scale);
        bool SetRootPosition(Vector3 pos, bool isLocal = false);
        bool TranslateRoot(Vector3 pos, bool isLocal = false);
        bool SetRootRotation(Quaternion rotation, bool isLocal = false);
        bool SetRootEulerAngles(Vector3 angle, bool isLocal = false);
        bool SetRootScale(Vector3 scale);
        bool LookAt(Vector3 target);
        bool LookAt(GameObject obj);
        void Update();
        float GetStereoConvergence();
        float GetStereoSeparation();
        StereoTargetEyeMask GetStereoTargetEye();
        void SetStereoConvergence(float data);
        void SetStereoSeparation(float data);
        void SetStereoTargetEye(StereoTargetEyeMask eyeMask);
        void SetTrakerType(ETrakerType type);
        void SetTrakerGameObject(GameObject obj);
    }
}
