using System;
using System.Collections.Generic;
using System.Linq;
using SRInputDeviceLib;
using Tomato.VRDevice.HTC;
using UnityEngine;
using Valve.VR;

/// <summary>
/// The HTC Vive device layer over SteamVR: the key code list, each key's button state this frame
/// and last frame, and the two hand controllers of the rig.
/// </summary>
public class HtcViveDevice {

    private static HtcViveDevice m_instance;

    public static HtcViveDevice Instance {
        get {
            if (m_instance == null) {
                m_instance = new HtcViveDevice();
            }
            return m_instance;
        }
    }

    private List<HTCKeyCodeInfo> m_keyCodeList = new List<HTCKeyCodeInfo>();
    private Dictionary<VLKeyCode, bool> m_keyState = new Dictionary<VLKeyCode, bool>();
    private Dictionary<VLKeyCode, bool> m_lastKeyState = new Dictionary<VLKeyCode, bool>();

    public Transform leftHandPos;
    public Transform rightHandPos;

    /// <summary>
    /// Rebuilds the list: each hand (1 left, 2 right) with its trigger, grip, menu and touchpad.
    /// The entries have no string name until SetPCKeyCode runs.
    /// </summary>
    public void InitKeyCodeList() {
        m_keyCodeList = new List<HTCKeyCodeInfo> {
            new HTCKeyCodeInfo(VLKeyCode.LeftTrigger, null, new ViveDataWarp(1, EVRButtonId.k_EButton_Axis1)),
            new HTCKeyCodeInfo(VLKeyCode.LeftGrip, null, new ViveDataWarp(1, EVRButtonId.k_EButton_Grip)),
            new HTCKeyCodeInfo(VLKeyCode.LeftMenu, null, new ViveDataWarp(1, EVRButtonId.k_EButton_ApplicationMenu)),
            new HTCKeyCodeInfo(VLKeyCode.LeftTouchpad, null, new ViveDataWarp(1, EVRButtonId.k_EButton_Axis0)),
            new HTCKeyCodeInfo(VLKeyCode.RightTrigger, null, new ViveDataWarp(2, EVRButtonId.k_EButton_Axis1)),
            new HTCKeyCodeInfo(VLKeyCode.RightGrip, null, new ViveDataWarp(2, EVRButtonId.k_EButton_Grip)),
            new HTCKeyCodeInfo(VLKeyCode.RightMenu, null, new ViveDataWarp(2, EVRButtonId.k_EButton_ApplicationMenu)),
            new HTCKeyCodeInfo(VLKeyCode.RightTouchpad, null, new ViveDataWarp(2, EVRButtonId.k_EButton_Axis0))
        };
    }

    /// <summary>
    /// Names each key after its code, so that GetKey, GetKeyDown and GetKeyUp answer to the name.
    /// </summary>
    public void SetPCKeyCode() {
        foreach (HTCKeyCodeInfo info in m_keyCodeList) {
            info.skeycode = info.vkeycode.ToString();
        }
    }

    public List<VLKeyCode> GetVLKeyCode() {
        return m_keyCodeList.Select(info => info.vkeycode).ToList();
    }

    public GameObject GetMoveGameObject(int index) {
        Transform hand = index == 1 ? leftHandPos : index == 2 ? rightHandPos : null;
        return hand == null ? null : hand.gameObject;
    }

    /// <summary>
    /// Finds the hands when it has none, then reads each key's button from the SteamVR device of
    /// its hand, keeping last frame's state for the Down and Up edges.
    /// </summary>
    public void UpdateControllerHandleState() {
        if (leftHandPos == null || rightHandPos == null) {
            leftHandPos = GameObject.Find("Controller (left)")?.transform;
            rightHandPos = GameObject.Find("Controller (right)")?.transform;
        }
        m_lastKeyState = m_keyState;
        m_keyState = new Dictionary<VLKeyCode, bool>();
        foreach (HTCKeyCodeInfo info in m_keyCodeList) {
            GameObject hand = GetMoveGameObject(info.vivedatawrap.m_controllerIndex);
            m_keyState[info.vkeycode] = hand != null
                && SteamVR_Controller.Input(hand.GetComponent<SteamVR_TrackedObject>().index).GetPress(info.vivedatawrap.m_key);
        }
    }

    public bool GetKey(VLKeyCode key) {
        return m_keyState.GetValueOrDefault(key);
    }

    public bool GetKeyDown(VLKeyCode key) {
        return GetKey(key) && !m_lastKeyState.GetValueOrDefault(key);
    }

    public bool GetKeyUp(VLKeyCode key) {
        return !GetKey(key) && m_lastKeyState.GetValueOrDefault(key);
    }

    public bool GetKey(string keyName) {
        return FindByName(keyName, GetKey);
    }

    public bool GetKeyDown(string keyName) {
        return FindByName(keyName, GetKeyDown);
    }

    public bool GetKeyUp(string keyName) {
        return FindByName(keyName, GetKeyUp);
    }

    private bool FindByName(string keyName, Func<VLKeyCode, bool> state) {
        HTCKeyCodeInfo info = m_keyCodeList.FirstOrDefault(k => k.skeycode == keyName);
        return info != null && state(info.vkeycode);
    }

    public bool GetAny() {
        return m_keyCodeList.Any(info => GetKey(info.vkeycode));
    }

    public bool GetAnyKeyDown() {
        return m_keyCodeList.Any(info => GetKeyDown(info.vkeycode));
    }

    public bool GetLeftAnyKeyDown() {
        return m_keyCodeList.Any(info => info.vivedatawrap.m_controllerIndex == 1 && GetKeyDown(info.vkeycode));
    }

    public bool GetRightAnyKeyDown() {
        return m_keyCodeList.Any(info => info.vivedatawrap.m_controllerIndex == 2 && GetKeyDown(info.vkeycode));
    }

    public void LoadAssetBundleByArc<T>(string path, string name, Action<T> callback) where T : UnityEngine.Object {
#pragma warning disable CS0618
        HtcAssetBundleLoad.LoadAssetBundle(path, name, callback);
#pragma warning restore CS0618
    }

    /// <summary>
    /// Drops the hands and the key states; the next update finds the hands again.
    /// </summary>
    public void UInit() {
        leftHandPos = null;
        rightHandPos = null;
        m_keyState.Clear();
        m_lastKeyState.Clear();
    }
}
