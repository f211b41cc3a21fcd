using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of ABTopDownloadsDlg: rank, name, hot number and whether the app is installed.
/// </summary>
public class ABDownloadsItem : MonoBehaviour
{
    public XGameConfigs.ABDownLoadInfo abRes = new XGameConfigs.ABDownLoadInfo();

    public Text rankTxt;
    public Text nameTxt;
    public Text hotNumTxt;
    public Text stateTxt;

    public void updateState()
    {
        abRes.IsLoaded = RiseSdk.Instance.HasApp(abRes.subpkgName);
        rankTxt.text = "" + abRes.index;
        nameTxt.text = abRes.abName;
        hotNumTxt.text = "" + abRes.HotNum;
        stateTxt.text = abRes.IsLoaded ? "OPEN" : "DOWNLOAD";
    }
}
