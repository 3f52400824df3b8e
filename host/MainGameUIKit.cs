// MainGame setup, part: UI — the builder kit. UI objects get a RectTransform; Wire(root) does what the
// inspector would hold for every UI script under root: each null serialized field gets a child
// (engine types), a shared scene part (a UI type placed with Part<T>), a nested part (other UI types),
// or a prefab from the srcs table ("Type.field"); arrays get children (Counts); popups start hidden.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static SceneKit;

public static partial class Scenes
{
    /// <summary>
    /// DeclaredOnly pairs with the base-type walk in AutoFill, so each class level contributes only
    /// its own fields. NonPublic lets private [SerializeField] fields of base classes be reached
    /// too.
    /// </summary>
    const BindingFlags UIFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    /// <summary>Scene parts of a UI type, by type; a type placed twice is left out (null).</summary>
    static readonly Dictionary<Type, Component> uiParts = new Dictionary<Type, Component>();
    /// <summary>Prefab fields, keyed "Type.field".</summary>
    static readonly Dictionary<string, GameObject> srcs = new Dictionary<string, GameObject>();
    /// <summary>Array lengths by field name (others: 2).</summary>
    static readonly Dictionary<string, int> counts = new Dictionary<string, int>
    {
        ["panelCanvsGroups"] = 4, ["tabButtons"] = 4, ["buttons"] = 4, ["dotImages"] = 4, ["inImages"] = 4,
        ["notificationObjs"] = 4, ["buttonList"] = 5, ["signObjs"] = 4, ["canvasGroups"] = 4, ["abilityTexts"] = 4,
        ["gridSlots"] = 7, ["slots"] = 4, ["auraParticles"] = 4, ["bottomParticles"] = 4, ["shiningParticles"] = 4,
        ["buttonSubShipLimitCountTextObj"] = 3, ["buttonTextRectTransform"] = 3, ["buttonRectTransform"] = 3,
        ["buttonCanvasGroups"] = 3, ["formationCanvasGroups"] = 3, ["abilityTransform"] = 3,
        ["abilityGridTransform"] = 3, ["abilityPointTransform"] = 3, ["tabButtonRects"] = 3, ["tabButtonImages"] = 3,
        ["nameText"] = 1, ["goldX5"] = 1, ["blackboxX5"] = 1, ["blackboxData"] = 1, ["goldboxData"] = 1,
    };
    /// <summary>Fields left empty: the code tests them for null to pick a branch.</summary>
    static readonly HashSet<string> emptyFields = new HashSet<string> { "gradeBG", "helper", "targetScalePivot", "myContents" };

    /// <summary>Engine components a UI script looks up on its own object.</summary>
    static readonly Dictionary<Type, Type[]> companions = new Dictionary<Type, Type[]>
    {
        [typeof(Translator)] = new[] { typeof(Text) }, [typeof(UI_Tips)] = new[] { typeof(Text) },
        [typeof(MoneyText)] = new[] { typeof(Text) }, [typeof(LevelText)] = new[] { typeof(Text) },
        [typeof(ResurrectionText)] = new[] { typeof(Text) }, [typeof(LimitSubShipCountText)] = new[] { typeof(Text) },
        [typeof(UI_CrewSlot)] = new[] { typeof(Image), typeof(Button) }, [typeof(UI_InvenShipSlot)] = new[] { typeof(Image), typeof(Button) },
        [typeof(UI_ShipUpgrade)] = new[] { typeof(Image), typeof(Button) }, [typeof(UI_InvenShipSlotOutline)] = new[] { typeof(Image) },
        [typeof(SkillMeteor)] = new[] { typeof(Image), typeof(Button), typeof(CanvasGroup) },
        [typeof(SkillSpark)] = new[] { typeof(Image), typeof(Button), typeof(CanvasGroup) },
        [typeof(SkillWindblast)] = new[] { typeof(Image), typeof(Button), typeof(CanvasGroup) },
        [typeof(HealSpeech)] = new[] { typeof(CanvasGroup) }, [typeof(UI_GateEnemyStatus)] = new[] { typeof(CanvasGroup) },
        [typeof(HpBarManager)] = new[] { typeof(CanvasGroup) }, [typeof(FishingIconManager)] = new[] { typeof(CanvasGroup) },
        [typeof(FishingIcon)] = new[] { typeof(CanvasGroup), typeof(Image) }, [typeof(UI_DamageCanvas)] = new[] { typeof(CanvasGroup) },
        [typeof(UI_ItemBox)] = new[] { typeof(Animator) }, [typeof(CardGotchaAnim)] = new[] { typeof(Animator) },
        [typeof(ParticleUnscaledTime)] = new[] { typeof(ParticleSystem) }, [typeof(UI_MainMenu)] = new[] { typeof(GridLayoutGroup) },
        [typeof(UI_WorldMapIsland)] = new[] { typeof(Image) }, [typeof(UI_WorldMapSameScale)] = new[] { typeof(Image) },
        [typeof(UI_DownMenuDrag)] = new[] { typeof(Image) }, [typeof(TouchPanel)] = new[] { typeof(Image) },
    };

