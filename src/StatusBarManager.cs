/*
 * Three hooks, Show, BarStyle and BarAnim, take arguments and do nothing.
 */
using UnityEngine;
public static class StatusBarManager {
    public static void Show(bool isShow)
    {
    }

    public static void BarStyle(int style)
    {
    }

    public static void BarAnim(int anim)
    {
    }
}
