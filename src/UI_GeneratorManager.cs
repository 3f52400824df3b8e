/*
 * Keeps one CoolTimeData per ship type and fires its callback once its time has run out. The first
 * AddGenerateAction call for a type restores any cooldown persisted in CoolTimeManager, firing the
 * callback at once if it has already expired. Later calls start a new countdown, persist it and
 * reserve the ship's useCount in PlayerInfo. Update polls every active entry each frame, invokes
 * its callback when LeftTimeRatio reaches 0, and then deactivates it so it fires only once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class UI_GeneratorManager : MonoBehaviour
{
    public Dictionary<EShipType, CoolTimeData> coolTimeData = new Dictionary<EShipType, CoolTimeData>();

    public static UI_GeneratorManager Instance;
    private void Awake()
    {
        // Slots call into this instance from SetData; it stays null until this Awake has run.
        Instance = this;
    }
    private void Update()
    {
        foreach (var cool in coolTimeData)
        {
            if (cool.Value.isActive)
            {
                // LeftTimeRatio is clamped to 0..1, so any moment at or after endTicks reads as 0.
                if (cool.Value.LeftTimeRatio <= 0f)
                {
                    if (cool.Value.unityAction != null)
                    {
                        cool.Value.unityAction.Invoke();
                    }
                    cool.Value.isActive = false;
                }
            }
        }
    }
    public void AddGenerateAction(EShipType shipType, int generateTime, UnityAction generateCallBack, out CoolTimeData outData)
    {
        // First registration for this type restores the saved state only; it does not start a new
        // production.
        if (!coolTimeData.ContainsKey(shipType))
        {
            //아직 쿨타임 데이터가 없을때는.
            CoolTimeData newData = new CoolTimeData();

            newData.shipType = shipType;

            if (CoolTimeManager.HaveKey(shipType.ToString()))
            {
                //기존 쿨타임이 존재하면 시작 틱과 끝 틱을 변경한다.
                //연동되어있는 생산틀도 켜준다.
                TimeSpan leftTimeSpan = CoolTimeManager.GetLeftCoolTime(shipType.ToString());

                if (leftTimeSpan.TotalSeconds < 0)
                {
                    //이미 완료됨.
                    generateCallBack.Invoke();
                    CoolTimeManager.DeleteCoolTime(shipType.ToString());
                    newData.isActive = false;
                    newData.startTicks = 0;
                    newData.endTicks = 0;
                }
                else
                {
                    newData.isActive = true;
                    // Both ends are placed leftTimeSpan away from now, so with 30 s left the entry
                    // ends in 30 s; the ratio and remaining time read only endTicks and
                    // durationTime.
                    newData.startTicks = DateTime.Now.Subtract(leftTimeSpan).Ticks;
                    newData.endTicks = DateTime.Now.Add(leftTimeSpan).Ticks;
                }
            }
            else
            {
                newData.startTicks = 0;
                newData.endTicks = 0;
                newData.isActive = false;
            }
            
            newData.durationTime = generateTime;
            newData.unityAction = generateCallBack;
            outData = newData;
            coolTimeData.Add(shipType, newData);
        }
        else
        {
            //기존 쿨타임 존재일 경우 초기화
            CoolTimeData data = coolTimeData[shipType];
            // Every later call restarts the countdown: generateTime 60 sets endTicks 60 s from now
            // and persists a new 60 s cooldown.
            data.isActive = true;

            CoolTimeManager.AddCooltimeSecondFromNow(shipType.ToString(), generateTime);

            data.durationTime = generateTime;
            data.startTicks = DateTime.Now.Ticks;
            data.endTicks = DateTime.Now.AddSeconds(generateTime).Ticks;
            data.unityAction = generateCallBack;
            outData = data;

            ShipBaseData baseData = ShipDataManager.Instance.GetShipBaseData(shipType);
            // This reserves the count the ship will use; the slot's RealGenerate subtracts
            // useCount again once the ship is built.
            PlayerInfo.Instance.myData.reserveShipCount += baseData.useCount;
        }
    }
}

[Serializable]
public class CoolTimeData
{
    public EShipType shipType;
    public long startTicks;
    public long endTicks;
    public int durationTime;
    public UnityAction unityAction;
    public bool isActive = false;
    /// <summary>
    /// Whole seconds remaining until endTicks, truncated toward zero; the value turns negative once
    /// the end has passed.
    /// </summary>
    public int LeftTotalSeconds
    {
        get
        {
            TimeSpan timeSpan = TimeSpan.FromTicks(endTicks - System.DateTime.Now.Ticks);
            return (int)timeSpan.TotalSeconds;
        }
    }

    public float LeftTimeRatio
    {
        get
        {
            TimeSpan timeSpan = TimeSpan.FromTicks(endTicks - System.DateTime.Now.Ticks);
            // Remaining share of durationTime: 15 s left of 60 gives 0.25. The value clamps to 0
            // after the end and to 1 while more than the full duration remains.
            return Mathf.Clamp01((float)(timeSpan.TotalSeconds / durationTime));
        }
    }
}
