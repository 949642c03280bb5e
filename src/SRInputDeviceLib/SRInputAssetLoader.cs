/*
 * Loads the camera, gamepad and cursor prefabs from asset bundles and hands each on through a
 * callback. The loader is registered under SRVLInputManager.DefaultAssetLoaderKey, the same key
 * GetcurrentAssetLoaderKey returns. Every path starts from the static
 * ResFileManager.ConfigRootPath, so setting that field before a load redirects all three.
 */
using System;
using Autofac;
using UnityEngine;

namespace SRInputDeviceLib
{
    public interface ISRInputAssetLoader
    {
        string CameraAssetPath { get; }
        void LoadCameraResource(Action<GameObject> callback);
        void LoadGamePadResource(int id, Action<GameObject> callback);
        void LoadCursorResource(Action<GameObject> callback);
    }

    /// <summary>
    /// Loads the application's own Camera, GamePad&lt;id&gt; and Cursor bundles from the config root
    /// and hands on a new instance of each, or null when the application ships none.
    /// </summary>
    [Register(typeof(ISRInputAssetLoader), SRVLInputManager.DefaultAssetLoaderKey)]
    public class SRInputAssetLoader : ISRInputAssetLoader
    {
        public string CameraAssetPath
        {
            // Despite its name, this root is used for the gamepad and cursor bundles too.
            get { return SRVLInputManager.ResFileManager.ConfigRootPath; }
        }

        public void LoadCameraResource(Action<GameObject> callback)
        {
            Load("Camera.assetbundle", callback);
        }

        public void LoadGamePadResource(int id, Action<GameObject> callback)
        {
            // For id 2 this reads GamePad2.assetbundle under the config root.
            Load("GamePad" + id + ".assetbundle", callback);
        }

        public void LoadCursorResource(Action<GameObject> callback)
        {
            Load("Cursor.assetbundle", callback);
        }

        void Load(string fileName, Action<GameObject> callback)
        {
            // A bundle that cannot be loaded gives null, and the callback then gets null instead
            // of an exception.
            AssetBundle ab = AssetBundle.LoadFromFile(CameraAssetPath + "/" + fileName);
            if (ab == null)
            {
                callback(null);
                return;
            }
            // Only the bundle's first asset is used. It is copied before the bundle is unloaded
            // with false, which keeps loaded assets, so the copy stays usable.
            GameObject go = UnityEngine.Object.Instantiate(ab.LoadAsset<GameObject>(ab.GetAllAssetNames()[0]));
            ab.Unload(false);
            callback(go);
        }
    }
}
