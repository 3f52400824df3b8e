/*
 * Shows the HP bar and icon of the enemy being fought. SetEnemy hooks HpRefresh to the enemy's hit
 * and death callbacks, so the bar's fill follows its HP ratio, and SetImage or SetPatrol swap the
 * icon.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using BehaviorDesigner.Runtime.Tasks.Unity.ThirdPersonController;
using UnityEngine.Events;
using Facebook.Unity;

public class UI_PatrolCombatStatus : MonoBehaviour
{
    private Health selectedEnemy;
    [SerializeField] Image hpTopImage;
    [SerializeField] Image IconImage;
    [SerializeField] Sprite patrolSprite;

    public void SetEnemy(Health health)
    {
        if (selectedEnemy != null)
            selectedEnemy.RemoveHitAction(HpRefresh);
        selectedEnemy = health;

        selectedEnemy.AddHitAction(HpRefresh);
        selectedEnemy.AddDieAction(HpRefresh);

        HpRefresh();
    }

    public void SetImage(Sprite sprite)
    {
        IconImage.sprite = sprite;
    }

    public void SetPatrol()
    {
        SetImage(patrolSprite);
    }

    private void OnDisable()
    {
        
    }

    void OnEnable()
    {
        // Showing this status closes an open chest panel, so the two never show at once.
        if (UI_Manager.Instance.ui_mainGame.ui_chestPanel.IsOpen)
        {
            UI_Manager.Instance.ui_mainGame.ui_chestPanel.Close();
        }
    }

    private void HpRefresh()
    {
        if (selectedEnemy != null)
        {
            hpTopImage.fillAmount = selectedEnemy.HpRatio;
        }
    }
}
