using Autofac;
using UnityEngine;

namespace SRInputDeviceLib
{
    /// <summary>
    /// The start, hosted on a GameObject: Awake creates the "HtcViveInput" device with its parts,
    /// rig and gamepads; Update runs the device each frame.
    /// </summary>
    public class SRVLInputManager : MonoBehaviour
    {
        public const string DefaultAssetLoaderKey = "Default";

        public static class ResFileManager
        {
            public static string ConfigRootPath = Application.streamingAssetsPath;
        }

        static SRDevicePartManager s_activeDevicePartManager;

        public ISRDeviceInputBase device { get; private set; }

        public static SRDevicePartManager GetActiveDevicePartManager()
        {
            return s_activeDevicePartManager;
        }

        public static string GetcurrentAssetLoaderKey()
        {
            return DefaultAssetLoaderKey;
        }

        void Awake()
        {
            s_activeDevicePartManager = new SRDevicePartManager();
            device = DependencyInjection.Container.ResolveKeyed<ISRDeviceInputBase>("HtcViveInput");
            device.Init();
            device.InitDefault();
            device.deviceMainInput.Init(mainInput => mainInput.InitSDK(initialised => device.CreateGamePad(null, null)));
        }

        void Update()
        {
            device.Update();
        }
    }
}
