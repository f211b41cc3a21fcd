using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 活动商城
/// </summary>
public class ActiveSaleDlg : BasePopupUI
{
}
