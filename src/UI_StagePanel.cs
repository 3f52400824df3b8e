/*
 * Stage progress panel that gathers its child images, buttons and ship markers once in Awake.
 * ClearStage gives the first num images one color and the rest another.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_StagePanel : MonoBehaviour {
    Image[] stageImages;
    int stageCount;
    public Button[] stageButtons { get; private set; }

    public UI_StageShipPos[] shipsPosition { get; private set; }

    private void Awake() {
        stageImages = GetComponentsInChildren<Image>();
        stageButtons = GetComponentsInChildren<Button>();
        shipsPosition = GetComponentsInChildren<UI_StageShipPos>();
        stageCount = stageImages.Length;
    }

    public void ClearStage(int num) {
        for(int i = 0; i < stageImages.Length; i++) {
            // Example: num 3 gives images 0 to 2 the first color and the rest the second, and num
            // 0 gives every image the second color.
            if(i < num) {
                stageImages[i].color = myColor.GetColor(0, 188, 64, 255);
            } else {
                stageImages[i].color = myColor.GetColor(72, 103, 140, 255);
            }
        }
    }
}
