using UnityEngine;
using System;
using System.IO;

[Obsolete("using VLDeviceManager.AssetBoundleLoader")]
public class HtcAssetBundleLoad {

    private const string Headstr = "file:///";
    /// <summary>
    /// Loads the asset named after the bundle file ("ui.main.assetbundle" holds "ui.main") from
    /// path and hands it to callback. A missing file or a name without ".assetbundle" logs an
    /// error and calls nothing back.
    /// </summary>
    public static void LoadAssetBundle<T>(string path, string name, Action<T> callback) where T : UnityEngine.Object {
        string file = Path.Combine(path, name);
        if (!IsAssetboundleResExist(file)) {
            Debug.LogError(string.Format("Error: Asset bundle not found: \"{0}\".", file));
            return;
        }
        string assetName = GetAssetName(name);
        if (assetName == null) {
            return;
        }
        AssetBundle ab = AssetBundle.LoadFromFile(file);
        T asset = ab.LoadAsset<T>(assetName);
        ab.Unload(false);
        callback(asset);
    }

    /// <summary>
    /// Strips a trailing ".assetbundle" and keeps any earlier dots, e.g. "ui.main.assetbundle"
    /// gives "ui.main"; returns null and logs an error when the suffix is missing.
    /// </summary>
    private static string GetAssetName(string name) {
        if (name.Contains(".") && name.Split('.')[name.Split('.').Length - 1].Equals("assetbundle")) {
            var str = name.Split('.');
            if (str.Length == 2) {
                return str[0];
            }
            else if (str.Length > 2) {
                // Rejoins every part except the last one, putting a dot between parts but not
                // after the final kept part.
                string result = "";
                for (int i = 0; i < str.Length - 1; i++) {
                    if (i < str.Length - 2) {
                        result += str[i] + ".";
                    } else
                        result += str[i];
                }
                return result;
            }
        } else {
            Debug.LogError(string.Format("Error: Wrong asset name: \"{0}\".", name));
        }
        return null;
    }

    private static bool IsAssetboundleResExist(string path) {
        return File.Exists(path);
    }
}
