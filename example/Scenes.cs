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

        /// <summary>A UI prefab's root: a Canvas with the component.</summary>
        static T Ui<T>() where T : Component => Root<T>(null, typeof(Canvas));

        /// <summary>A MouseEventDetection on the component's own object, linked to the field.</summary>
        static T Mouse<T>(T c, string field = "mouseEventDetection") where T : Component
            => c.Link(field, c.GetComponent<MouseEventDetection>() ?? c.gameObject.AddComponent<MouseEventDetection>());

        static DialogButton DialogButton(Component parent, string label)
        {
            var b = Mouse(Child<DialogButton>(parent, "DialogButton" + label));
            b.Link("text", Child<UnityEngine.UI.Text>(b, "text"));
            b.text.text = label;
            return b;
        }

        /// <summary>SelectDialog and its kinds: the yes and no buttons.</summary>
        static GameObject SelectDialogPrefab<T>() where T : SelectDialog
        {
            var d = Ui<T>();
            d.Link("dialogButtons", new[] { DialogButton(d, "Yes"), DialogButton(d, "No") });
            return d.gameObject;
        }

        /// <summary>A canvas whose menus and cursor sit under bgObj, which Hide turns off.</summary>
        static T MenuCanvas<T>(string contentField = "contentNode", string cursorField = "cursorRect") where T : Component
        {
            var c = Ui<T>();
            var bg = Child<RectTransform>(c, "bgObj");
            c.Link("bgObj", bg.gameObject);
            c.Link(contentField, Child<RectTransform>(bg, contentField));
            c.Link(cursorField, Child<RectTransform>(bg, cursorField));
            c.Link("menuObjPrefab", Prefab("Scene/ConfigMenu"));
            return c;
        }

        static UnityEngine.UI.ScrollRect Scroll(Component parent, float contentHeight)
        {
            var s = Child<UnityEngine.UI.ScrollRect>(parent, "scrollRect");
            s.viewport = Child<RectTransform>(s, "viewport");
            s.viewport.sizeDelta = new Vector2(1200, 800);
            s.content = Child<RectTransform>(s.viewport, "content");
            s.content.sizeDelta = new Vector2(1200, contentHeight);
            return s;
        }

        static ConfigMenu CloseMenu(Component parent)
        {
            var m = Mouse(Child<ConfigMenu>(parent, "closeConfigMenu"));
            m.Link("text", Child<UnityEngine.UI.Text>(m, "text")).text.text = "CONFIG_BACK";
            parent.Link("closeConfigMenu", m);
            return m;
        }

        static readonly Dictionary<string, Action> SceneTable = new Dictionary<string, Action>
        {
            ["InitScene"] = () => Root<InitSceneManager>(),
            ["ChapterScene"] = () => Root<ChapterSceneManager>(),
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
            ["Prefab/ui/DefaultDialog"] = () => Ui<DefaultDialog>().gameObject,
            ["Prefab/ui/TitleBodyDialog"] = () => Ui<TitleBodyDialog>().gameObject,
            ["Prefab/ui/PopUpDialog"] = () => Ui<PopUpDialog>().gameObject,
            ["Prefab/ui/SelectDialog"] = SelectDialogPrefab<SelectDialog>,
            ["Prefab/ui/TitleBodySelectDialog"] = SelectDialogPrefab<TitleBodySelectDialog>,
            ["Prefab/ui/DifficultySelectDialog"] = SelectDialogPrefab<DifficultySelectDialog>,
            ["Prefab/ui/SelectOverlay"] = () => MenuCanvas<SelectOverlay>().gameObject,
            ["Prefab/ui/FlashCanvas"] = () => Child<UnityEngine.UI.Image>(Root<Canvas>(), "Image").transform.parent.gameObject,
            ["Prefab/ui/ImageScaleCoverCanvas"] = () => Ui<ImageScaleCover>().gameObject,
            ["Scene/ConfigMenu"] = () =>
            {
                var m = Mouse(Root<ConfigMenu>());
                var node = Child<RectTransform>(m, "selectModeNode");
                m.Link("selectModeNode", node.gameObject);
                m.Link("selectModeBodyText", Child<UnityEngine.UI.Text>(node, "selectModeBodyText"));
                m.Link("selectModeValueText", Child<UnityEngine.UI.Text>(node, "selectModeValueText"));
                m.Link("leftArrowMouseEventDetection", Child<MouseEventDetection>(node, "leftArrow", typeof(UnityEngine.UI.Image)));
                m.Link("rightArrowMouseEventDetection", Child<MouseEventDetection>(node, "rightArrow", typeof(UnityEngine.UI.Image)));
                m.Link("leftArrowImage", m.leftArrowMouseEventDetection.GetComponent<UnityEngine.UI.Image>());
                m.Link("rightArrowImage", m.rightArrowMouseEventDetection.GetComponent<UnityEngine.UI.Image>());
                m.Link("selfRect", m.transform);
                return m.gameObject;
            },
            ["Prefab/ui/ConfigCanvas"] = () => MenuCanvas<ConfigCanvas>().gameObject,
            ["Prefab/ui/ConfigDifficultyCanvas"] = () => MenuCanvas<ConfigDifficultyCanvas>().gameObject,
            ["Prefab/ui/ConfigManualCanvas"] = () => CloseMenu(Ui<ConfigManualCanvas>()).transform.parent.gameObject,
            ["Prefab/ui/ConfigCreditCanvas"] = () =>
            {
                var c = Ui<ConfigCreditCanvas>();
                CloseMenu(c);
                c.Link("creditText", Child<UnityEngine.UI.Text>(c, "creditText")).creditText.text = "CREDIT";
                return c.Link("scrollRect", Scroll(c, 3000)).gameObject;
            },
            ["Prefab/ui/ConfigMosaicCanvas"] = () =>
            {
                var c = MenuCanvas<ConfigMosaicCanvas>("specialButtonContentNode", "specialButtonsCursorRect");
                c.Link("mosaicMenuObjPrefab", Prefab("Scene/ConfigMosaicMenu"));
                var scroll = Scroll(c.bgObj.transform, 800);
                c.Link("scrollRect", scroll).Link("mosaicMenuContentNode", scroll.content);
                c.Link("mosaicMenuCursorRect", Child<RectTransform>(scroll.content, "mosaicMenuCursorRect"));
                c.mosaicFontMaterials.AddRange(Enumerable.Range(0, 3).Select(i => new Material { name = "mosaic" + i }));
                return c.gameObject;
            },
            ["Scene/ConfigMosaicMenu"] = () =>
            {
                var m = Mouse(Root<ConfigMosaicMenu>());
                return m.Link("selfRect", m.transform).gameObject;
            },
        };
    }
}
