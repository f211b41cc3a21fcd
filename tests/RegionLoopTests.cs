/*
 * Adds six regions to the stored extra data and checks that scrolling the region list by -170
 * brings Region9 into the first slot, whose tap opens its match list.
 */
using LitJson;
using UnityEngine;
using Xunit;

public class RegionLoopTests : GameTest
{
    [Fact]
    public void ScrollingTenRegionsByOneCellBringsRegionNineIntoASlotThatOpensItsMatches()
    {
        JsonData data = JsonMapper.ToObject(Resources.Load<TextAsset>("Data/ExtraData").text);
        for (int i = 5; i <= 10; i++)
        {
            // Each copy is re-parsed from JSON, so renaming it leaves scene 0 alone; Region5 to
            // Region10 land at indexes 4 to 9, which puts Region9 at 8.
            JsonData scene = JsonMapper.ToObject(data["scenes"][0].ToJson());
            scene["SceneName"] = "Region" + i;
            data["scenes"].Add(scene);
        }
        PlayerPrefs.SetString("ExtDt", data.ToJson());
        Host.Restart();
        EnterGarage();
        Do("Canvas OnNext");

        string screen = Do("scroll Canvas/SelectLevel/Panel -170 0");

        Assert.Contains("Canvas/SelectLevel/Panel/Panel/LevelItem0/Name: Region9", screen);
        Do("Canvas/SelectLevel/Panel/Panel/LevelItem0 onClick");
        Assert.Equal(8, XGlobal.curBigLv);
        Assert.True(Active("Canvas/SelectMatch"));
    }
}
