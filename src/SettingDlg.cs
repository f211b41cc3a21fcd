using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Game settings
/// </summary>
public class SettingDlg : BasePopupUI
{
}
