/*
 * Builds and drives a SteamVR camera rig as an ISRDeviceMainInput. Create loads the camera-rig
 * asset bundle through HtcViveDevice, instantiates it under a fixed root name and keeps it across
 * scene loads. It then asks the asset loader for a camera resource and, after a short coroutine
 * delay, parents that resource under the eye camera. InitSDK can only run once m_root is set,
 * either by Create's bundle callback or by SetCamera: it adds SteamVR_Camera to the eye node,
 * resolves the Camera and the Rotater/Slider nodes, and turns on the raycasters. The getters and
 * setters act on root, rotator, slider and scaler, and return zero, default or false while their
 * node is null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Autofac;
using SRInputDeviceLib;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SRDeviceSteamVR
{
    /// <summary>
    /// Htc Vive 虛擬相機
    /// </summary>
    [RegisterAttribute(typeof(ISRDeviceMainInput), "HtcViveInput")]
    public class HTCViveCamera : ISRDeviceMainInput
    {

        /// <summary>
        /// Name given to the instantiated rig root, which GetName then reports.
        /// </summary>
        const string ROOTNAME = "[SRCameraRoot]";
        const string CAMERATAG = "MainCamera";

        GameObject m_root;
        GameObject m_slider;
        GameObject m_rotator;
        /// <summary>
        /// After InitSDK this is the same object as m_rotator, so scaling goes to the Rotater node.
        /// </summary>
        GameObject m_scaler;
        GameObject m_cameraObject;
        Camera m_culCamera;
        bool m_isInitFinish = false;
        /// <summary>
        /// Only stored and returned through YAxisMoveIgnore; nothing in this class reads it.
        /// </summary>
        bool m_yAxisMoveIgnore;
        /// <summary>
        /// 装载相机头
        /// </summary>
        private GameObject m_resGo;
        public GameObject Root
        {
            get
            {
                return m_root;
            }

            set
            {
                m_root = value;
            }
        }

        public GameObject Slider
        {
            get
            {
                return m_slider;
            }

            set
            {
                m_slider = value;
            }
        }

        public GameObject Rotator
        {
            get
            {
                return m_rotator;
            }

            set
            {
                m_rotator = value;
            }
        }

        public GameObject Scaler
        {
            get
            {
                return m_scaler;
            }

            set
            {
                m_scaler = value;
            }
        }

        public GameObject CameraGameObject
        {
            get
            {
                return m_cameraObject;
            }

            set
            {
                m_cameraObject = value;
            }
        }

        public Camera CameraComponent
        {
            get
            {
                return m_culCamera;
            }

            set
            {
                m_culCamera = value;
            }
        }

        public bool YAxisMoveIgnore
        {
            get
            {
                return m_yAxisMoveIgnore;
            }

            set
            {
                m_yAxisMoveIgnore = value;
            }
        }

        /// <summary>
        /// Always true for this device, as is IsVRDeviceCameraSupport below.
        /// </summary>
        public bool IsHMDMount
        {
            get
            {
                return true;
            }
        }

        public bool IsInitFinish
        {
            get
            {
                return m_isInitFinish;
            }
        }

        /// <summary>
        /// Always null; this rig exposes no puppet camera.
        /// </summary>
        public UnityEngine.GameObject PuppetCamera
        {
            get
            {
                return null;
            }
        }

        public bool IsVRDeviceCameraSupport
        {
            get
            {
                return true;
            }
        }



        /// <summary>
        /// Returns null for any mode not yet created. Entries appear on the first EnableRaycaster
        /// set and are removed by the factory's release callback.
        /// </summary>
        public ISRRaycaster Raycaster(SRRaycastMode raycastType)
        {
            if (dicraycast.ContainsKey(raycastType))
            {
                return dicraycast[raycastType];
            }
            return null;
        }

        ISRInputAssetLoader inputAssetLoader;
        /// <summary>
        /// Resolved lazily from the Autofac container, keyed by the current asset loader key, then
        /// cached for later calls.
        /// </summary>
        ISRInputAssetLoader InputAssetLoader
        {
            get
            {
                if (inputAssetLoader == null)
                {
                    inputAssetLoader = DependencyInjection.Container.ResolveKeyed<ISRInputAssetLoader>(SRVLInputManager.GetcurrentAssetLoaderKey());
                }
                return inputAssetLoader;
            }
        }
        /// <summary>
        /// Holds at most one raycaster per mode, filled by SetRaycasterEnable.
        /// </summary>
        Dictionary<SRRaycastMode, ISRRaycaster> dicraycast=new Dictionary<SRRaycastMode, ISRRaycaster>();
        bool enableRaycaster;
        /// <summary>
        /// The setter does more than store the flag: on first use it builds the raycasters. That
        /// needs m_culCamera to be non-null.
        /// </summary>
        public bool EnableRaycaster
        {
            get
            {
                return enableRaycaster;
            }
            set
            {
                enableRaycaster = value;
                SetRaycasterEnable(value);
            }
        }

        public bool Is3DRenderingSupport
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The rig is built inside the bundle-load callback, so the root exists only once that
        /// callback runs. OnCreate3DInputModelFinish is invoked from the same callback.
        /// </summary>
        public void Create(Action<ISRDeviceMainInput> OnCreate3DInputModelFinish)
        {
            HtcViveDevice.Instance.LoadAssetBundleByArc<GameObject>(InputAssetLoader.CameraAssetPath, "[CameraRig].assetbundle", (go) =>
            {
                m_root = GameObject.Instantiate(go);
                m_root.name = ROOTNAME;
                // Adds the controller manager and activates the controllers before the root is
                // marked persistent.
                LoadingCameraRigScript(m_root.transform);
                GameObject.DontDestroyOnLoad(m_root);
                // Moves the SteamVR_Render instance under the root, so it persists and is
                // destroyed together with the rig.
                SteamVR_Render.instance.transform.SetParent(m_root.transform);

                // A null camera resource is ignored: no coroutine starts and m_resGo keeps its
                // earlier value.
                InputAssetLoader.LoadCameraResource((cameraRes) =>
                {
                    if (cameraRes != null)
                    {
                        m_resGo = cameraRes;
                        // The coroutine is hosted on the current EventSystem, so one must exist in
                        // the scene at this point.
                        EventSystem.current.StartCoroutine(Delay());
                    }
                });

                // Fires right after the resource request, which can be before the resource arrives
                // or Delay parents it.
                OnCreate3DInputModelFinish?.Invoke(this);
            });
        }

        /// <summary>
        /// Waits 0.1 s, then attaches the loaded resource to the eye camera.
        /// </summary>
        IEnumerator Delay()
        {
            yield return new WaitForSeconds(0.1f);
            Debug.Log("m_root:" + m_root);
            Debug.Log(m_root.transform.Find("Rotater").transform.Find("Slider").transform.Find("Camera (eye)"));
            // worldPositionStays is false, so the resource keeps its local position, rotation and
            // scale relative to the eye node.
            m_resGo.transform.SetParent(m_root.transform.Find("Rotater/Slider/Camera (head)/Camera (eye)"), false);
        }

        /// <summary>
        /// Sets the static ShowPlayArea flag before adding the component, then activates both
        /// controller objects under Rotater.
        /// </summary>
        static void LoadingCameraRigScript(Transform cameraRig)
        {
            SteamVR_ControllerManager.ShowPlayArea = false;
            cameraRig.gameObject.AddComponent<SteamVR_ControllerManager>();

            cameraRig.gameObject.transform.Find("Rotater").transform.Find("Controller (right)").gameObject.SetActive(true);
            cameraRig.gameObject.transform.Find("Rotater").transform.Find("Controller (left)").gameObject.SetActive(true);
        }



        /// <summary>
        /// InitTreeStructure always returns true. Init therefore returns true and marks
        /// initialization finished before the asynchronous Create completes.
        /// </summary>
        public bool Init(Action<ISRDeviceMainInput> OnCreate3DInputModelFinish)
        {
            m_isInitFinish = InitTreeStructure();
            Create(OnCreate3DInputModelFinish);
            return m_isInitFinish;
        }

        /// <summary>
        /// UInit is called on the device even when there is no root. In that case the method
        /// returns false and no references are cleared.
        /// </summary>
        public bool Destroy(bool isImmediate = false)
        {
            HtcViveDevice.Instance.UInit();
            if (m_root == null)
            {
                return false;
            }
            if (isImmediate)
            {
                GameObject.DestroyImmediate(m_root);
            }
            else
            {
                GameObject.Destroy(m_root);
            }
            // Nulls the root, rotator, slider and camera references, then empties the raycaster
            // dictionary.
            m_root = null;
            m_rotator = null;
            m_slider = null;
            m_cameraObject = null;
            m_culCamera = null;

            dicraycast.Clear();
            return true;
        }

        bool InitTreeStructure()
        {
            return true;
        }


        /// <summary>
        /// Expects the rig to exist: m_root must be set, and the path Rotater/Slider/Camera
        /// (head)/Camera (eye) must be present under it.
        /// </summary>
        public void InitSDK(Action<ISRDeviceMainInput> OnDeviceInitFinish)
        {
            HtcViveDevice.Instance.UpdateControllerHandleState();
            GameObject go = m_root.transform.Find("Rotater/Slider/Camera (head)/Camera (eye)").gameObject;
            AddCameraCom(go);



            // A camera already assigned, for example by SetCamera, is kept. Otherwise the first
            // Camera found under the root is used.
            if (m_culCamera == null)
            {
                m_culCamera = m_root.GetComponentInChildren<Camera>();
            }

            if (m_culCamera == null)
            {
                Debug.LogError("Not found Camera Component!");
            }
            // If the chosen camera's object is inactive, the Camera on its parent transform is
            // taken instead.
            if (!m_culCamera.gameObject.activeSelf)
            {
                m_culCamera = m_culCamera.transform.parent.GetComponent<Camera>();
            }
            m_cameraObject = m_culCamera.gameObject;
            if (m_cameraObject == null)
            {
                Debug.LogError("Not found Camera Component!");
            }
            // Rotater is used for both rotation and scale, and Slider sits under it. So moving the
            // slider is expressed in the rotated frame.
            m_rotator = m_root.transform.Find("Rotater").gameObject;
            m_scaler = m_rotator;
            m_slider = m_rotator.transform.Find("Slider").gameObject;
            SRHelper.Reset(m_culCamera.gameObject);
            // Assigning through the property creates the Ray and RayInner raycasters on the camera
            // found above and enables them.
            EnableRaycaster = true;
            if (OnDeviceInitFinish != null)
                OnDeviceInitFinish(this);
        }
        /// <summary>
        /// This getter and the Up/Right ones below read the camera object's transform. They return
        /// Vector3.zero while no camera object is set.
        /// </summary>
        public Vector3 GetForwardDir()
        {
            if (m_cameraObject != null)
            {
                return m_cameraObject.transform.forward;
            }
            return Vector3.zero;

        }

        public Vector3 GetUpDir()
        {
            if (m_cameraObject != null)
            {
                return m_cameraObject.transform.up;
            }
            return Vector3.zero;
        }

        public Vector3 GetRightDir()
        {
            if (m_cameraObject != null)
            {
                return m_cameraObject.transform.right;
            }
            return Vector3.zero;
        }

        /// <summary>
        /// Returns false with a null name when there is no root. Otherwise it returns the root's
        /// object name.
        /// </summary>
        public bool GetName(out string name)
        {
            name = null;
            if (m_root == null)
            {
                return false;
            }
            name = m_root.name;
            return true;
        }

        /// <summary>
        /// isLocal picks local rather than world values. With no root the result is Vector3.zero.
        /// </summary>
        public Vector3 GetRootEulerAngles(bool isLocal = false)
        {
            if (m_root != null)
            {
                if (!isLocal)
                {
                    return m_root.transform.eulerAngles;
                }
                else
                {
                    return m_root.transform.localEulerAngles;
                }
            }
            return Vector3.zero;
        }

        public Vector3 GetRootPosition(bool isLocal = false)
        {
            if (m_root != null)
            {
                if (!isLocal)
                {
                    return m_root.transform.position;
                }
                else
                {
                    return m_root.transform.localPosition;
                }
            }
            return Vector3.zero;
        }

        public Quaternion GetRootRotation(bool isLocal = false)
        {
            if (m_root != null)
            {
                if (!isLocal)
                {
                    return m_root.transform.rotation;
                }
                else
                {
                    return m_root.transform.localRotation;
                }
            }
            // default(Quaternion) is all zeros, not the identity rotation, so callers should check
            // for a root first.
            return default(Quaternion);
        }

        /// <summary>
        /// Returns local scale only; there is no world-scale variant.
        /// </summary>
        public Vector3 GetRootScale()
        {
            if (m_root != null)
            {
                return m_root.transform.localScale;
            }
            return Vector3.zero;
        }

        /// <summary>
        /// Returns zero when m_slider is null; otherwise returns the Rotater node's angles in
        /// degrees.
        /// </summary>
        public Vector3 GetVector3Rotator(bool isLocal = false)
        {
            if (m_slider != null)
            {
                if (!isLocal)
                {
                    return m_rotator.transform.eulerAngles;
                }
                else
                {
                    return m_rotator.transform.localEulerAngles;
                }
            }
            return Vector3.zero;
        }

        public Vector3 GetSlider(bool isLocal = false)
        {
            if (m_slider != null)
            {
                if (!isLocal)
                {
                    return m_slider.transform.position;
                }
                else
                {
                    return m_slider.transform.localPosition;
                }
            }
            return Vector3.zero;
        }

        /// <summary>
        /// Same result as GetVector3Rotator, but as a Quaternion; with no rotator it returns the
        /// all-zero default.
        /// </summary>
        public Quaternion GetQuaternionRotator(bool isLocal = false)
        {
            if (m_rotator != null)
            {
                if (!isLocal)
                {
                    return m_rotator.transform.rotation;
                }
                else
                {
                    return m_rotator.transform.localRotation;
                }
            }
            return default(Quaternion);
        }


        /// <summary>
        /// Because m_scaler aliases m_rotator after InitSDK, this returns the Rotater node's local
        /// scale.
        /// </summary>
        public Vector3 GetScaler()
        {
            if (m_scaler != null)
            {
                return m_scaler.transform.localScale;
            }
            return Vector3.zero;
        }

        /// <summary>
        /// Does nothing for this device.
        /// </summary>
        public void SetTransformNode(Transform node)
        {

        }

        /// <summary>
        /// Replaces the root with the given object, looking for a Camera on it first and then in
        /// its children. The callback gets the same result as the return value. Rotator, slider and
        /// scaler are left unchanged. Raycasters that already exist stay bound to the camera object
        /// they were created with, because SetRaycasterEnable only builds missing ones.
        /// </summary>
        public bool SetCamera(GameObject cameraObject, Action<bool> callback = null, bool isTransformNode = true)
        {
            if (cameraObject == null)
            {
                if (callback != null)
                {
                    callback(false);
                }
                return false;
            }
            m_root = cameraObject;
            m_culCamera = cameraObject.GetComponent<Camera>();
            if (m_culCamera == null)
            {
                m_culCamera = cameraObject.GetComponentInChildren<Camera>();
            }
            if (m_culCamera == null)
            {
                if (callback != null)
                {
                    callback(false);
                }
                return false;
            }
            m_cameraObject = m_culCamera.gameObject;
            EnableRaycaster = true;

            if (callback != null)
            {
                callback(true);
            }
            return true;
        }



        /// <summary>
        /// Show and Hide toggle the camera object's active state. They return false when no camera
        /// object is set.
        /// </summary>
        public bool Show()
        {
            if (m_cameraObject == null)
            {
                return false;
            }
            m_cameraObject.SetActive(true);
            return true;
        }

        public bool Hide()
        {
            if (m_cameraObject == null)
            {
                return false;
            }
            m_cameraObject.SetActive(false);
            return true;
        }

        /// <summary>
        /// Takes Euler degrees; the Quaternion overload below does the same with a rotation.
        /// </summary>
        public bool SetRotator(Vector3 angle, bool isLocal = false)
        {
            if (m_rotator == null)
            {
                return false;
            }
            if (isLocal)
            {
                m_rotator.transform.localEulerAngles = angle;
            }
            else
            {
                m_rotator.transform.eulerAngles = angle;
            }
            return true;
        }

        /// <summary>
        /// Sets an absolute position; TranslateSlider below adds an offset instead.
        /// </summary>
        public bool SetSlider(Vector3 pos, bool isLocal = false)
        {
            if (m_slider == null)
            {
                return false;
            }
            if (isLocal)
            {
                m_slider.transform.localPosition = pos;
            }
            else
            {
                m_slider.transform.position = pos;
            }
            return true;
        }

        /// <summary>
        /// With isLocal, the offset follows the slider's own axes. For example, (0,0,1) moves one
        /// unit along the slider's forward. Otherwise it moves along world axes.
        /// </summary>
        public bool TranslateSlider(Vector3 pos, bool isLocal = false)
        {
            if (m_slider == null)
            {
                return false;
            }
            if (isLocal)
            {
                m_slider.transform.Translate(pos, Space.Self);
            }
            else
            {
                m_slider.transform.Translate(pos, Space.World);
            }
            return true;
        }

        public bool SetRotator(Quaternion rotation, bool isLocal = false)
        {
            if (m_rotator == null)
            {
                return false;
            }
            if (isLocal)
            {
                m_rotator.transform.localRotation = rotation;
            }
            else
            {
                m_rotator.transform.rotation = rotation;
            }
            return true;
        }

        /// <summary>
        /// Writes local scale to the scaler node, which is Rotater after InitSDK.
        /// </summary>
        public bool SetScaler(Vector3 scale)
        {
            if (m_scaler == null)
            {
                return false;
            }
            m_scaler.transform.localScale = scale;
            return true;
        }

        /// <summary>
        /// The root-level setters below mirror the rotator and slider ones. They move or turn the
        /// whole rig and return false when there is no root.
        /// </summary>
        public bool SetRootPosition(Vector3 pos, bool isLocal = false)
        {
            if (m_root == null)
            {
                return false;
            }
            if (isLocal)
            {
                m_root.transform.localPosition = pos;
            }
            else
            {
                m_root.transform.position = pos;
            }
            return true;
        }

        public bool TranslateRoot(Vector3 pos, bool isLocal = false)
        {
            if (m_root == null)
            {
                return false;
            }
            if (isLocal)
            {
                m_root.transform.Translate(pos, Space.Self);
            }
            else
            {
                m_root.transform.Translate(pos, Space.World);
            }
            return true;
        }

        public bool SetRootRotation(Quaternion rotation, bool isLocal = false)
        {
            if (m_root == null)
            {
                return false;
            }
            if (isLocal)
            {
                m_root.transform.localRotation = rotation;
            }
            else
            {
                m_root.transform.rotation = rotation;
            }
            return true;
        }

        public bool SetRootEulerAngles(Vector3 angle, bool isLocal = false)
        {
            if (m_root == null)
            {
                return false;
            }
            if (isLocal)
            {
                m_root.transform.localEulerAngles = angle;
            }
            else
            {
                m_root.transform.eulerAngles = angle;
            }
            return true;
        }

        /// <summary>
        /// Sets the root's local scale; returns false when there is no root.
        /// </summary>
        public bool SetRootScale(Vector3 scale)
        {
            if (m_root == null)
            {
                return false;
            }
            m_root.transform.localScale = scale;
            return true;
        }

        /// <summary>
        /// Turns only the Rotater node, so the root's own rotation is unchanged.
        /// </summary>
        public bool LookAt(Vector3 target)
        {
            if (m_rotator == null)
            {
                return false;
            }
            m_rotator.transform.LookAt(target);
            return true;
        }

        /// <summary>
        /// Looks at the object's current world position once; it does not keep following the
        /// object.
        /// </summary>
        public bool LookAt(GameObject obj)
        {
            if (obj == null || m_rotator == null)
            {
                return false;
            }
            m_rotator.transform.LookAt(obj.transform.position);
            return true;
        }

        /// <summary>
        /// Creates each raycaster only if its mode is missing. Ray gets the Mouse and Auto methods,
        /// RayInner gets CenterScreen. Each is given a callback that removes its own entry, so a
        /// later enable builds it again. Both are then set to the requested enabled state.
        /// </summary>
        private void SetRaycasterEnable(bool enable)
        {
            if (!dicraycast.ContainsKey(SRRaycastMode.Ray))
            {
                dicraycast[SRRaycastMode.Ray] = SRRaycasterFactory.createRay(SRRaycastMode.Ray, m_culCamera.gameObject, () => { dicraycast.Remove(SRRaycastMode.Ray); });
                dicraycast[SRRaycastMode.Ray].Init();
                dicraycast[SRRaycastMode.Ray].raycastMethodContainer.Add(SRRaycastMethodMode.Mouse);
                dicraycast[SRRaycastMode.Ray].raycastMethodContainer.Add(SRRaycastMethodMode.Auto);
            }
            dicraycast[SRRaycastMode.Ray].enabled = enable;

            if (!dicraycast.ContainsKey(SRRaycastMode.RayInner))
            {
                dicraycast[SRRaycastMode.RayInner] = SRRaycasterFactory.createRay(SRRaycastMode.RayInner, m_culCamera.gameObject, () => { dicraycast.Remove(SRRaycastMode.RayInner); });
                dicraycast[SRRaycastMode.RayInner].Init();
                dicraycast[SRRaycastMode.RayInner].raycastMethodContainer.Add(SRRaycastMethodMode.CenterScreen);
            }
            dicraycast[SRRaycastMode.RayInner].enabled = enable;
        }

        /// <summary>
        /// Adds a new SteamVR_Camera component on every call.
        /// </summary>
        void AddCameraCom(GameObject eyeCamera)
        {
            eyeCamera.AddComponent<SteamVR_Camera>();
        }

        /// <summary>
        /// No per-frame work for this device.
        /// </summary>
        public void Update()
        {
        }

        /// <summary>
        /// The stereo accessors fall back to false, Mono, 0 or None when there is no camera. The
        /// setters below silently do nothing in that case.
        /// </summary>
        public bool StereoEnabled
        {
            get
            {
                if (m_culCamera == null)
                {
                    return false;
                }
                return m_culCamera.stereoEnabled;
            }
        }

        public Camera.MonoOrStereoscopicEye stereoActiveEye
        {
            get
            {
                if (m_culCamera == null)
                {
                    return Camera.MonoOrStereoscopicEye.Mono;
                }
                return m_culCamera.stereoActiveEye;
            }
        }

        public float GetStereoConvergence()
        {
            if (m_culCamera == null)
            {
                return 0f;
            }
            return m_culCamera.stereoConvergence;
        }

        public float GetStereoSeparation()
        {
            if (m_culCamera == null)
            {
                return 0f;
            }
            return m_culCamera.stereoSeparation;
        }

        public StereoTargetEyeMask GetStereoTargetEye()
        {
            if (m_culCamera == null)
            {
                return StereoTargetEyeMask.None;
            }
            return m_culCamera.stereoTargetEye;
        }

        public void SetStereoConvergence(float data)
        {
            if (m_culCamera == null)
            {
                return;
            }
            m_culCamera.stereoConvergence = data;
        }

        public void SetStereoSeparation(float data)
        {
            if (m_culCamera == null)
            {
                return;
            }
            m_culCamera.stereoSeparation = data;
        }

        public void SetStereoTargetEye(StereoTargetEyeMask eyeMask)
        {
            if (m_culCamera == null)
            {
                return;
            }
            m_culCamera.stereoTargetEye = eyeMask;
        }

        /// <summary>
        /// Neither tracker method does anything for this device.
        /// </summary>
        public void SetTrakerType(ETrakerType type)
        {

        }
        public void SetTrakerGameObject(GameObject obj)
        {

        }
    }

}
