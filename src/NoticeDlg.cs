using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a notice text.
/// </summary>
public class NoticeDlg : BasePopupUI
{
    public Text noticeTxt;

    public void setNoticeData(string notice)
    {
        noticeTxt.text = notice;
    }
}
