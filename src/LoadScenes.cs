using UnityEngine;
using System.Collections;

/// <summary>
/// Loads a package level: its asset bundle from the SD card, then the scene.
/// </summary>
public class LoadScenes : MonoBehaviour
{
    public static LoadScenes Instance;

    void Awake()
    {
        Instance = this;
    }

    public IEnumerator StartLoad(string levelName)
    {
        string path = XGlobal.XReadOnly.SD_card_ABPath + XGameConfigs.instance.matchLevels[XGlobal.curBigLv].matches[0].scene + "/AssetBundles/Android/Android";
        AssetBundle bundle = AssetBundle.LoadFromFile(path);
        yield return Application.LoadLevelAsync(levelName);
        if (bundle != null)
        {
            bundle.Unload(false);
        }
    }
}
