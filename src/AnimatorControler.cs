/*
 * Drives one UI element's Animator through a small state machine by writing the integer State
 * parameter. Each state has an inspector delay, and a negative delay turns that state off. BaseUI
 * collects these components from its hierarchy and calls Show and 播放出场动画. The 最后一个进场动画 and
 * 最后一个出场动画 flags let a flagged element report completion to its 界面 through 所有进场动画播放完毕 and
 * 所有出场动画播放完毕.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
public class AnimatorControler : MonoBehaviour
{
    /// <summary>
    /// These values are cast to int for the State parameter (静止状态 0 through 出场状态 4), so reordering
    /// them changes what the Animator receives.
    /// </summary>
    public enum 动画状态
    {
        静止状态,
        进场状态,
        普通状态,
        选中状态,
        出场状态
    }

    Collider _collider;
    /// <summary>
    /// Looked up once, then cached; it stays null when the object has no Collider, and callers
    /// check for that.
    /// </summary>
    public Collider collider
    {
        get{
            if (_collider == null)
            {
                _collider = GetComponent<Collider>();
            }
            return _collider;
        }
    }
    [HideInInspector]
    public Animator 动画;
    /// <summary>
    /// The entry delay defaults to 0, so entry plays unless it is set negative, while the exit
    /// delay and selected duration default to -1, so those states are off.
    /// </summary>
    public float 进场动画延时 ;
    public float 普通动画延时 = 1;
    public float 出场动画延时 = -1;
    public float 选中动画时长 = -1;

    public bool 最后一个进场动画 = false;
    public bool 最后一个出场动画 = false;
    public BaseUI 界面;


    [HideInInspector]
    public bool 动画延时中
    {
        get
        {
            return gameObject.activeInHierarchy && enabled && 当前状态 == 动画状态.进场状态;
        }
    }
    /// <summary>
    /// Starts as 静止状态 and changes only through 转换状态.
    /// </summary>
    动画状态 当前状态 = 动画状态.静止状态;
    /// <summary>
    /// 播放音效
    /// 音效名称为音效的名称
    /// </summary>
    public void 播放音效(string soundName)
    {
        // Names are looked up in AudioPlayer.soundNames, and an unknown name plays nothing; 播放音乐
        // uses the same list.
        int index = AudioPlayer.soundNames.IndexOf(soundName);
        if (index > -1)
        {
            AudioPlayer.instance.playSound(index);
        }
    }

    public void 播放音乐(string musicName)
    {
        int index = AudioPlayer.soundNames.IndexOf(musicName);
        if (index > -1)
        {
            AudioPlayer.instance.playMusic(index);
        }
    }

    /// <summary>
    /// 执行完所有的进场动画后执行的内容
    /// </summary>
    public void 所有进场动画播放完毕()
    {
        if (最后一个进场动画)
        {
            if (界面 != null)
            {
                界面.ShowAnimationEnd();
            }

        }
    }

    /// <summary>
    /// 执行完所有的出场动画后执行的内容
    /// </summary>
    public void 所有出场动画播放完毕()
    {
        if (最后一个出场动画&&界面!=null )
        {
            界面.HideAnimationEnd();
        }
    }

    /// <summary>
    /// 选中动画播放完毕
    /// </summary>
    public void 选中动画结束()
    {
    }

    //回调函数
    //在Animator的编辑器里可以配置这些函数

    /// <summary>
    /// 执行完出场动画后执行的内容
    /// </summary>
    public void 出场动画结束()
    {
    }

    /// <summary>
    /// 执行完普通动画后执行的内容
    /// </summary>
    public void 普通动画结束()
    {
    }

    /// <summary>
    /// 执行完进场动画后执行的内容
    /// </summary>
    public void 进场动画结束()
    {
    }

    // Use this for initialization
    void Start()
    {
        // 转换状态 writes to 动画, so this must have run before any state change.
        动画 = GetComponent<Animator>();
    }


    public void Show()
    {
        // The normal-state call is queued before the entry call, and each uses its own delay
        // value.
        if (enabled)
        {
            播放普通动画();
            播放进场动画();
        }
    }

    void 转换状态(动画状态 状态)
    {
        // While inactive or disabled, a transition is dropped and 当前状态 stays unchanged.
        if (!gameObject.activeInHierarchy || !enabled)
        {
            return;
        }
        当前状态 = 状态;
        动画.SetInteger("State", (int)状态);
    }

    /// <summary>
    /// 播放进场动画
    /// </summary>
    public void 播放进场动画()
    {
        if (进场动画延时 < 0 || !gameObject.activeInHierarchy || !enabled)
        {
            return;
        }
        // The collider is off during the entry delay and is re-enabled in the same callback that
        // sets the entry state, so the element cannot be hit before it enters.
        if (collider != null)
        {
            collider.enabled = false;
        }
        StartCoroutine(DelayInvoke.start(() =>
            {
                转换状态(动画状态.进场状态);
                if (collider != null)
                {
                    collider.enabled = true;
                }
            }, 进场动画延时));
    }

    /// <summary>
    /// 播放普通动画
    /// </summary>
    public void 播放普通动画()
    {
        if (普通动画延时 < 0 || !gameObject.activeInHierarchy || !enabled)
        {
            return;
        }
        StartCoroutine(DelayInvoke.start(() =>
            {
                转换状态(动画状态.普通状态);
            }, 普通动画延时));
    }

    /// <summary>
    /// 播放选中动画
    /// </summary>
    public void 播放选中动画()
    {
        // 选中动画时长 acts as a duration: the selected state is set now, and the callback returns to
        // the normal state after that time.
        if (选中动画时长 < 0 || !gameObject.activeInHierarchy || !enabled)
        {
            return;
        }
        转换状态(动画状态.选中状态);
        StartCoroutine(DelayInvoke.start(() =>
            {
                转换状态(动画状态.普通状态);
            }, 选中动画时长));
    }

    /// <summary>
    /// 播放出场动画
    /// </summary>
    public void 播放出场动画()
    {
        if (出场动画延时 < 0 || !gameObject.activeInHierarchy || !enabled)
        {
            return;
        }
        StartCoroutine(DelayInvoke.start(() =>
            {
                转换状态(动画状态.出场状态);
            }, 出场动画延时));
    }

    //接收ugui事件
    void OnPress(bool isOver)
    {
        //动画阶段
        if (enabled&&当前状态 == 动画状态.普通状态 && gameObject.activeInHierarchy)
        {
            播放选中动画();
        }
    }
}
