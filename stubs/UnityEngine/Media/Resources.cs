// Stand-in for UnityEngine.Resources: Load gives a blank placeholder of the asked type named after the
// path's last part (textures and sprites 1x1, audio clips of one silent second, text assets with "" text), the
// same object on each call while it lives; FindObjectsOfTypeAll also finds textures, sprites and clips
// that are in no scene.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly List<WeakReference<Object>> s_Assets = new List<WeakReference<Object>>();
        static readonly Dictionary<(string, Type), Object> s_Loaded = new Dictionary<(string, Type), Object>();

        internal static void Track(Object asset)
        {
            lock (s_Assets)
            {
                s_Assets.RemoveAll(w => !w.TryGetTarget(out _));
                s_Assets.Add(new WeakReference<Object>(asset));
            }
        }

        public static T Load<T>(string path) where T : Object
        {
            if (s_Loaded.TryGetValue((path, typeof(T)), out var cached) && cached != null) return (T)cached;
            string name = path.Substring(path.LastIndexOf('/') + 1);
            Object asset = null;
            if (typeof(T) == typeof(Texture) || typeof(T) == typeof(Texture2D)) asset = new Texture2D(1, 1) { name = name };
            else if (typeof(T) == typeof(Sprite)) { asset = Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f)); asset.name = name; }
            else if (typeof(T) == typeof(AudioClip)) asset = AudioClip.Create(name, 44100, 1, 44100, false);
            else if (typeof(T) == typeof(TextAsset)) asset = new TextAsset("") { name = name };
            if (asset != null) s_Loaded[(path, typeof(T))] = asset;
            return (T)asset;
        }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            List<Object> assets;
            lock (s_Assets)
                assets = s_Assets.Select(w => w.TryGetTarget(out var o) ? o : null).Where(o => o != null && type.IsInstanceOfType(o)).ToList();
            return Object.FindObjectsOfType(type, true).Concat(assets).ToArray();
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object => FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray();
    }
}
