// The scene and prefab table (engine scenes and prefabs are not written as Unity files): for each
// scene its root objects in creation order, for each prefab path its components. Each GameObject is
// named after its component class; fields the table does not link are filled by the deserializer
// stand-in (StubEngine.Deserializer). See shared/DESIGN.md.
using System;
using System.Collections.Generic;
using System.Linq;
using StubEngine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.Universal;

namespace Example
{
    public static class Scenes
    {
        public static void Install()
        {
            Player.SceneBuilder = BuildScene;
            Player.PrefabBuilder = BuildPrefab;
        }

        static List<GameObject> roots;

        static bool BuildScene(string name)
        {
            if (!SceneTable.TryGetValue(name, out var build)) return false;
            roots = new List<GameObject>();
            var main = Root<Camera>("Main Camera");
            main.tag = "MainCamera";
            var ui = Root<Camera>("UICamera");
            ui.tag = "UICamera";
            main.gameObject.AddComponent<UniversalAdditionalCameraData>().cameraStack.Add(ui);
            Root<EventSystem>("EventSystem");
            build();
            Deserializer.FillAll(roots);
            return true;
        }

        static GameObject BuildPrefab(string path)
        {
            if (!PrefabTable.TryGetValue(path, out var build)) return null;
            var sceneRoots = roots;
            roots = new List<GameObject>();
            var root = build();
            roots = sceneRoots;
            root.name = path.Substring(path.LastIndexOf('/') + 1);
            Deserializer.FillAll(new[] { root });
            return root;
        }

        /// <summary>A root object named after its component (or the name given), with more components.</summary>
        static T Root<T>(string name = null, params Type[] more) where T : Component
        {
            var go = new GameObject(name ?? typeof(T).Name, more);
            roots.Add(go);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        /// <summary>A child object named after its component (or the name given).</summary>
        static T Child<T>(Component parent, string name = null, params Type[] more) where T : Component
        {
            var go = new GameObject(name ?? typeof(T).Name, more);
            go.transform.SetParent(parent.transform, false);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        static GameObject Prefab(string path) => Resources.Load<GameObject>(path);

        static readonly Dictionary<string, Action> SceneTable = new Dictionary<string, Action>
        {
            ["InitScene"] = () => Root<InitSceneManager>(),
            ["TitleScene"] = () =>
            {
                var buttons = Enumerable.Range(0, 3).Select(i =>
                {
                    var b = Root<TitleSelectPanelButton>("TitleSelectPanelButton" + i, typeof(MouseEventDetection));
                    return b.Link("mouseEventDetection", b.GetComponent<MouseEventDetection>());
                }).ToList();
                Root<TitleSceneManager>().Link("titleSelectPanelButtonList", buttons);
                Root<TitleBgTextManager>().Link("bgTextObjPrefab", Prefab("Scene/TitleBgTextObj"));
            },
        };

        static readonly Dictionary<string, Func<GameObject>> PrefabTable = new Dictionary<string, Func<GameObject>>
        {
            ["Prefab/common/CommonResourceGetter"] = () =>
            {
                var c = Root<CommonResourceGetter>();
                c.mosaicFontMaterials.AddRange(Enumerable.Range(0, 3).Select(i => new Material { name = "mosaic" + i }));
                return c.gameObject;
            },
            ["Prefab/common/InControlManager"] = () => Root<InControl.InControlManager>().gameObject,
            ["Prefab/ui/FadeCanvas"] = () => Child<UnityEngine.UI.Image>(Root<Canvas>(), "Image").transform.parent.gameObject,
            ["Scene/TitleBgTextObj"] = () => Root<TitleBgTextObj>().gameObject,
        };
    }
}
