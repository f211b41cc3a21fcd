using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Driver profile
/// </summary>
public class DriverInfo : BasePopupUI
{
}
