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
    /// <summary>
    /// Builds every scene and prefab in code. Install hands BuildScene and BuildPrefab to Player,
    /// and each builder looks its name up in SceneTable or PrefabTable. The helpers below create
    /// objects, set serialized fields through Link, and leave the remaining fields to the
    /// Deserializer. Root, and the helpers built on it, write into the shared roots list, so they
    /// only work while one of the two builders is running.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Game.Start calls this before Player.Boot, so both builders are in place when the first
        /// scene is loaded.
        /// </summary>
        public static void Install()
        {
            // Unit sets StageUnit fields by hand and leaves some of them null:
            // openRequireClearStage on units with no requirement, and fukidashiRect and the
            // TALK-only fields on the other types.
            Deserializer.NoAutoFill.Add(typeof(StageUnit));
            Player.SceneBuilder = BuildScene;
            Player.PrefabBuilder = BuildPrefab;
        }

        /// <summary>
        /// Objects made by Root during the current build. BuildScene starts a fresh list for each
        /// scene, and BuildPrefab swaps in its own list and restores the scene's afterwards. Scene
        /// builders find cameras here with roots.Single, which throws unless exactly one root has
        /// that name.
        /// </summary>
        static List<GameObject> roots;

        /// <summary>
        /// Returns false, building nothing, for a name that is not in SceneTable. Otherwise the
        /// common roots come first, in a fixed order (main camera, UI camera, EventSystem,
        /// DebugManager), so every scene builder can find them in roots.
        /// </summary>
        static bool BuildScene(string name)
        {
            if (!SceneTable.TryGetValue(name, out var build)) return false;
            roots = new List<GameObject>();
            // Sits at z -10, facing the origin where the root canvases are placed. The MainCamera
            // tag is what Camera.main looks for, and Program's Click uses that camera for objects
            // outside any canvas.
            var main = Root<Camera>("Main Camera");
            main.tag = "MainCamera";
            main.transform.position = new Vector3(0, 0, -10);
            var ui = Root<Camera>("UICamera");
            // Program's Click falls back to the object with this tag when a canvas has no
            // worldCamera.
            ui.tag = "UICamera";
            // Added to the main camera's URP camera stack, so the UI camera renders on top of the
            // main camera's output.
            main.gameObject.AddComponent<UniversalAdditionalCameraData>().cameraStack.Add(ui);
            Root<EventSystem>("EventSystem");
            Root<DebugManager>();
            // The scene-specific part runs after the common roots exist and before filling, so its
            // explicit links are already set when FillAll walks the roots.
            build();
            Deserializer.FillAll(roots);
            // Runs last, so it also covers canvases that the scene part added as roots.
            ScaleCanvases(roots);
            return true;
        }

        /// <summary>
        /// Returns null for a path not in PrefabTable.
        /// </summary>
        static GameObject BuildPrefab(string path)
        {
            if (!PrefabTable.TryGetValue(path, out var build)) return null;
            // Keeps the scene's list aside, so a prefab built while a scene builder is running
            // puts its objects in a separate list instead of the scene's.
            var sceneRoots = roots;
            roots = new List<GameObject>();
            var root = build();
            roots = sceneRoots;
            // Overrides whatever name the builder gave. For example,
            // "Prefab/ui/TitleBodySelectDialog" gives "TitleBodySelectDialog". A path with no '/'
            // gives LastIndexOf -1, so the whole path becomes the name.
            root.name = path.Substring(path.LastIndexOf('/') + 1);
            // Fills and scales only this prefab's root, never the scene's roots.
            Deserializer.FillAll(new[] { root });
            ScaleCanvases(new[] { root });
            return root;
        }

        /// <summary>Root canvases fill the view as Unity's canvas scaler does (see Camera's rule).</summary>
        static void ScaleCanvases(IEnumerable<GameObject> gameObjects)
        {
            // Only parentless objects with a Canvas are scaled; canvases lower in a hierarchy
            // inherit their parent's scale. At 0.01, a canvas 1920 units wide spans 19.2 world
            // units.
            foreach (var go in gameObjects.Where(g => g.transform.parent == null && g.GetComponent<Canvas>() != null))
                go.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        }

        /// <summary>A root object named after its component (or the name given), with more components.</summary>
        static T Root<T>(string name = null, params Type[] more) where T : Component
        {
            // Each type in more is added when the object is created. If T is one of them, or is
            // already on the object, GetComponent returns that component instead of adding a
            // second one.
            var go = new GameObject(name ?? typeof(T).Name, more);
            // Registering the object here is what lets FillAll, ScaleCanvases and the roots.Single
            // lookups see it.
            roots.Add(go);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        /// <summary>A child object named after its component (or the name given).</summary>
        static T Child<T>(Component parent, string name = null, params Type[] more) where T : Component
        {
            var go = new GameObject(name ?? typeof(T).Name, more);
            // Passing false keeps the new object's local values, so a localPosition set afterwards
            // is relative to the parent. Children are not added to roots; they are reached through
            // their parent.
            go.transform.SetParent(parent.transform, false);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        /// <summary>
        /// Every path passed here in this file is a key in PrefabTable.
        /// </summary>
        static GameObject Prefab(string path) => Resources.Load<GameObject>(path);

        /// <summary>Links the component's selfRect / selfRectTransform field to its own transform.</summary>
        static T Self<T>(T c) where T : Component
        {
            // Matches serialized fields by exact name. A type with neither field is left
            // unchanged; a type with both gets both set.
            foreach (var f in Deserializer.SerializedFields(c.GetType()).Where(f => f.Name == "selfRect" || f.Name == "selfRectTransform"))
                f.SetValue(c, c.transform);
            return c;
        }

        /// <summary>A DOTweenAnimation on the component's object that turns it round and round, linked to selfRotateAnimation.</summary>
        static T Spin<T>(T c, Component on = null) where T : Component
        {
            // on lets the rotation run on a child, such as a cursor image, while the field stays
            // on c.
            var a = (on ?? c).gameObject.AddComponent<DG.Tweening.DOTweenAnimation>();
            a.animationType = DG.Tweening.DOTweenAnimation.AnimationType.LocalRotate;
            a.endValueV3 = new Vector3(0, 0, 360);
            // Loops -1 repeats forever. With isRelative and Incremental, each loop adds another
            // 360 degrees on z from where the last one ended, so the turn never jumps back; Linear
            // keeps the speed constant.
            a.loops = -1;
            a.loopType = DG.Tweening.LoopType.Incremental;
            a.easeType = DG.Tweening.Ease.Linear;
            a.isRelative = true;
            return c.Link("selfRotateAnimation", a);
        }

        /// <summary>A container object linked to its field, with the named fields under it.</summary>
        static RectTransform Group(Component c, Transform parent, string container, params string[] fields)
        {
            // The child is named after the field it fills; for example, "findNumContainer" is
            // linked, then its four named fields are filled from under it.
            var g = Child<RectTransform>(parent, container);
            c.Link(container, g.gameObject);
            // Runs after the container link, so Fill searches only this new child for the listed
            // fields.
            Deserializer.Fill(c, g, fields);
            return g;
        }

        /// <summary>A UI prefab's root: a Canvas with the component.</summary>
        static T Ui<T>() where T : Component => Root<T>(null, typeof(Canvas));

        /// <summary>A MouseEventDetection on the component's own object, linked to the field.</summary>
        static T Mouse<T>(T c) where T : Component
            => c.Link("mouseEventDetection", c.GetComponent<MouseEventDetection>() ?? c.gameObject.AddComponent<MouseEventDetection>());

        static DialogButton DialogButton(Component parent, string label)
        {
            // Named "DialogButton" plus the label (for example "DialogButtonYes"). Its "text"
            // child shows the label, so Program's Find("Yes") matches that child by its text, and
            // Click's pointer events climb to the nearest parent that has handlers.
            var b = Mouse(Child<DialogButton>(parent, "DialogButton" + label));
            b.Link("text", Child<UnityEngine.UI.Text>(b, "text"));
            b.text.text = label;
            return b;
        }

        /// <summary>SelectDialog and its kinds: the yes and no buttons.</summary>
        static GameObject SelectDialogPrefab<T>() where T : SelectDialog
        {
            var d = Ui<T>();
            // Yes then No: index 0 is yes and index 1 is no in dialogButtons.
            d.Link("dialogButtons", new[] { DialogButton(d, "Yes"), DialogButton(d, "No") });
            return d.gameObject;
        }

        /// <summary>A canvas whose menus and cursor sit under bgObj, which Hide turns off.</summary>
        static T MenuCanvas<T>(string contentField = "contentNode", string cursorField = "cursorRect") where T : Component
        {
            var c = Ui<T>();
            var bg = Child<RectTransform>(c, "bgObj");
            // bgObj is linked only when T declares that field. The child is still created for
            // every type, because the content and cursor objects hang under it.
            if (Deserializer.SerializedFields(typeof(T)).Any(f => f.Name == "bgObj")) c.Link("bgObj", bg.gameObject);
            // The field names default to contentNode and cursorRect; ConfigMosaicCanvas passes its
            // own.
            c.Link(contentField, Child<RectTransform>(bg, contentField));
            c.Link(cursorField, Child<RectTransform>(bg, cursorField));
            // Every menu canvas gets the ConfigMenu prefab as its menu item template.
            c.Link("menuObjPrefab", Prefab("Scene/ConfigMenu"));
            // Runs after the explicit links, filling the remaining fields from under bg.
            Deserializer.Fill(c, bg);
            return c;
        }

        /// <summary>
        /// The viewport is fixed at 1200 by 800, and the content height comes from the caller. With
        /// 3000 (credits), the content can scroll 2200 units; with 600 (prompt), it is shorter than
        /// the viewport.
        /// </summary>
        static UnityEngine.UI.ScrollRect Scroll(Component parent, float contentHeight)
        {
            var s = Child<UnityEngine.UI.ScrollRect>(parent, "scrollRect");
            s.viewport = Child<RectTransform>(s, "viewport");
            s.viewport.sizeDelta = new Vector2(1200, 800);
            s.content = Child<RectTransform>(s.viewport, "content");
            s.content.sizeDelta = new Vector2(1200, contentHeight);
            return s;
        }

        /// <summary>A stage unit two levels under its chapter parent, with the parts its type uses.</summary>
        static StageUnit Unit(Transform units, StageUnit.STAGE_UNIT_TYPE type, int id, float x, float y, StageUnit requires = null)
        {
            // Named from the enum and id, for example "TALK_3" or "CHAPTER_CHANGER_1".
            // MouseEventDetection is added at creation, and the next lines link it.
            var u = Child<StageUnit>(units, type + "_" + id, typeof(MouseEventDetection));
            u.stageUnitType = type;
            u.stageUnitTypeId = id;
            // Null means the unit has no requirement, as with story 1 and each chapter's left
            // changer.
            u.openRequireClearStage = requires;
            u.mouseEventDetection = u.GetComponent<MouseEventDetection>();
            u.selfRect = (RectTransform)u.transform;
            // Local to the chapter's units object. Neighbours sit 200 units apart on each axis.
            u.selfRect.localPosition = new Vector3(x, y);
            u.selfImage = Child<UnityEngine.UI.Image>(u, "selfImage");
            u.openedContentParent = Child<RectTransform>(u, "opened").gameObject;
            u.notOpenedContentParent = Child<RectTransform>(u, "notOpened").gameObject;
            // Always a new list, so the types other than TALK get an empty list, not null.
            u.hearObjList = new List<GameObject>();
            // TALK and STORY units get a speech bubble holding the required heart count; the other
            // types leave both fields null.
            if (type == StageUnit.STAGE_UNIT_TYPE.TALK || type == StageUnit.STAGE_UNIT_TYPE.STORY)
            {
                u.fukidashiRect = Child<RectTransform>(u, "fukidashi");
                u.requireHeartNumText = Child<UnityEngine.UI.Text>(u.fukidashiRect, "requireHeartNum");
            }
            // Only TALK units get a stage number (under the opened content), three hearts and the
            // two key lock icons.
            if (type == StageUnit.STAGE_UNIT_TYPE.TALK)
            {
                u.stageNoText = Child<UnityEngine.UI.Text>(u.openedContentParent.transform, "stageNo");
                u.hearObjList.AddRange(Enumerable.Range(0, 3).Select(i => Child<RectTransform>(u, "heart" + i).gameObject));
                u.keyLockIconObj = Child<RectTransform>(u, "keyLock").gameObject;
                u.keyLockIconOpenObj = Child<RectTransform>(u, "keyLockOpen").gameObject;
            }
            return u;
        }

        /// <summary>
        /// Chapter N of 2 to 4, story and talk N + 1: the start story with the way back on its left and upgrades
        /// above and below it, the talk on its right with an upgrade above, a treasure below (behind the talk's
        /// key if asked) and the way on to the next chapter.
        /// </summary>
        static void MiddleChapter(Transform units, int chapter, int[] statusUps, int treasure, bool treasureBehindKey = false)
        {
            // The story and talk ids are chapter + 1, so chapter 2 has story 3 and talk 3, and
            // chapter 4 has story 5 and talk 5.
            int story = chapter + 1;
            const StageUnit.STAGE_UNIT_TYPE STATUS_UP = StageUnit.STAGE_UNIT_TYPE.STATUS_UP, CHANGER = StageUnit.STAGE_UNIT_TYPE.CHAPTER_CHANGER;
            var start = Unit(units, StageUnit.STAGE_UNIT_TYPE.STORY, story, 0, 0);
            // The changer back to chapter - 1 has no requirement, so it is open from the start.
            Connect(start, "left", Unit(units, CHANGER, chapter - 1, -200, 0));
            var talk = Unit(units, StageUnit.STAGE_UNIT_TYPE.TALK, story, 200, 0, start);
            Connect(start, "right", talk);
            // statusUps[0] goes above the start, [1] above the talk and [2] below the start.
            // Chapter 4 passes {9, 11, 10}, so 11 is above the talk and 10 is below the start.
            Connect(start, "up", Unit(units, STATUS_UP, statusUps[0], 0, 200, start));
            Connect(talk, "up", Unit(units, STATUS_UP, statusUps[1], 200, 200, start));
            Connect(start, "down", Unit(units, STATUS_UP, statusUps[2], 0, -200, start));
            // With the key option, the treasure requires the talk instead of the start, and
            // isOpenRequireKeyLockClear is set to true.
            var box = Unit(units, StageUnit.STAGE_UNIT_TYPE.TREASURE, treasure, 200, -200, treasureBehindKey ? talk : start);
            box.isOpenRequireKeyLockClear = treasureBehindKey;
            Connect(talk, "down", box);
            // The changer to chapter + 1 opens only after the talk is cleared.
            Connect(talk, "right", Unit(units, CHANGER, chapter + 1, 400, 0, talk));
        }

        /// <summary>Connects two units both ways: b is in direction dir (up, right, down, left) of a.</summary>
        static void Connect(StageUnit a, string dir, StageUnit b)
        {
            // Any dir other than up, right or down, a misspelling included, falls to the left
            // case.
            switch (dir)
            {
                case "up": a.upConnectUnit = b; b.downConnectUnit = a; break;
                case "right": a.rightConnectUnit = b; b.leftConnectUnit = a; break;
                case "down": a.downConnectUnit = b; b.upConnectUnit = a; break;
                default: a.leftConnectUnit = b; b.rightConnectUnit = a; break;
            }
        }

        /// <summary>
        /// What the talk stage and the inner world share: the cursor first (its Start hides it
        /// before a manager shows it), then the shot and effect managers. Text, cursor and effects
        /// share one canvas space at the origin.
        /// </summary>
        static (RectTransform texts, RectTransform effects, Camera uiCamera, TalkNormalHitAnimation normalHit) TalkCommon()
        {
            // Common manager first; its cutin materials list gets a single material named
            // cutin_mosaic.
            var common = Root<TalkModeCommonManager>();
            common.cutinMosaicFontMaterials.Add(new Material { name = "cutin_mosaic" });
            var cursor = Root<TalkCursorObj>(null, typeof(Canvas));
            var cursorRect = Child<RectTransform>(cursor, "cursor");
            // Link returns the component, which is what lets calls chain; here the cursor's
            // canvas, canvas rect and cursor rect all point to objects just made.
            cursor.Link("canvas", cursor.GetComponent<Canvas>()).Link("canvasRect", cursor.transform).Link("cursorObjRect", cursorRect);
            cursor.Link("selfImage", cursorRect.gameObject.AddComponent<UnityEngine.UI.Image>());
            // The spin goes on the cursor child, while the selfRotateAnimation link stays on the
            // cursor component.
            Spin(cursor, cursorRect);
            // Made by BuildScene before this builder runs.
            var uiCamera = roots.Single(r => r.name == "UICamera").GetComponent<Camera>();
            // Program's Click reads canvas.worldCamera to turn a world position into a mouse
            // position, so clicks on this canvas are mapped through the UI camera.
            cursor.canvas.worldCamera = uiCamera;
            // Both are root canvases at the origin, so ScaleCanvases later gives them scale 0.01,
            // matching the cursor canvas.
            var effects = Root<RectTransform>("UiEffectCanvas", typeof(Canvas));
            var texts = Root<RectTransform>("TalkTextCanvas", typeof(Canvas));

            // The click manager receives the UI camera, the arrow prefab, the effect canvas and
            // the cursor rect; the two hit animations are linked to it below, once they exist.
            var click = Root<TalkCursorClickManager>();
            click.Link("uiCamera", uiCamera).Link("talkArrowObjPrefab", Prefab("Scene/TalkArrowObj"));
            click.Link("uiEffectCanvasRect", effects).Link("cursorObjRect", cursorRect);
            // Created as a child of the effect canvas and returned, so InnerWorldScene can hand
            // the same instance to its NPC and story select managers.
            var normalHit = Child<TalkNormalHitAnimation>(effects);
            normalHit.Link("uiEffectCanvasRect", effects).Link("normalHitEffectPrefab", Prefab("Scene/Effect"));
            normalHit.Link("headShotHitEffectParticlePrefab", Prefab("Scene/Effect")).Link("headShotHitEffectTextPrefab", Prefab("Scene/TalkHeadShotEffect"));
            var doubleShot = Child<TalkDoubleShotAnimation>(effects);
            doubleShot.Link("uiEffectCanvasRect", effects).Link("hitEffectPrefab", Prefab("Scene/Effect")).Link("doubleHitConfettiEffectPrefab", Prefab("Scene/Effect"));
            var allParent = Child<RectTransform>(doubleShot, "allParent");
            // The double shot text lives under allParent, and Fill then looks for the remaining
            // fields there.
            doubleShot.Link("allParent", allParent.gameObject).Link("doubleShotText", Child<TMPro.TextMeshProUGUI>(allParent, "doubleShotText"));
            doubleShot.doubleShotText.text = "DOUBLE SHOT!";
            Deserializer.Fill(doubleShot, allParent);
            click.Link("talkNormalHitAnimation", normalHit).Link("talkDoubleShotAnimation", doubleShot);
            Root<TalkHitAnimationClickWaitManager>();
            // Damage objects and coins are parented to the effect canvas and aimed using the
            // cursor rect.
            Root<TalkDamageObjManager>().Link("damageObjParentRect", effects).Link("cursorObjRect", cursorRect);
            var coins = Root<TalkCoinObjManager>();
            coins.Link("coinObjPrefab", Prefab("Scene/TalkCoinObj")).Link("coinGetTextObjPrefab", Prefab("Scene/TalkCoinGetTextObj"));
            coins.Link("coinGetEffectPrefab", Prefab("Scene/Effect")).Link("coinObjParentRect", effects).Link("cursorObjRect", cursorRect);
            return (texts, effects, uiCamera, normalHit);
        }

        static void TalkScene()
        {
            // The talk stage needs only the text canvas from the common set.
            var (texts, _, _, _) = TalkCommon();
            var talk = Root<TalkManager>();
            talk.Link("talkTextPrefab", Prefab("Scene/TalkTextObj")).Link("talkKeyLockPrefab", Prefab("Scene/TalkKeyLockObj"));
            talk.Link("talkTextObjParentRectTransform", texts);
            Root<TalkTutorialManager>();
            Root<TalkSlowModeManager>();
            // The score result is a separate root canvas, so it is scaled like the others.
            var score = Root<TalkScoreResultManager>(null, typeof(Canvas));
            score.Link("particlePrefab", Prefab("Scene/Effect")).Link("historyTextObjPrefab", Prefab("Scene/TalkReultHistoryTextContainer"));
            var scoreBase = Child<RectTransform>(score, "scoreBaseObj");
            var history = Child<RectTransform>(scoreBase, "historyContainer");
            var progress = Child<RectTransform>(history, "historyMenuProgressButtonContainer");
            score.Link("scoreBaseObj", scoreBase.gameObject).Link("historyContainer", history.gameObject).Link("historyMenuProgressButtonContainer", progress.gameObject);
            score.Link("historyScrollRect", Scroll(history, 2000));
            // Reads the content rect that Scroll created, so the history texts are placed inside
            // the scrolling area.
            score.Link("historyTextObjParentRect", score.historyScrollRect.content);
            score.Link("historyMenuProgressDialogButton", DialogButton(progress, "Next"));
            var details = Child<RectTransform>(scoreBase, "scoreDetailListParentRect");
            score.Link("scoreDetailListParentRect", details);
            // Each Group makes a container under details, links it, and fills the listed texts and
            // line objects from under it.
            Group(score, details, "findNumContainer", "findNumText", "findMaxNumText", "findNumScoreText", "findNumLineObj");
            Group(score, details, "hShotNumContainer", "hShotNumText", "hShotScoreText", "hShotLineObj");
            Group(score, details, "missShotNumContainer", "missShotNumText", "missShotScoreText", "missShotLineObj", "missShotFixLineObj", "missShotFixNumText");
            Group(score, details, "damageNumContainer", "damageNumText", "damageScoreText", "damageLineObj", "damageFixLineObj", "damageFixNumText");
            Group(score, details, "doubleShotNumContainer", "doubleShotNumText", "doubleShotScoreText", "doubleShotLineObj");
            Group(score, scoreBase, "finalJudgeContainer", "finalScoreText", "finalMaxScoreText");
            // These two fields are filled from directly under history, with no container of their
            // own.
            Deserializer.Fill(score, history, "findNumText2", "findMaxNumText2");
            Group(score, history, "remainWordListContainer", "remainWordListText", "remainWordListContainerRect");
            // Three hearts and three score texts, in index order 0 to 2.
            score.resultHeartImageObjList.AddRange(Enumerable.Range(0, 3).Select(i => Child<UnityEngine.UI.Image>(scoreBase, "resultHeart" + i).gameObject));
            score.resultHeartRequireScoreTextList.AddRange(Enumerable.Range(0, 3).Select(i => Child<UnityEngine.UI.Text>(scoreBase, "resultHeartRequireScore" + i)));
            // Runs last, filling whatever score fields are still unset from under scoreBase.
            Deserializer.Fill(score, scoreBase);
        }

        /// <summary>The inner world: the shared talk objects, the special cursor outside the wall, the story and its pieces.</summary>
        static void InnerWorldScene()
        {
            // Keeps all four shared objects, because the inner world links the effect canvas, the
            // UI camera and the hit animation to its own managers.
            var (texts, effects, uiCamera, normalHit) = TalkCommon();
            var special = Root<InnerWorldTalkCursorObjSpecial>(null, typeof(Canvas));
            var specialCursor = Child<RectTransform>(special, "cursor");
            // Placed 790 units left of its canvas origin.
            specialCursor.localPosition = new Vector3(-790, 0);
            special.Link("canvas", special.GetComponent<Canvas>()).Link("canvasRect", special.transform).Link("cursorObjRect", specialCursor);
            Spin(special, specialCursor);
            special.canvas.worldCamera = uiCamera;
            Root<InnerWorldTalkManager>().Link("talkTextPrefab", Prefab("Scene/TalkTextObj")).Link("talkTextObjParentRectTransform", texts);
            var npc = Root<InnerWorldNpcTalkAnimationManager>();
            // Self links the NPC cursor's own rect; it sits on the shared effect canvas and shares
            // the normal hit animation with the talk cursor.
            npc.Link("cursorObj", Self(Child<InnerWorldNpcTalkCursorObj>(effects))).Link("normalHitAnimation", normalHit);
            npc.Link("textObjPrefab", Prefab("Scene/InnerWorldNpcTalkTextObj")).Link("textObjParentRect", texts);
            npc.Link("talkArrowObjPrefab", Prefab("Scene/InnerWorldNpcTalkArrowObj")).Link("uiEffectCanvasRect", effects);
            // cursorObjRect points to the cursor's own transform.
            npc.cursorObj.Link("cursorObjRect", npc.cursorObj.transform);
            Root<InnerWorldCharacterTextObjManager>().Link("textObjPrefab", Prefab("Scene/InnerWorldCharacterTextObj")).Link("textObjParentRect", texts);
            Root<InnerWorldCodeTextObjAnimationManager>().Link("codeTextObjPrefab", Prefab("Scene/InnerWorldCodeTextObj")).Link("textObjParentRect", texts);
            var prompt = Self(Root<InnerWorldPromptWindowObj>(null, typeof(Canvas)));
            var content = Child<RectTransform>(prompt, "contentNode");
            prompt.Link("contentNode", content.gameObject).Link("promptTextObjPrefab", Prefab("Scene/InnerWorldPromptTextObj"));
            // The scroll view is placed under contentNode, and prompt texts go into its content
            // rect.
            prompt.Link("scrollRect", Scroll(content, 600)).Link("textObjParentRect", prompt.scrollRect.content);
            var bg = Root<InnerWorldTalkBgTextManager>().Link("bgTextObjPrefab", Prefab("Scene/InnerWorldTalkBgTextObj"));
            // Background words are given the main camera's transform.
            bg.Link("cameraTransform", roots.Single(r => r.name == "Main Camera").transform);
            var select = Root<InnerWorldSpecialStorySelectManager>();
            select.Link("storySelectPanelPrefab", Prefab("Scene/StorySelectPanel")).Link("uiCanvasRect", texts).Link("uiEffectCanvasRect", effects);
            select.Link("talkArrowObjPrefab", Prefab("Scene/TalkArrowObj")).Link("innerWorldTalkCursorObjSpecial", special);
            select.Link("uiCamera", uiCamera).Link("talkNormalHitAnimation", normalHit);
            Root<StoryManager>();
        }

        /// <summary>A moving text prefab: the object, a child that turns, the text in the child.</summary>
        static GameObject TextObj<T>() where T : Component
        {
            // Self links selfRect or selfRectTransform, when the type declares one, to the root's
            // own rect.
            var t = Self(Root<T>());
            var child = Child<RectTransform>(t, "child");
            var text = Child<TMPro.TextMeshProUGUI>(child, "text");
            // The text is 1200 wide and 60 tall, matching the 1200-unit scroll content width.
            text.rectTransform.sizeDelta = new Vector2(1200, 60);
            return t.Link("childRectTransform", child).Link("text", text).gameObject;
        }

        /// <summary>A menu button with its label, placed by its own transform.</summary>
        static ConfigMenu MenuButton(Component parent, string name, string label)
        {
            var b = Mouse(Child<ConfigMenu>(parent, name));
            // Link returns the button, so .text refers to the new label, which is set to the label
            // string.
            b.Link("text", Child<UnityEngine.UI.Text>(b, "text")).text.text = label;
            return b.Link("selfRect", b.transform);
        }

        static ConfigMenu CloseMenu(Component parent)
        {
            // Named "closeConfigMenu" and showing "CONFIG_BACK". Besides being linked on the
            // parent, it is returned, so ConfigManualCanvas can reach the canvas root through its
            // parent.
            var m = Mouse(Child<ConfigMenu>(parent, "closeConfigMenu"));
            m.Link("text", Child<UnityEngine.UI.Text>(m, "text")).text.text = "CONFIG_BACK";
            parent.Link("closeConfigMenu", m);
            return m;
        }

        /// <summary>
        /// Keyed by the scene name that Player passes to BuildScene; Program starts with
        /// "InitScene" unless --scene names another.
        /// </summary>
        static readonly Dictionary<string, Action> SceneTable = new Dictionary<string, Action>
        {
            ["InitScene"] = () => Root<InitSceneManager>(),
            ["ChapterScene"] = () => Root<ChapterSceneManager>(),
            ["StageSelectScene"] = () =>
            {
                var m = Root<StageSelectManager>();
                // Heart and coin move prefabs, plus the player status prefab used by the stage
                // select manager.
                m.Link("heartMoveObjPrefab", Prefab("Scene/HeartMoveObj")).Link("coinMoveObjPrefab", Prefab("Scene/CoinMoveObj"));
                m.Link("ownPlayerStatusObjPrefab", Prefab("Scene/StageSelectOwnPlayerStatusObj"));
                var parent = Child<RectTransform>(m, "stageUnitsParent");
                m.Link("stageUnitsParent", parent.gameObject);
                // Five objects, Chapter1 to Chapter5, each with a "units" child. The list holds
                // the units rects, so chapters[0] is chapter 1.
                var chapters = Enumerable.Range(1, 5).Select(i => Child<RectTransform>(Child<RectTransform>(parent, "Chapter" + i), "units")).ToList();
                // The manager receives the ChapterN objects themselves, not their units children.
                m.Link("stageUnitsChapterParentList", chapters.Select(c => c.parent.gameObject));
                const StageUnit.STAGE_UNIT_TYPE TALK = StageUnit.STAGE_UNIT_TYPE.TALK, STORY = StageUnit.STAGE_UNIT_TYPE.STORY, STATUS_UP = StageUnit.STAGE_UNIT_TYPE.STATUS_UP;
                const StageUnit.STAGE_UNIT_TYPE TREASURE = StageUnit.STAGE_UNIT_TYPE.TREASURE, CHANGER = StageUnit.STAGE_UNIT_TYPE.CHAPTER_CHANGER;
                // chapter 1: story 1 opens talk 1, which opens story 2 and the rest around it
                var story1 = Unit(chapters[0], STORY, 1, 0, 0);
                // Talk 1 sits right of story 1 and opens once story 1 is cleared.
                var talk1 = Unit(chapters[0], TALK, 1, 200, 0, story1);
                // The tutorial has no requirement and sits above story 1.
                var tutorial = Unit(chapters[0], StageUnit.STAGE_UNIT_TYPE.TUTORIAL, 1, 0, 200);
                var statusUp = Unit(chapters[0], STATUS_UP, 1, 200, 200, story1);
                var treasure = Unit(chapters[0], TREASURE, 1, 200, -200, story1);
                // Story 2 needs talk 1. Talk 2 to its right needs story 2, as does the changer to
                // chapter 2 below it.
                var story2 = Unit(chapters[0], STORY, 2, 400, 0, talk1);
                var talk2 = Unit(chapters[0], TALK, 2, 600, 0, story2);
                var changer2 = Unit(chapters[0], CHANGER, 2, 400, -200, story2);
                // Each Connect sets both directions, for example story1.right is talk1 and
                // talk1.left is story1.
                Connect(story1, "right", talk1); Connect(story1, "up", tutorial); Connect(talk1, "up", statusUp);
                Connect(talk1, "down", treasure); Connect(talk1, "right", story2); Connect(story2, "right", talk2);
                Connect(story2, "down", changer2);
                Connect(talk2, "up", Unit(chapters[0], STATUS_UP, 2, 600, 200, story2));
                // chapters 2 to 4: story 3, 4 (the name) and 5 (the NG word); talk 3 (double shot), 4 (a damage
                // object) and 5, whose key opens treasure 4
                MiddleChapter(chapters[1], 2, new[] { 3, 4, 5 }, 2);
                // Chapter 3 has story and talk 4; chapter 4 has story and talk 5, and its treasure
                // 4 sits behind talk 5's key.
                MiddleChapter(chapters[2], 3, new[] { 6, 7, 8 }, 3);
                MiddleChapter(chapters[3], 4, new[] { 9, 11, 10 }, 4, true);
                // chapter 5: story 6, the world reset (26), the story after it (101), then the together end (102),
                // the special battle (105) and the way into the inner world (103)
                var story6 = Unit(chapters[4], STORY, 6, 0, 0);
                // Chapter 5 starts with story 6 and a changer back to chapter 4 that has no
                // requirement.
                Connect(story6, "left", Unit(chapters[4], CHANGER, 4, -200, 0));
                Connect(story6, "up", Unit(chapters[4], STATUS_UP, 12, 0, 200, story6));
                var story26 = Unit(chapters[4], STORY, 26, 200, 0, story6);
                // A chain to the right: 6, 26, 101, 102, each needing the one before.
                var story101 = Unit(chapters[4], STORY, 101, 400, 0, story26);
                var story102 = Unit(chapters[4], STORY, 102, 600, 0, story101);
                Connect(story6, "right", story26); Connect(story26, "right", story101); Connect(story101, "right", story102);
                // Stories 105 (above) and 103 (right) both need story 102.
                Connect(story102, "up", Unit(chapters[4], STORY, 105, 600, 200, story102));
                Connect(story102, "right", Unit(chapters[4], STORY, 103, 800, 0, story102));
            },
            ["EndingScene"] = () =>
            {
                var m = Root<EndingSceneManager>();
                m.Link("endingListContainerPrefab", Prefab("Scene/EndingListContainer"));
                // Title fields are filled under endingTitleParent, and result fields under
                // endingResultDetailParent, which is returned for the rank rows below.
                Group(m, m.transform, "endingTitleParent", "endingNoText", "endingTitleText", "cursorObj");
                var result = Group(m, m.transform, "endingResultDetailParent", "resultEndingNoText", "playTimeText", "heartNumText", "wordNumText", "rankText", "resultDetailRankEffectObj");
                // Three rank texts, counts and layout groups, in index order 0 to 2 under the
                // result container.
                m.shotWordRankText.AddRange(Enumerable.Range(0, 3).Select(i => Child<TMPro.TextMeshProUGUI>(result, "shotWordRank" + i)));
                m.shotWordRankCountText.AddRange(Enumerable.Range(0, 3).Select(i => Child<UnityEngine.UI.Text>(result, "shotWordRankCount" + i)));
                m.shotWordRankLayoutGroup.AddRange(Enumerable.Range(0, 3).Select(i => Child<UnityEngine.UI.HorizontalLayoutGroup>(result, "shotWordRankLayout" + i)));
                var list = Child<RectTransform>(m, "endingListParent");
                m.Link("endingListParent", list.gameObject).Link("endingListParentRect", Child<RectTransform>(list, "endingList"));
                // Each label is both the button's object name and its text, so Program's Find
                // matches it by either.
                m.afterCommonButtonsConfigMenus.AddRange(new[] { "ENDING_BUTTON_TWITTER", "ENDING_BUTTON_STORE_PAGE", "ENDING_BUTTON_EXIT" }.Select(label => MenuButton(list, label, label)));
            },
            ["TalkScene"] = TalkScene,
            // test scenes
            ["TestSceneManager"] = () =>
            {
                var m = Root<TestSceneManager>();
                // Fill searches a fresh textsParentRect child for text1 and text2; the next line
                // links that same child by reading text1's parent.
                Deserializer.Fill(m, Child<RectTransform>(m, "textsParentRect").transform, "text1", "text2");
                m.Link("textsParentRect", m.text1.transform.parent);
                m.text1.text = "TEST";
                m.text2.text = "SCENE";
            },
            ["TestSceneManager2"] = () =>
            {
                var m = Root<TestSceneManager2>();
                // A one-item list holding a single ParticleSystem child.
                m.Link("particleObjList", new[] { Child<ParticleSystem>(m, "particle").gameObject });
                Deserializer.Fill(m, m.transform, "centerText", "doubleShotText");
                m.centerText.text = "CENTER";
                m.doubleShotText.text = "DOUBLE SHOT!";
            },
            ["TestSceneManager3"] = () => Root<TestSceneManager3>(),
            ["TestCoin"] = () => Root<TestCoin>().Link("target", Root<RectTransform>("Coin", typeof(Canvas))),
            ["TestShake"] = () => Root<TestShake>().Link("cameraTransform", roots.Single(r => r.name == "Main Camera").transform),
            ["TestShare"] = () => Root<TestShare>(),
            ["TestTMP"] = () =>
            {
                // The TMP text is created together with the TestTMP root, so GetComponent returns
                // it.
                var t = Root<TestTMP>(null, typeof(TMPro.TextMeshProUGUI));
                t.GetComponent<TMPro.TextMeshProUGUI>().rectTransform.sizeDelta = new Vector2(400, 60);
                t.GetComponent<TMPro.TextMeshProUGUI>().text = "あいうえおかきくけこ";
                // The canvas is added afterwards, so this root is scaled only if its Canvas is
                // present when ScaleCanvases runs; the UI camera is set as its worldCamera.
                t.Link("canvas", t.gameObject.AddComponent<Canvas>()).canvas.worldCamera = roots.Single(r => r.name == "UICamera").GetComponent<Camera>();
            },
            ["Test3DMotion"] = () => Root<Test3DMotion>(),
            ["TestInput"] = () => Root<TestInput>(),
            ["TestChapterResult"] = () => Root<TestChapterResult>().Link("effectPrefab1", Prefab("Scene/Effect")),
            ["InnerWorldScene"] = InnerWorldScene,
            ["ChapterResultScene"] = () =>
            {
                var m = Root<ChapterResultSceneManager>();
                // Three materials named mosaic0 to mosaic2, and three colours in red, green, blue
                // order.
                m.mosaicFontMaterials.AddRange(Enumerable.Range(0, 3).Select(i => new Material { name = "mosaic" + i }));
                m.brainTextColors.AddRange(new[] { Color.red, Color.green, Color.blue });
                // Each list gets two children, both named after the list, for example two
                // "brainLeftTexts". Program's Find reaches the second one as "brainLeftTexts#1".
                foreach (var list in new[] { "brainLeftTexts", "brainRightTexts", "brainOutLineTexts", "brainMiddleLineTexts" })
                    m.Link(list, Enumerable.Range(0, 2).Select(i => Child<TMPro.TextMeshProUGUI>(m, list)).ToList());
                // Eight answer texts named eightAnswerBody0 to eightAnswerBody7.
                m.Link("eightAnswerBodyTexts", Enumerable.Range(0, 8).Select(i => Child<TMPro.TextMeshProUGUI>(m, "eightAnswerBody" + i)).ToList());
                var before = Child<RectTransform>(m, "beforeContentObj");
                m.Link("beforeContentObj", before.gameObject);
                var seeResult = Child<RectTransform>(before, "seeResultButtonParentRect");
                m.Link("seeResultButtonParentRect", seeResult);
                // Lives under seeResultButtonParentRect inside beforeContentObj, and shows
                // CHAPTER_RESULT_SEE_RESULT.
                m.Link("beforeProgressButtonConfigMenu", MenuButton(seeResult, "beforeProgressButton", "CHAPTER_RESULT_SEE_RESULT"));
                var buttons = Child<RectTransform>(m, "afterCommonButtonsParentRect");
                m.Link("afterCommonButtonsParentRect", buttons);
                // Share first, then Next, in the after-result list.
                m.afterCommonButtonsConfigMenus.AddRange(new[] { "CHAPTER_RESULT_SHARE", "CHAPTER_RESULT_NEXT" }.Select(label => MenuButton(buttons, label, label)));
                m.Link("afterEffectPrefab", Prefab("Scene/Effect"));
                foreach (var text in new[] { "clearChapterPreTitleText", "clearChapterTitleText", "clearText", "clearChapterDescText" })
                    m.Link(text, Child<UnityEngine.UI.Text>(before, text));
                // Texts, rects and the loading object are all created under beforeContentObj.
                foreach (var rect in new[] { "lineImageRect", "loadingDoneObjRect" })
                    m.Link(rect, Child<RectTransform>(before, rect));
                m.Link("loadingObj", Child<RectTransform>(before, "loadingObj").gameObject);
                var words = Root<ChapterResultSceneBgWordManager>().Link("bgTextObjPrefab", Prefab("Scene/TitleBgTextObj"));
                // The background word manager is given the main camera's transform.
                words.Link("cameraTransform", roots.Single(r => r.name == "Main Camera").transform);
            },
            ["StoryScene"] = () =>
            {
                var m = Root<StoryManager>();
                m.Link("storyPcObjPrefab", Prefab("Scene/StoryPcObj")).Link("storyLetterObjPrefab", Prefab("Scene/StoryLetterObj"));
                m.Link("storyMailObjPrefab", Prefab("Scene/StoryMailObj")).Link("storyCharacterThinkObjPrefab", Prefab("Scene/StoryCharacterThinkObj"));
                m.Link("storyCutInText", Child<StoryCutInText>(m));
                // The cut-in text's materials list gets a single material named cutin_mosaic.
                m.storyCutInText.cutinMosaicFontMaterials.Add(new Material { name = "cutin_mosaic" });
            },
            ["TitleScene"] = () =>
            {
                var buttons = Enumerable.Range(0, 3).Select(i =>
                {
                    // Three root buttons named TitleSelectPanelButton0 to 2, each with its own
                    // MouseEventDetection and a TMP text child.
                    var b = Root<TitleSelectPanelButton>("TitleSelectPanelButton" + i, typeof(MouseEventDetection));
                    return b.Link("mouseEventDetection", b.GetComponent<MouseEventDetection>()).Link("text", Child<TMPro.TextMeshProUGUI>(b, "text"));
                }).ToList();
                // The start button text is button 0's text, so it is the same object as the first
                // panel's label.
                Root<TitleSceneManager>().Link("titleSelectPanelButtonList", buttons).Link("startButtonText", buttons[0].text);
                Root<TitleBgTextManager>().Link("bgTextObjPrefab", Prefab("Scene/TitleBgTextObj"));
            },
        };

        /// <summary>
        /// Keyed by the path given to Resources.Load; BuildPrefab renames each returned root to the
        /// path's last segment.
        /// </summary>
        static readonly Dictionary<string, Func<GameObject>> PrefabTable = new Dictionary<string, Func<GameObject>>
        {
            ["Prefab/common/CommonResourceGetter"] = () =>
            {
                var c = Root<CommonResourceGetter>();
                // Three materials, mosaic0 to mosaic2.
                c.mosaicFontMaterials.AddRange(Enumerable.Range(0, 3).Select(i => new Material { name = "mosaic" + i }));
                return c.gameObject;
            },
            ["Prefab/common/InControlManager"] = () => Root<InControl.InControlManager>().gameObject,
            ["Prefab/ui/FadeCanvas"] = () => Child<UnityEngine.UI.Image>(Root<Canvas>(), "Image").transform.parent.gameObject,
            ["Scene/TitleBgTextObj"] = () => Root<TitleBgTextObj>().gameObject,
            ["Scene/EndingListContainer"] = () =>
            {
                var c = Root<EndingListContainer>();
                c.checkedTextColor = Color.white;
                // Unchecked entries use mid grey (0.5 in each channel); checked entries use white.
                c.notCheckedTextColor = new Color(0.5f, 0.5f, 0.5f);
                return c.gameObject;
            },
            ["Scene/Effect"] = () => Root<ParticleSystem>("Effect", typeof(ParticleAutoDestroyer)).gameObject,
            ["Scene/TalkArrowObj"] = () => Self(Root<TalkArrowObj>()).gameObject,
            ["Scene/TalkHeadShotEffect"] = () => Root<TalkHeadShotEffect>().gameObject,
            ["Scene/TalkTextObj"] = () => TextObj<TalkTextObj>(),
            ["Prefab/talk_damage_obj/damage_ball"] = () =>
            {
                // Self links the rect, Spin adds the turning tween on the ball itself, and the
                // Image added at creation becomes selfImage.
                var d = Spin(Self(Root<TalkDamageObj>(null, typeof(UnityEngine.UI.Image))));
                return d.Link("selfImage", d.GetComponent<UnityEngine.UI.Image>()).gameObject;
            },
            ["Scene/InnerWorldNpcTalkTextObj"] = () => TextObj<InnerWorldNpcTalkTextObj>(),
            ["Scene/InnerWorldCharacterTextObj"] = () => TextObj<InnerWorldCharacterTextObj>(),
            ["Scene/InnerWorldCodeTextObj"] = () =>
            {
                // Built like TextObj, but with a UnityEngine.UI.Text child instead of TMP, and no
                // text size set.
                var t = Self(Root<InnerWorldCodeTextObj>());
                var child = Child<RectTransform>(t, "child");
                return t.Link("childRectTransform", child).Link("text", Child<UnityEngine.UI.Text>(child, "text")).gameObject;
            },
            ["Scene/InnerWorldNpcTalkArrowObj"] = () => Self(Root<InnerWorldNpcTalkArrowObj>()).gameObject,
            ["Scene/InnerWorldPromptTextObj"] = () => Root<InnerWorldPromptTextObj>().gameObject,
            ["Scene/InnerWorldTalkBgTextObj"] = () => Root<InnerWorldTalkBgTextObj>().gameObject,
            ["Scene/StorySelectPanel"] = () =>
            {
                var p = Root<StorySelectPanel>();
                var baseObj = Child<RectTransform>(p, "baseObj");
                // The button container carries a VerticalLayoutGroup, so buttons stack 20 units
                // apart.
                p.Link("baseObj", baseObj.gameObject).Link("buttonContainerRect", Child<RectTransform>(baseObj, "buttonContainer", typeof(UnityEngine.UI.VerticalLayoutGroup)));
                p.buttonContainerRect.GetComponent<UnityEngine.UI.VerticalLayoutGroup>().spacing = 20;
                return p.Link("buttonPrefab", Prefab("Scene/StorySelectPanelButton")).gameObject;
            },
            ["Scene/StorySelectPanelButton"] = () =>
            {
                var b = Self(Mouse(Root<StorySelectPanelButton>()));
                // Each button is 400 by 80, and its text is 400 by 60.
                b.selfRectTransform.sizeDelta = new Vector2(400, 80);
                b.Link("text", Child<TMPro.TextMeshProUGUI>(b, "text")).text.rectTransform.sizeDelta = new Vector2(400, 60);
                return b.gameObject;
            },
            ["Scene/TalkKeyLockObj"] = () => Self(Root<TalkKeyLockObj>()).gameObject,
            ["Scene/TalkCoinObj"] = () => Spin(Self(Root<TalkCoinObj>(null, typeof(Rigidbody2D)))).gameObject,
            ["Scene/TalkCoinGetTextObj"] = () => Self(Root<TalkCoinGetTextObj>()).gameObject,
            ["Scene/TalkReultHistoryTextContainer"] = () => Root<TalkReultHistoryTextContainer>().gameObject,
            ["Prefab/ui/TalkPauseCanvas"] = () => MenuCanvas<TalkPauseCanvas>().gameObject,
            ["Scene/HeartMoveObj"] = () => Self(Root<HeartMoveObj>()).gameObject,
            ["Scene/CoinMoveObj"] = () => Self(Root<CoinMoveObj>()).gameObject,
            ["Scene/StageSelectOwnPlayerStatusObj"] = () => Mouse(Root<StageSelectOwnPlayerStatusObj>()).gameObject,
            ["Prefab/ui/PlayerStatusPurchaseDialog"] = () =>
            {
                var d = Ui<PlayerStatusPurchaseDialog>();
                var buttons = Child<RectTransform>(d, "buttonContainer");
                // The Yes and No buttons sit under buttonContainer, not directly under the canvas.
                return d.Link("buttonContainer", buttons.gameObject).Link("dialogButtons", new[] { DialogButton(buttons, "Yes"), DialogButton(buttons, "No") }).gameObject;
            },
            ["Scene/StoryPcObj"] = () =>
            {
                var pc = Root<StoryPcObj>();
                // Six line texts, line0 to line5, in order.
                pc.lineTextList.AddRange(Enumerable.Range(0, 6).Select(i => Child<UnityEngine.UI.Text>(pc, "line" + i)));
                return pc.gameObject;
            },
            ["Scene/StoryLetterObj"] = () => Root<StoryLetterObj>().gameObject,
            ["Scene/StoryMailObj"] = () =>
            {
                var mail = Root<StoryMailObj>();
                return mail.Link("contents", new[] { Child<UnityEngine.UI.Text>(mail, "mailText") }).gameObject;
            },
            ["Scene/StoryCharacterThinkObj"] = () =>
            {
                var think = Root<StoryCharacterThinkObj>();
                // Three character images, chara0 to chara2.
                return think.Link("charaImages", Enumerable.Range(0, 3).Select(i => Child<UnityEngine.UI.Image>(think, "chara" + i))).gameObject;
            },
            ["Prefab/ui/LetterInputDialog"] = () =>
            {
                var d = Ui<LetterInputDialog>();
                Child<RectTransform>(Child<RectTransform>(d, "base_Image"), "name_base");
                var nameBase = Child<RectTransform>(d, "nameBase");
                // The name text sits under nameBase, and both are linked.
                d.Link("nameBaseRect", nameBase).Link("nameText", Child<UnityEngine.UI.Text>(nameBase, "nameText"));
                d.Link("spButtonTextList", Enumerable.Range(0, 2).Select(i => Child<UnityEngine.UI.Text>(d, "spButtonText" + i)).ToList());
                // The rect list is taken from the two text objects, so each rect and its text are
                // the same object.
                d.Link("spButtonRectList", d.spButtonTextList.Select(t => t.rectTransform).ToList());
                foreach (var button in new[] { "decideButton", "deleteButton" })
                {
                    var detection = Child<MouseEventDetection>(d, button, typeof(UnityEngine.UI.Image));
                    // Each button is one child that carries both the Image and the
                    // MouseEventDetection; its rect and detection fields both point at that child.
                    d.Link(button + "Rect", detection.transform).Link(button + "MouseEventDetection", detection);
                }
                d.Link("bgImageMouseEventDetection", Child<MouseEventDetection>(d, "bgImage", typeof(UnityEngine.UI.Image)));
                var overlay = Child<LetterInputOverlayDialog>(d);
                var buttonParent = Child<RectTransform>(overlay, "buttonParent");
                overlay.Link("buttonParent", buttonParent.gameObject).Link("dialogButtons", new[] { DialogButton(buttonParent, "Yes"), DialogButton(buttonParent, "No") });
                var bg = Child<UnityEngine.UI.Image>(overlay, "bgImage");
                overlay.Link("bgImage", bg).Link("bodyText", Child<UnityEngine.UI.Text>(bg, "bodyText"));
                // Runs after the Yes and No buttons are made and linked, moving them under
                // bgImage; false keeps their local values.
                buttonParent.SetParent(bg.transform, false);
                d.Link("letterInputOverlayDialog", overlay).Link("letterInputSpecialAnimation", Child<LetterInputSpecialAnimation>(d));
                return d.gameObject;
            },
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
                // Each arrow is a MouseEventDetection object with an Image; the two image fields
                // below are read back from those same objects.
                m.Link("leftArrowMouseEventDetection", Child<MouseEventDetection>(node, "leftArrow", typeof(UnityEngine.UI.Image)));
                m.Link("rightArrowMouseEventDetection", Child<MouseEventDetection>(node, "rightArrow", typeof(UnityEngine.UI.Image)));
                m.Link("leftArrowImage", m.leftArrowMouseEventDetection.GetComponent<UnityEngine.UI.Image>());
                m.Link("rightArrowImage", m.rightArrowMouseEventDetection.GetComponent<UnityEngine.UI.Image>());
                // selfRect points to the menu's own transform.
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
                // Close menu first, then a credit text reading "CREDIT", then a 3000-tall scroll
                // view.
                c.Link("creditText", Child<UnityEngine.UI.Text>(c, "creditText")).creditText.text = "CREDIT";
                return c.Link("scrollRect", Scroll(c, 3000)).gameObject;
            },
            ["Prefab/ui/ConfigMosaicCanvas"] = () =>
            {
                // Uses the special button field names instead of the defaults, and needs
                // ConfigMosaicCanvas to declare bgObj, since the next lines read c.bgObj.
                var c = MenuCanvas<ConfigMosaicCanvas>("specialButtonContentNode", "specialButtonsCursorRect");
                c.Link("mosaicMenuObjPrefab", Prefab("Scene/ConfigMosaicMenu"));
                // The mosaic menu list scrolls inside bgObj, with its cursor rect placed in the
                // scroll content.
                var scroll = Scroll(c.bgObj.transform, 800);
                c.Link("scrollRect", scroll).Link("mosaicMenuContentNode", scroll.content);
                c.Link("mosaicMenuCursorRect", Child<RectTransform>(scroll.content, "mosaicMenuCursorRect"));
                // Three mosaic materials, mosaic0 to mosaic2, the same naming as in
                // CommonResourceGetter.
                c.mosaicFontMaterials.AddRange(Enumerable.Range(0, 3).Select(i => new Material { name = "mosaic" + i }));
                return c.gameObject;
            },
            ["Scene/ConfigMosaicMenu"] = () =>
            {
                var m = Mouse(Root<ConfigMosaicMenu>());
                // selfRect points to the menu item's own transform.
                return m.Link("selfRect", m.transform).gameObject;
            },
        };
    }
}