    /// <summary>
    /// Separates the game's own scripts, which live in PlayerInfo's assembly, from engine and
    /// library components. Wire fills only the former, and MakeValue builds only engine types
    /// through AddEngine.
    /// </summary>
    static bool IsGame(Type t) { return t.Assembly == typeof(PlayerInfo).Assembly; }

    /// <summary>A UI object: a child of parent with a RectTransform.</summary>
    static GameObject U(GameObject parent, string name, bool active = true)
    {
        var go = new GameObject(name);
        go.AddComponent<RectTransform>();
        // worldPositionStays is false, so the new object keeps its default local position,
        // rotation and scale under the parent.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        // Deactivated only after parenting, so the object is built in place and then hidden.
        if (!active) go.SetActive(false);
        return go;
    }

    /// <summary>Adds a component with the engine parts it looks up on its own object.</summary>
    static Component AddUI(GameObject go, Type t)
    {
        // Companions are added before the script itself because Unity runs Awake inside
        // AddComponent on an active object. A script that looks them up there would otherwise find
        // nothing. Companions that already exist are not added again.
        if (companions.TryGetValue(t, out var needs))
            foreach (var n in needs) if (go.GetComponent(n) == null) AddEngine(go, n, "");
        // If the object already has this script, the existing one is returned, so calling AddUI
        // twice adds nothing.
        return go.GetComponent(t) ?? go.AddComponent(t);
    }

    static Component AddEngine(GameObject go, Type t, string field)
    {
        // Abstract graphic fields are chosen by name. For example, "titleText" gets a Text and
        // "iconGraphic" gets an Image. AddUI passes an empty name, which always yields an Image.
        if (t == typeof(Graphic) || t == typeof(MaskableGraphic)) t = field.Contains("Text") ? typeof(Text) : typeof(Image);
        if (t == typeof(Selectable)) t = typeof(Button);
        var c = go.AddComponent(t);
        // Every Selectable gets a target graphic, reusing an Image already on the object or adding
        // one.
        if (c is Selectable s) s.targetGraphic = go.GetComponent<Image>() ?? go.AddComponent<Image>();
        // Each particle system built here also gets ParticleUnscaledTime.
        if (c is ParticleSystem) go.AddComponent<ParticleUnscaledTime>();
        return c;
    }

    /// <summary>A scene part of a UI type (fields of that type elsewhere get it).</summary>
    static T Part<T>(GameObject parent, string name, bool active = true) where T : Component
    {
        var c = (T)AddUI(U(parent, name, active), typeof(T));
        // The first placement of a type stores the component. A second placement stores null, and
        // that type stays null for the rest of the run. MakeValue then ignores the entry and
        // builds a nested part instead.
        uiParts[typeof(T)] = uiParts.ContainsKey(typeof(T)) ? null : c;
        return c;
    }

    /// <summary>A popup: hidden at the start, closed through its PopupAction.</summary>
    static T Popup<T>(GameObject parent, string name) where T : Component
    {
        // Part is created inactive. MakePopup then adds the popup pieces and leaves it inactive.
        var c = Part<T>(parent, name, false);
        MakePopup(c.gameObject);
        return c;
    }

