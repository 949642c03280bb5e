// Stand-in for Valve's SteamVR plugin and its OpenVR button ids; not Valve's code. No headset is
// read: a test or host presses a controller's buttons through SteamVR_Controller.Device.SetPress,
// and the device counts the haptic pulses it is asked for.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Valve.VR
{
    public enum EVRButtonId
    {
        k_EButton_ApplicationMenu = 1,
        k_EButton_Grip = 2,
        k_EButton_Axis0 = 32,
        k_EButton_Axis1 = 33
    }
}

public class SteamVR_Render : MonoBehaviour
{
    static SteamVR_Render s_instance;

    public static SteamVR_Render instance
    {
        get
        {
            if (s_instance == null)
                s_instance = new GameObject("[SteamVR]").AddComponent<SteamVR_Render>();
            return s_instance;
        }
    }
}

public class SteamVR_Camera : MonoBehaviour
{
}

public class SteamVR_TrackedObject : MonoBehaviour
{
    public int index;
}

public class SteamVR_ControllerManager : MonoBehaviour
{
    public static bool ShowPlayArea = true;

    // Gives the tracked objects below it device indices 1, 2, ... in hierarchy order.
    void Awake()
    {
        int index = 1;
        foreach (SteamVR_TrackedObject tracked in gameObject.Hierarchy().Select(go => go.GetComponent<SteamVR_TrackedObject>()).Where(t => t != null))
            tracked.index = index++;
    }
}

public static class SteamVR_Controller
{
    static readonly Dictionary<int, Device> s_devices = new Dictionary<int, Device>();

    public static Device Input(int deviceIndex)
    {
        if (!s_devices.ContainsKey(deviceIndex))
            s_devices[deviceIndex] = new Device();
        return s_devices[deviceIndex];
    }

    public class Device
    {
        readonly HashSet<Valve.VR.EVRButtonId> m_pressed = new HashSet<Valve.VR.EVRButtonId>();

        public int hapticPulseCount { get; private set; }

        public bool GetPress(Valve.VR.EVRButtonId buttonId)
        {
            return m_pressed.Contains(buttonId);
        }

        public void TriggerHapticPulse(ushort durationMicroSec, Valve.VR.EVRButtonId buttonId)
        {
            hapticPulseCount++;
        }

        // The input side: holds a button down or lets it go.
        public void SetPress(Valve.VR.EVRButtonId buttonId, bool pressed)
        {
            if (pressed)
                m_pressed.Add(buttonId);
            else
                m_pressed.Remove(buttonId);
        }
    }
}
