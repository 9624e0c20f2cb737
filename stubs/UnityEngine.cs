// Stand-in for the Unity engine: objects, a GameObject hierarchy with its components, blank assets and
// placeholder asset bundles, as far as the plugins and the host example use them. Nothing is rendered.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using MonoMod.RuntimeDetour;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        // Unity runs a new component's or scriptable object's Awake, private or not
        internal void RunAwake()
        {
            GetType().GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
        }
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }

        public Component AddComponent(Type componentType)
        {
            Component component = (Component)Activator.CreateInstance(componentType);
            // Unity shares one name between a GameObject and its components, so renaming either
            // renames both, but this stub copies the name once and the two drift apart after a
            // rename.
            component.name = name;
            component.gameObject = this;
            components.Add(component);
            component.RunAwake();
            return component;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>(true).FirstOrDefault();
        }

        // Its own and its descendants' components, depth first
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return components.OfType<T>()
                .Concat(transform.children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>(includeInactive)))
                .ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        /// <summary>
        /// The transform is only added to the parent's children, with no link back and no removal
        /// from an earlier parent; a null parent throws here, while Unity makes the object a root.
        /// </summary>
        public void SetParent(Transform parent)
        {
            parent.children.Add(this);
        }
    }

    public class MonoBehaviour : Component
    {
    }

    public class Renderer : Component
    {
    }

    public class Mesh : Object
    {
    }

    public class Material : Object
    {
        public Shader shader;
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            // Unity returns null for a shader name it cannot find, but this stub makes a new
            // shader for any name.
            return new Shader { name = name };
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
    }

    public class Texture2D : Object
    {
        private readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public int width { get; }
        public int height { get; }

        public Color GetPixel(int x, int y)
        {
            // Unity clamps or repeats out-of-range coordinates by the texture's wrap mode, but
            // here an x past the width reads from the next row and anything outside the array
            // throws.
            return pixels[y * width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            pixels[y * width + x] = color;
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            a = 1f;
        }

        public static Color black => new Color(0f, 0f, 0f);
        public static Color white => new Color(1f, 1f, 1f);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f);
        public static Color red => new Color(1f, 0f, 0f);
        public static Color yellow => new Color(1f, 1f, 0f);
        public static Color cyan => new Color(0f, 1f, 1f);

        public override string ToString()
        {
            return "(" + r + ", " + g + ", " + b + ")";
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            T instance = new T();
            instance.RunAwake();
            return instance;
        }
    }

    // The art is missing: a placeholder bundle is a text file of the asset paths it holds, one a line
    public class AssetBundle : Object
    {
        private readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static AssetBundle LoadFromStream(Stream stream)
        {
            AssetBundle bundle = new AssetBundle();
            using (StreamReader reader = new StreamReader(stream))
            {
                for (string path = reader.ReadLine(); path != null; path = reader.ReadLine())
                {
                    bundle.assets[path] = null;
                }
            }
            return bundle;
        }

        // A blank asset named by its path, made when first asked for; null for a path the bundle lacks
        public Object LoadAsset(string name, Type type)
        {
            if (!assets.TryGetValue(name, out Object asset))
            {
                return null;
            }
            if (asset == null)
            {
                asset = (Object)Activator.CreateInstance(type);
                asset.name = name;
                assets[name] = asset;
            }
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return (T)LoadAsset(name, typeof(T));
        }
    }

    public static class Resources
    {
        // The game's own resources are not here: only a hook on Load (R2API's) finds anything
        public static T Load<T>(string path) where T : Object
        {
            Func<string, Type, Object> load = Hook.Chain<Func<string, Type, Object>>(typeof(Resources).GetMethod("Load"), (p, type) => null);
            return (T)load(path, typeof(T));
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        On
    }
}