    static void MakePopup(GameObject go)
    {
        // The existence check avoids a second CanvasGroup, for example when a companion list
        // already added one. PopupAction is added regardless.
        if (go.GetComponent<CanvasGroup>() == null) go.AddComponent<CanvasGroup>();
        go.AddComponent<PopupAction>();
        go.SetActive(false);
    }

    /// <summary>A fixed label whose words come from the Localization sheet.</summary>
    static Text Label(GameObject parent, string name, string wordId)
    {
        var go = U(parent, name);
        // The Text goes in first, so it is already on the object when the Translator is added.
        go.AddComponent<Text>();
        go.AddComponent<Translator>().wordId = wordId;
        return go.GetComponent<Text>();
    }

    static Button Btn(GameObject parent, string name, string wordId = null)
    {
        // The button's own name is passed as the field name. Its target graphic is the Image that
        // AddEngine adds.
        var b = (Button)AddEngine(U(parent, name), typeof(Button), name);
        if (wordId != null) Label(b.gameObject, "Label", wordId);
        return b;
    }

    /// <summary>
    /// Builds child names from field names. For example, "myTitleText" becomes "Title", "mapObj"
    /// becomes "Map", and "goldTexts" becomes "Gold". The value "myText" is mapped to "Value"
    /// directly.
    /// </summary>
    static string Pretty(string field)
    {
        if (field == "myText") return "Value";
        // "my" is stripped only when an uppercase letter follows it. A field that is just "my"
        // plus one letter keeps its name.
        string s = field.Length > 2 && field.StartsWith("my") && char.IsUpper(field[2]) ? field.Substring(2) : field;
        // Only the first matching suffix is removed, and "Texts" is tried before "Text". A suffix
        // equal to the whole name is kept, so "Text" stays "Text".
        foreach (var end in new[] { "Texts", "Text", "Obj", "Trans" })
            if (s.Length > end.Length && s.EndsWith(end)) { s = s.Substring(0, s.Length - end.Length); break; }
        return char.ToUpperInvariant(s[0]) + s.Substring(1);
    }

