/*
 * Adds an optional background mask image and mask button to BaseUI's show/hide cycle. Both are
 * switched on after the base show starts and switched off before the base hide runs, and either
 * one may be left unassigned.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
public class BasePopupUI : BaseUI {
 public Image maskBg;
    public Button maskButton;
    //窗口比例状态
    //中低端机会使用到
    //高端机上继承该基类的ui可以不用该变量
    public Vector3 originScale = Vector3.one;

    public override void show(Action showCompleteEvent = null)
    {
        base.show(showCompleteEvent);
        if (maskBg != null)
        {
            maskBg.gameObject.SetActive(true);
        }
        if (maskButton != null)
        {
            maskButton.gameObject.SetActive(true);
        }
    }

    public override void hide(Action hideCompleteEvent = null)
    {
        if (maskBg != null)
        {
            maskBg.gameObject.SetActive(false);
        }
        if (maskButton != null)
        {
            maskButton.gameObject.SetActive(false);
        }
        base.hide(hideCompleteEvent);
    }
}
