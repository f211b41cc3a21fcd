using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Ranking
/// </summary>
public class RankDlg : BasePopupUI
{
}