    static bool IsSerializedField(FieldInfo f)
    {
        // A field counts as serialized when it is an instance field, not [NonSerialized] and not
        // [HideInInspector], and is either public or [SerializeField].
        return !f.IsStatic && !f.IsNotSerialized && f.GetCustomAttribute<HideInInspector>() == null
            && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null);
    }

    /// <summary>Fills every UI script under root (inactive ones too), as the scene file would.</summary>
    static void Wire(GameObject root)
    {
        // The true argument includes inactive objects, so hidden popups are filled as well.
        foreach (var c in root.GetComponentsInChildren<MonoBehaviour>(true))
            if (IsGame(c.GetType())) AutoFill(c, 0);
    }

    static void AutoFill(object c, int depth)
    {
        // Plain objects have no owner. For them MakeValue can still produce curves and events, but
        // nothing that needs a GameObject.
        var owner = c is Component comp ? comp.gameObject : null;
        // Walks from the concrete type up to, but not including, MonoBehaviour. The class level
        // that declares each field is passed on as the srcs key prefix.
        for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            foreach (var f in t.GetFields(UIFields))
            {
                // Names in emptyFields are skipped on every type, not just one class.
                if (!IsSerializedField(f) || emptyFields.Contains(f.Name)) continue;
                object v = f.GetValue(c);
                Type ft = f.FieldType;
                if (ft.IsArray)
                {
                    // Arrays that already have elements are kept. Only null or zero-length arrays
                    // are rebuilt.
                    if (v == null || ((Array)v).Length == 0)
                    {
                        var made = MakeArray(owner, ft.GetElementType(), f.Name, depth);
                        // A null result leaves the field as it was.
                        if (made != null) f.SetValue(c, made);
                    }
                }
                else if (v == null || (v is UnityEngine.Object o && o == null))
                {
                    // This branch is reached for real nulls and for Unity objects that compare
                    // equal to null through the engine's overloaded ==.
                    object made = MakeValue(owner, t, ft, f.Name, depth);
                    if (made != null) f.SetValue(c, made);
                }
            }
    }

    static Array MakeArray(GameObject owner, Type et, string field, int depth)
    {
        // StoreBoxData is the one plain-class element type. Each of its entries is built field by
        // field.
        bool plain = et == typeof(StoreBoxData);
        // No array is made without an owner, for non-Unity element types, or for abstract game
        // types. Because && binds tighter, abstract engine types such as Graphic still pass.
        if (!plain && (owner == null || !typeof(UnityEngine.Object).IsAssignableFrom(et) || et.IsAbstract && IsGame(et))) return null;
        // For example, "gridSlots" gives 7 elements, and a field name not in the table gives 2.
        int n = counts.TryGetValue(field, out var k) ? k : 2;
        var arr = Array.CreateInstance(et, n);
        for (int i = 0; i < n; i++)
        {
            if (plain)
            {
                var item = Activator.CreateInstance(et);
                var holder = U(owner, Pretty(field) + i);
                // Each public field of the element gets its own child holding an engine component
                // of that field's type. For example, "blackboxData" with count 1 yields a holder
                // "BlackboxData0" with one child per field.
                foreach (var f in et.GetFields()) f.SetValue(item, AddEngine(U(holder, Pretty(f.Name)), f.FieldType, f.Name));
                arr.SetValue(item, i);
            }
            else arr.SetValue(MakeValue(owner, null, et, field + i, depth), i);
        }
        return arr;
    }

    /// <summary>
    /// declaring is null for array elements, which are named field+index, such as "buttons0". Array
    /// elements therefore never take a prefab from srcs.
    /// </summary>
    static object MakeValue(GameObject owner, Type declaring, Type ft, string field, int depth)
    {
        // The curve runs from (0,0) to (1,1.01).
        if (ft == typeof(AnimationCurve)) return new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1.01f));
        // UnityEvents are created even without an owner, so listeners can be added later.
        if (typeof(UnityEventBase).IsAssignableFrom(ft)) return Activator.CreateInstance(ft);
        if (owner == null) return null;
        if (ft == typeof(GameObject))
        {
            // The key is the declaring class plus the field name. For example,
            // "UI_WorldMap.dockObjectSrc" returns the shared Dock prefab instead of a new child.
            if (declaring != null && srcs.TryGetValue(declaring.Name + "." + field, out var src)) return src;
            var go = U(owner, Pretty(field));
            // "opup" matches both "Popup" and "popup", and names ending in "Pop" also count. These
            // children start hidden like popups.
            if (field.Contains("opup") || field.EndsWith("Pop")) MakePopup(go);
            return go;
        }
        if (ft == typeof(Transform) || ft == typeof(RectTransform)) return U(owner, Pretty(field)).transform;
        if (typeof(Component).IsAssignableFrom(ft))
        {
            if (!IsGame(ft)) return AddEngine(U(owner, Pretty(field)), ft, field);
            // A type placed exactly once with Part<T> is shared by every field of that type.
            if (uiParts.TryGetValue(ft, out var part) && part != null) return part;
            // Game types outside this allow-list, abstract ones, and anything past depth 6 return
            // null, so the field stays null.
            if (ft.IsAbstract || depth > 6 || !(ft.Name.StartsWith("UI_") || ft == typeof(IslandRewardGrid)
                || ft == typeof(ParticleUnscaledTime) || ft == typeof(HealSpeech))) return null;
            var made = AddUI(U(owner, Pretty(field)), ft);
            if (ft.Name.EndsWith("Popup")) MakePopup(made.gameObject);
            // Nested parts are filled recursively. Each level adds one to depth, which bounds the
            // chain at the depth-6 check.
            AutoFill(made, depth + 1);
            return made;
        }
        if (typeof(UnityEngine.Object).IsAssignableFrom(ft) && !ft.IsAbstract)
        {
            // Other concrete Unity objects, such as assets, are created through a possibly
            // non-public constructor and named after the field.
            var asset = (UnityEngine.Object)Activator.CreateInstance(ft, true);
            asset.name = field;
            return asset;
        }
        return null;
    }

    /// <summary>A prefab (an engine asset) with one UI script, filled like a scene part.</summary>
    static GameObject UIPrefab<T>(string name, Action<T> setup = null) where T : Component
    {
        var root = EngineLoop.NewPrefab(name);
        root.AddComponent<RectTransform>();
        var c = (T)AddUI(root, typeof(T));
        // Setup runs before AutoFill, so anything it fills is no longer null and AutoFill does not
        // replace it.
        setup?.Invoke(c);
        AutoFill(c, 0);
        return root;
    }

    static GameObject ImagePrefab(string name)
    {
        var root = EngineLoop.NewPrefab(name);
        root.AddComponent<RectTransform>();
        root.AddComponent<Image>();
        return root;
    }

    /// <summary>The prefabs the UI scripts instantiate (slots, icons, HP bars, reward and damage canvases).</summary>
    static void UIPrefabs()
    {
        // Both tables start empty on every rebuild, so no prefab or part from an earlier build is
        // reused.
        srcs.Clear();
        uiParts.Clear();
        // Chained assignment makes one CrewSlot prefab serve all four keys.
        srcs["UI_CrewSelectSlotManager.slotSrc"] = srcs["UI_CrewSelectSlotManager.equippedSlot"] = srcs["UI_CrewSlotManager.slotSrc"] =
            srcs["UI_SkillCrewSlot.crewSlotSrc"] = UIPrefab<UI_CrewSlot>("CrewSlot");
        // Each row's Text sits under its own holder; for "buffNameValueText" these are
        // "BuffNameValueRow" and "BuffNameValue".
        srcs["UI_CrewSlotManager.skillSlotSrc"] = UIPrefab<UI_SkillCrewSlot>("SkillCrewSlot", s =>
        {
            // Two stat rows that the slot hides for skills without a buff.
            foreach (var row in new[] { "buffNameValueText", "durationTimeText" })
                Set(s, row, U(U(s.gameObject, Pretty(row) + "Row"), Pretty(row)).AddComponent<Text>());
        });
        srcs["UI_CrewSellAskPopup.cardSrc"] = srcs["UI_InvenCrewSlotManager.crewSlotSrc"] =
            srcs["UI_ShipInfoPopup.equippedCrewObjSrc"] = UIPrefab<UI_InvenCrewSlot>("InvenCrewSlot");
        srcs["UI_ShipInfoPopup.crewSlotSrc"] = UIPrefab<UI_ShipSelectCrewSlot>("ShipSelectCrewSlot");
        srcs["UI_ShipInfoPopup.blankCrewSlotObjSrc"] = UIPrefab<UI_ShipSelectBlank>("BlankCrewSlot");
        srcs["UI_ShipSlotManager.slotSrc"] = UIPrefab<UI_ShipSlot>("ShipSlot");
        srcs["UI_InvenShipSlotManager.slotSrc"] = UIPrefab<UI_InvenShipSlot>("InvenShipSlot");
        srcs["UI_ShipUpgradeSlotManager.slotSrc"] = UIPrefab<UI_ShipUpgradeSlot>("ShipUpgradeSlot");
        srcs["UI_SpawnShipListManager.shipSrc"] = srcs["UI_GeneratorSlotManager.slotSrc"] = UIPrefab<UI_GeneratorSlot>("GeneratorSlot");
        srcs["UI_FlagPopup.flagSlotSrc"] = UIPrefab<UI_FlagSlot>("FlagSlot");
        srcs["UI_LanguageChange.listSrc"] = UIPrefab<UI_LanguageSlot>("LanguageSlot");
        // Two separate UI_ItemSlot prefabs, one for money and one for crew cards, each shared by
        // several keys below.
        var money = UIPrefab<UI_ItemSlot>("MoneySlot");
        var card = UIPrefab<UI_ItemSlot>("CrewCardSlot");
        srcs["UI_ItemBoxPopup.moneySrc"] = srcs["IslandRewardGrid.moneySrc"] = money;
        srcs["UI_ItemBoxPopup.crewSrc"] = srcs["IslandRewardGrid.cardSrc"] = srcs["IslandRewardGrid.crewCardSrc"] = card;
        // Image prefabs carry no UI script, only a RectTransform and an Image.
        srcs["UI_ItemBoxPopup.goldSrc"] = ImagePrefab("FlyingGold");
        srcs["UI_ItemBoxPopup.diaSrc"] = ImagePrefab("FlyingDiamond");
        srcs["UI_ItemBox.blackObjectSrc"] = ImagePrefab("BoxShard");
        srcs["UI_InvenCrewSlot.skillSrc"] = srcs["UI_ShipSelectCrewSlot.skillSrc"] = ImagePrefab("CrewSkillIcon");
        srcs["UI_ShipInfoPopup.statusObjSrc"] = ImagePrefab("ShipStatus");

        // World map icons.
        srcs["UI_WorldMap.mapObjectSrc"] = UIPrefab<UI_WorldMapIsland>("MapObject", m =>
        {
            // The button starts inactive and is stored under both field names.
            var button = Btn(m.gameObject, "Button");
            button.gameObject.SetActive(false);
            Set(m, "myButton", button);
            m.myBtn = button;
        });
        srcs["UI_WorldMap.dockObjectSrc"] = ImagePrefab("Dock");
        srcs["UI_WorldMap.destinationIconSrc"] = ImagePrefab("Destination");
        // Names come from Pretty plus removing "Src". For example, "bossClearSrc" becomes
        // "BossClear".
        foreach (var icon in new[] { "playerPositionObjectSrc", "patrolPositionObjectSrc", "bossClearSrc", "playerDeadPositionSrc" })
            srcs["UI_WorldMap." + icon] = UIPrefab<UI_WorldMapSameScale>(Pretty(icon).Replace("Src", ""));
        // Unlike the icons above, the boss marker keeps its Image on the root and puts
        // UI_WorldMapSameScale on an "Icon" child.
        var boss = ImagePrefab("BossPosition");
        AddUI(U(boss, "Icon"), typeof(UI_WorldMapSameScale));
        srcs["UI_WorldMap.bossPositionObjectSrc"] = boss;
        // The setup adds UI_WorldMapSameScale, with its Image companion, beside UI_PatrolCooltime
        // on the same root.
        srcs["UI_WorldMap.patrolPositionCoolTimeObjectSrc"] = UIPrefab<UI_PatrolCooltime>("PatrolCoolTime",
            p => AddUI(p.gameObject, typeof(UI_WorldMapSameScale)));

        // Canvases that follow ships and pickups.
        srcs["HpBarManager.barBigSrc"] = UIPrefab<HpBar>("HpBarBig");
        srcs["HpBarManager.barSmallSrc"] = UIPrefab<HpBar>("HpBarSmall");
        srcs["FishingIconManager.fishIconSrc"] = UIPrefab<FishingIcon>("FishingIcon");
        srcs["RewardCanvas.rewardSrc"] = UIPrefab<RewardSlot>("RewardSlot");
        // The reward canvas gets a world-space Canvas during setup.
        srcs["UI_Manager.rewardCanvasSrc"] = UIPrefab<RewardCanvas>("RewardCanvas", c => c.gameObject.AddComponent<Canvas>().renderMode = RenderMode.WorldSpace);
        // "damageNormalSrc" gives a prefab named "DamageNormal". Each damage canvas gets an
        // "Amount" child with a Text.
        foreach (var dmg in new[] { "damageNormalSrc", "damageHitSrc", "damageCriticalSrc" })
            srcs["UI_Manager." + dmg] = UIPrefab<UI_DamageCanvas>(Pretty(dmg).Replace("Src", ""), d => U(d.gameObject, "Amount").AddComponent<Text>());
        // Built and registered only when no prefab is found at that Resources path.
        if (Resources.Load<GameObject>("Prefabs/FireRangeCanvas") == null)
            EngineLoop.RegisterPrefab("Prefabs/FireRangeCanvas", UIPrefab<UI_FireRange>("FireRangeCanvas", f =>
            {
                f.gameObject.AddComponent<Canvas>().renderMode = RenderMode.WorldSpace;
                Set(f, "canvasGroup", U(f.gameObject, "Circles").AddComponent<CanvasGroup>());
            }));
        // Clearing uiParts again means later wiring finds only parts placed afterwards with
        // Part<T>.
        uiParts.Clear();
    }
}
