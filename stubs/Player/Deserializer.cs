// Stand-in for Unity's scene and prefab deserializer: fills each component's serialized fields
// (public or [SerializeField]) the way a scene that leaves them unset would, with the links the
// table gives (see shared/DESIGN.md, "Scenes and prefabs").
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StubEngine
{
    public static class Deserializer
    {
        static readonly Dictionary<Type, Type> concrete = new Dictionary<Type, Type>
        {
            [typeof(TMPro.TMP_Text)] = typeof(TMPro.TextMeshProUGUI),
            [typeof(UnityEngine.UI.Graphic)] = typeof(UnityEngine.UI.Image),
            [typeof(UnityEngine.UI.MaskableGraphic)] = typeof(UnityEngine.UI.Image),
            [typeof(Renderer)] = typeof(MeshRenderer),
        };

        public static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && !f.IsInitOnly
                        && f.GetCustomAttribute<NonSerializedAttribute>() == null)
                        yield return f;
        }

        /// <summary>Types whose fields the table sets itself (the deserializer leaves them as they are).</summary>
        public static readonly HashSet<Type> NoAutoFill = new HashSet<Type>();

        static bool IsEngineType(Type t) => t.Assembly == typeof(Object).Assembly || t.Namespace == "uTools";

        /// <summary>Fills the null serialized fields of every component under the roots.</summary>
        public static void FillAll(IEnumerable<GameObject> roots)
        {
            foreach (var root in roots.ToList())
                foreach (var c in root.GetComponentsInChildren<Component>(true).ToList())
                    if (!IsEngineType(c.GetType()) && !NoAutoFill.Contains(c.GetType())) Fill(c);
        }

        /// <summary>Fills the component's null serialized fields (or only the named ones); fresh objects go under the given parent (default: the component's object).</summary>
        public static void Fill(Component c, Transform under = null, params string[] only)
        {
            foreach (var f in SerializedFields(c.GetType()).Where(f => only.Length == 0 || only.Contains(f.Name)))
            {
                if (f.GetValue(c) != null) continue;
                var ft = f.FieldType;
                object v = null;
                if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(ft);
                else if (ft == typeof(GameObject)) { if (!f.Name.EndsWith("Prefab", StringComparison.OrdinalIgnoreCase)) v = Child(under ?? c.transform, f.Name).gameObject; }
                else if (ft == typeof(Transform) || ft == typeof(RectTransform)) v = Child(under ?? c.transform, f.Name);
                else if (typeof(Component).IsAssignableFrom(ft) && IsEngineType(ft))
                {
                    // Abstract field types map to a concrete type through the table, so a TMP_Text
                    // field gets a TextMeshProUGUI. A type that is still abstract after this is
                    // left null.
                    var type = concrete.TryGetValue(ft, out var ct) ? ct : ft;
                    if (type.IsAbstract) continue;
                    v = Child(under ?? c.transform, f.Name).gameObject.AddComponent(type);
                }
                else if (typeof(Object).IsAssignableFrom(ft) && !typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && IsEngineType(ft))
                {
                    // Engine assets are created empty and named after the field, while Unity
                    // leaves such an unset field null. Strings and collections below match Unity,
                    // which reads unset ones as empty.
                    var asset = (Object)Activator.CreateInstance(ft, true);
                    asset.name = f.Name;
                    v = asset;
                }
                else if (ft == typeof(string)) v = "";
                if (v != null) f.SetValue(c, v);
            }
        }

        static Transform Child(Transform parent, string name)
        {
            var existing = parent.Find(name);
            if (existing != null) return existing;
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go.transform;
        }

        /// <summary>Sets a serialized field by name (a link in the table).</summary>
        public static T Link<T>(this T c, string field, object value) where T : Component
        {
            var f = SerializedFields(c.GetType()).FirstOrDefault(x => x.Name == field)
                ?? throw new ArgumentException(c.GetType().Name + " has no serialized field " + field);
            bool listField = f.FieldType.IsArray || f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>);
            if (listField && value is IEnumerable e && f.FieldType != value.GetType())
            {
                var list = (IList)Activator.CreateInstance(f.FieldType.IsArray ? typeof(List<>).MakeGenericType(f.FieldType.GetElementType()) : f.FieldType);
                foreach (var x in e) list.Add(x);
                value = f.FieldType.IsArray ? list.GetType().GetMethod("ToArray").Invoke(list, null) : list;
            }
            f.SetValue(c, value);
            return c;
        }
    }
}
