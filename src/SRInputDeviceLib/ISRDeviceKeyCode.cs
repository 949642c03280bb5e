/*
 * Declares a key-input contract shaped like Unity's Input. It offers held, down and up queries for
 * each key, by VLKeyCode or by name, plus any-key flags and the list of key codes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SRInputDeviceLib
{
    public interface ISRDeviceKeyCode
    {
        List<VLKeyCode> keyCodes { get; }
        bool anyKey { get; }
        bool anyKeyDown { get; }
        string compositionString { get; }
        Gyroscope gyro { get; }
        bool mousePresent { get; }
        Vector2 mouseScrollDelta { get; }
        void Init();
        bool GetKey(string keyName);
        bool GetKey(VLKeyCode key);
        bool GetKeyDown(string keyName);
        bool GetKeyDown(VLKeyCode key);
        bool GetKeyUp(string keyName);
        bool GetKeyUp(VLKeyCode key);
        VLKeyCode[] GetVLKeyCode();
    }
}
