// StageScene setup (the stage map prototype, loaded by UI_Manager.GoStageScene): a canvas holding
// UI_StagePopup, the panel pivot and the ship icon, and the stage panel prefab it instantiates.
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

public static partial class Scenes
{
    /// <summary>Stages on one panel (ten per world, as UI_StagePopup.SelectStage packs them).</summary>
    public const int StageCount = 10;

    /// <summary>Where stage node i sits on its panel: a zigzag left to right, 100 apart.</summary>
    public static Vector2 StageNodePosition(int i) { return new Vector2(-450f + 100f * i, i % 2 == 0 ? -60f : 60f); }

    /// <summary>The ship icon's anchor above each node (UI_StageShipPos, a child of the node).</summary>
    public static readonly Vector2 StageShipOffset = new Vector2(0f, 70f);

    static void StageScene()
    {
        var canvas = Root("StageCanvas");
        canvas.AddComponent<RectTransform>();
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<GraphicRaycaster>();

        var popup = Child(canvas, "UI_StagePopup");
        popup.AddComponent<RectTransform>();
        var pivot = Child(popup, "PanelPivot").AddComponent<RectTransform>();
        var ship = Child(pivot.gameObject, "ShipImage").AddComponent<RectTransform>();
        ship.gameObject.AddComponent<Image>();

        var stage = popup.AddComponent<UI_StagePopup>();
        Set(stage, "stagePanelSrcs", new[] { StagePanelPrefab("StagePanel0") });
        Set(stage, "panelPivot", (Transform)pivot);
        Set(stage, "shipImageRectTransform", ship);
        Activate();
    }

    /// <summary>
    /// A stage panel prefab: StageCount nodes in hierarchy order, each an Image with a Button and a
    /// UI_StageShipPos child (UI_StagePanel collects them with GetComponentsInChildren, so the
    /// panel itself holds no Image).
    /// </summary>
    static GameObject StagePanelPrefab(string name)
    {
        var panel = EngineLoop.NewPrefab(name);
        panel.AddComponent<RectTransform>();
        panel.AddComponent<UI_StagePanel>();
        for (int i = 0; i < StageCount; i++)
        {
            var node = Child(panel, "Stage" + i);
            node.AddComponent<RectTransform>().anchoredPosition = StageNodePosition(i);
            var image = node.AddComponent<Image>();
            node.AddComponent<Button>().targetGraphic = image;
            var pos = Child(node, "ShipPos");
            pos.AddComponent<RectTransform>().anchoredPosition = StageShipOffset;
            pos.AddComponent<UI_StageShipPos>();
        }
        return panel;
    }
}
