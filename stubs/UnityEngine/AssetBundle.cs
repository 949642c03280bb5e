// Stand-in for the Unity engine's AssetBundle; not Unity's code. A bundle here is a text file, one
// GameObject a line: the first line is the prefab's root and the asset's name, each later line the
// object's path from the root; " : TypeName, TypeName" after a path adds those components.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        GameObject m_root;

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
                return null;
            var bundle = new AssetBundle();
            foreach (string line in File.ReadAllLines(path).Where(l => l.Trim() != ""))
            {
                string[] parts = line.Split(" : ");
                string objectPath = parts[0].Trim();
                int slash = objectPath.LastIndexOf('/');
                var go = new GameObject(objectPath.Substring(slash + 1), false);
                if (bundle.m_root == null)
                    bundle.m_root = go;
                else
                    go.transform.SetParent(slash < 0 ? bundle.m_root.transform : bundle.m_root.transform.Find(objectPath.Substring(0, slash)), false);
                foreach (string typeName in parts.Skip(1).SelectMany(p => p.Split(',')))
                    go.AddComponent(typeof(AssetBundle).Assembly.GetTypes().First(t => t.Name == typeName.Trim()));
            }
            return bundle;
        }

        public string[] GetAllAssetNames()
        {
            return new[] { m_root.name };
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return string.Equals(name, m_root.name, StringComparison.OrdinalIgnoreCase) ? m_root as T : null;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            m_root = null;
        }
    }
}
