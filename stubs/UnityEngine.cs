// Stand-in for Unity's UnityEngine: plain state, only the members that src/ and the example call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        // Detaches the object from its parent.
        public static void Destroy(Object obj)
        {
            // Unity's Destroy removes the object itself; this stub only detaches a GameObject from
            // its parent and ignores other objects.
            GameObject gameObject = obj as GameObject;
            if (gameObject != null)
                gameObject.transform.SetParent(null);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform
        {
            get { return gameObject.transform; }
        }
    }

    public class MonoBehaviour : Component
    {
    }

    public class GameObject : Object
    {
        private List<Component> components = new List<Component>();

        public Transform transform;
        public bool activeSelf { get; private set; }

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            activeSelf = true;
            transform = AddComponent<Transform>();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }
    }

    public class Transform : Component
    {
        private List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Vector3 position;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public void SetParent(Transform newParent)
        {
            if (parentTransform != null)
                parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null)
                newParent.children.Add(this);
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        // Follows a "a/b/c" path through the children's names.
        public Transform Find(string path)
        {
            Transform found = this;
            foreach (string childName in path.Split('/'))
            {
                found = found.children.FirstOrDefault(c => c.gameObject.name == childName);
                if (found == null)
                    return null;
            }
            return found;
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public enum TextAnchor { MiddleLeft, MiddleRight }

    public enum HorizontalWrapMode { Wrap, Overflow }

    public enum FontStyle { Normal, Bold }

    public class Font : Object
    {
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            // Writes to the standard error stream, whereas Unity's Debug.Log writes to the Unity
            // console and player log.
            Console.Error.WriteLine(message);
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text;
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public HorizontalWrapMode horizontalOverflow;
    }

    public class Shadow : MonoBehaviour
    {
        public Color effectColor;
        public Vector2 effectDistance;
    }
}
