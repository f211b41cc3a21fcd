/*
 * Runs a window's open/close cycle around the AnimatorControler components in its hierarchy. show
 * marks the window open, collects the controllers on first use, activates the object and starts
 * the entry animations; hide starts the exit animations. When no controller has a relevant
 * animation, the matching end method runs at once; otherwise a controller's completion call
 * triggers it. ShowAnimationEnd and HideAnimationEnd clear isDelay and fire their stored callback
 * once, and HideAnimationEnd also deactivates the object and clears isShow.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// 弹框界面基类 
/// 
/// 弹框的animator动画设置与animatorcontroll相关联
/// </summary>
public class BaseUI : MonoBehaviour
{

    protected List<AnimatorControler> AnimatorControlerList;
    [HideInInspector]//如果该UI此时已经打开，isShow为true，否则为false
    public bool isShow = false;
    [HideInInspector]//有些UI存在进场/出场动画，在事件响应处，通过isDelay是否为true，用于判断动画是否还在进行
    public bool isDelay = false;
    [HideInInspector]//记录窗口的transform变量
    public Transform trans;


    /// <summary>
    /// Each callback is held until its end method runs and is cleared after firing; passing null to
    /// show or hide keeps any callback stored earlier.
    /// </summary>
    System.Action hideEvent;
    System.Action showEvent;

    /// <summary>
    /// 显示窗口
    /// </summary>
    public virtual void show(Action showCompleteEvent = null)
    {
        isShow = true;//如果该UI此时已经打开，isShow为true
        isDelay = false;
        //进场动画完毕回调事件
        if (showCompleteEvent != null)
        {
            showEvent = showCompleteEvent;
        }

        //动画控制类AnimatorControlerList添加
        if (trans == null)
        {
            trans = transform;
        }
        // Controllers are gathered only on the first show, so children added later are not picked
        // up unless testShowAnim rebuilds the list.
        if (AnimatorControlerList == null)
        {
            AnimatorControlerList = new List<AnimatorControler>();
            this.AddAnimatorControlerList(trans);
        }
        // The object must be active first, because PlayShowAnimation returns early for an inactive
        // object.
        gameObject.SetActive(true);
        PlayShowAnimation();
    }

    /// <summary>
    /// 关闭窗口
    /// </summary>
    public virtual void hide(Action hideCompleteEvent = null)
    {
        //出场动画完毕回调事件
        if (hideCompleteEvent != null)
        {
            hideEvent = hideCompleteEvent;
        }
        PlayHideAnimation();
    }

    /// <summary>
    /// 播放进场动画
    /// </summary>
    protected virtual void PlayShowAnimation()
    {
        if (!gameObject.activeSelf)
            return;
        isDelay = true;
        bool anyAnim = false;
        // A controller with only a normal delay still gets Show but does not count as an entry
        // animation; if every entry delay is negative, ShowAnimationEnd runs immediately.
        for (int i = 0; i < AnimatorControlerList.Count; ++i)
        {
            if (AnimatorControlerList[i].进场动画延时 >= 0)
            {
                //执行动画
                AnimatorControlerList[i].Show();
                anyAnim = true;
            }
            else if (AnimatorControlerList[i].普通动画延时 >= 0)
            {
                //执行动画
                AnimatorControlerList[i].Show();
            }
        }
        //没有进场动画，直接进行显示流程
        if (!anyAnim)
        {
            ShowAnimationEnd();
        }
    }
    /* 执行进场动画后执行的内容 */
    public virtual void ShowAnimationEnd()
    {
        isDelay = false;
        if (showEvent != null)
        {
            showEvent();
            showEvent = null;
        }
    }

    /// <summary>
    /// 递归方法
    /// 添加动画控制器到list
    /// </summary>
    protected void AddAnimatorControlerList(Transform parent)
    {
        // Walks the hierarchy depth-first and includes the starting transform itself.
        if (parent.GetComponent<AnimatorControler>())
        {
            AnimatorControlerList.Add(parent.GetComponent<AnimatorControler>());
        }
        for (int i = 0; i < parent.childCount; ++i)
        {
            AddAnimatorControlerList(parent.GetChild(i));
        }
    }

    /// <summary>
    /// 播放出场动画， 子类可重写
    /// </summary>
    protected virtual void PlayHideAnimation()
    {
        // An inactive window is left as it is: nothing animates and no end method runs.
        if (!gameObject.activeSelf)
            return;

        isDelay = true;
        bool anim = false;
        for (int i = 0; i < AnimatorControlerList.Count; ++i)
        {
            if (AnimatorControlerList[i].出场动画延时 >= 0)
            {
                //执行动画
                AnimatorControlerList[i].播放出场动画();
                anim = true;
            }
        }
        if (!anim)
        {
            HideAnimationEnd();
        }
    }
    public virtual void HideAnimationEnd()
    {
        isDelay = false;
        gameObject.SetActive(false);
        isShow = false; 
        if (hideEvent != null)
        {
            hideEvent();
            hideEvent = null;
        }
    }

    /// <summary>
    /// Rebuilds the controller list on every call and then plays the entry; unlike show, it does
    /// not set isShow or store a callback.
    /// </summary>
    public virtual void testShowAnim()
    {
        if (AnimatorControlerList == null)
        {
            AnimatorControlerList = new List<AnimatorControler>();
        }
        AnimatorControlerList.Clear();
        AddAnimatorControlerList(transform);
        gameObject.SetActive(true);
        PlayShowAnimation();
    }

    /// <summary>
    /// Replaces the stored callback directly, including with null.
    /// </summary>
    public virtual void setShowEvent(Action showCompleteEvent)
    {
        showEvent = showCompleteEvent;
    }

    public virtual void setHideEvent(Action hideCompleteEvent)
    {
        hideEvent = hideCompleteEvent;
    }
}
