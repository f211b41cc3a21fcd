/*
 * Profile popup that fills the name text with the stored driver name each time it is shown.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Driver profile
/// </summary>
public class DriverInfo : BasePopupUI
{
    public Text nameTxt;

    public override void show(System.Action showCompleteEvent = null)
    {
        base.show(showCompleteEvent);
        nameTxt.text = LocalDB.getDriverName();
    }
}
