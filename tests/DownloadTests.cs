/*
 * Tests content fetched at run time. A region's background image is downloaded over HTTP, saved in
 * the ImageCache folder and then read from there, while a failed download leaves the shown image
 * and the cache unchanged. An asset-bundle car asks the SDK for its app until its bundle file
 * exists under the SD card path. A local HttpListener answers any request with one PNG, and
 * FramesUntil runs frames while the fetch finishes on real time.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DownloadTests : GameTest
{
    const string Item = "Canvas/SelectLevel/Panel/Panel/LevelItem1";
    /// <summary>
    /// These are the bytes every request is answered with; the cached file is later compared with
    /// them byte for byte.
    /// </summary>
    static readonly byte[] Png = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Resources/RaceFieldTextures/CHINA.png"));

    /// <summary>An HTTP server on a free local port answering every request with the PNG.</summary>
    static HttpListener Serve(out string url)
    {
        // Port 0 lets the OS pick a free port. The probe is stopped at once so that HttpListener
        // can take the same port for the URL.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        var server = new HttpListener();
        server.Prefixes.Add(url);
        server.Start();
        new Thread(() =>
        {
            // The loop ends when server.Stop makes GetContext throw. The catch swallows that so
            // the background thread just exits and does not keep the process alive.
            try
            {
                while (true)
                {
                    HttpListenerContext c = server.GetContext();
                    c.Response.OutputStream.Write(Png, 0, Png.Length);
                    c.Response.Close();
                }
            }
            catch (Exception)
            {
            }
        }) { IsBackground = true }.Start();
        return server;
    }

    /// <summary>Runs frames until done (the fetch finishes on wall-clock time).</summary>
    static void FramesUntil(Func<bool> done)
    {
        // Gives up after ten seconds of wall-clock time, so the final assert fails instead of the
        // test hanging. The short sleep lets real time pass between frames.
        DateTime end = DateTime.Now.AddSeconds(10);
        while (!done() && DateTime.Now < end)
        {
            EngineHost.RunFrames(1);
            Thread.Sleep(5);
        }
        Assert.True(done());
    }

    [Fact]
    public void RegionImageIsDownloadedOnceThenTakenFromTheCache()
    {
        HttpListener server = Serve(out string url);
        EnterGarage();
        XGameConfigs.instance.matchLevels[1].sceneBgUrl = url + "desert.png";

        Do("Canvas OnNext");
        RawImage bg = Get<RawImage>(Item);
        FramesUntil(() => bg.texture != null);

        // The texture built from the served PNG must be 160 wide, and exactly one file, equal to
        // the PNG, must be in the cache.
        Assert.Equal(160, bg.texture.width);
        string cache = Path.Combine(Application.persistentDataPath, "ImageCache");
        Assert.Equal(Png, File.ReadAllBytes(Assert.Single(Directory.GetFiles(cache))));
        // With the server stopped, setIdx(1) still fills the texture, so it must come from the
        // cached file.
        server.Stop();
        bg.texture = null;
        Get<UILevelItem>(Item).setIdx(1);
        Assert.NotNull(bg.texture);

        Texture old = bg.texture;
        // The snow image is not cached and the server is down, so its request fails. A second
        // request with a callback tells the test when that failure (a null texture) has come back.
        XGameConfigs.instance.matchLevels[1].sceneBgUrl = url + "snow.png";
        Get<UILevelItem>(Item).setIdx(1);
        bool answered = false;
        AsyncImageDownload.Instance.downloadImage(url + "snow.png", (path, texture) => answered = texture == null, 1, 1);
        FramesUntil(() => answered);
        // A short wait lets the item's own failed answer be handled before the test checks that
        // the old texture stays and no cache file was added.
        Wait(0.1f);
        Assert.Same(old, bg.texture);
        Assert.Single(Directory.GetFiles(cache));
    }

    [Fact]
    public void AbCarAsksForItsAppUntilItsBundleIsThereThenShowsTheCar()
    {
        EnterGarage();
        Do("Canvas OnLeft");
        Wait(1);
        Assert.Equal("Lykan", TextAt("Canvas/Garage/CarInfo/CarTitle/Name"));
        Assert.True(Active("Canvas/Garage/CarInfo/AB_CarLocked"));

        // Without a bundle file, StartLoadAB only asks the SDK for the car's app, and Lykan is not
        // yet marked as loaded.
        Do("Canvas StartLoadAB");

        Assert.Contains(RiseSdk.Instance.Calls, c => c.StartsWith("GetApp(com.example.racing.lykan&"));
        Assert.False(LocalDB.GetAB_car("Lykan"));
        // Any file at the path built from car 16's abpkgName counts as its bundle. It is deleted
        // in finally so no other test finds it.
        string file = XGlobal.XReadOnly.SD_card_ABPath + XGameConfigs.instance.cars[16].abpkgName;
        Directory.CreateDirectory(XGlobal.XReadOnly.SD_card_ABPath);
        try
        {
            File.WriteAllText(file, "bundle");
            Do("Canvas StartLoadAB");
        }
        finally
        {
            File.Delete(file);
        }
        Assert.True(LocalDB.GetAB_car("Lykan"));
        Assert.False(Active("Canvas/Garage/CarInfo/AB_CarLocked"));
        // Once loaded, the car loses its download lock but still shows the purchase lock, since it
        // has not been bought.
        Assert.True(Active("Canvas/Garage/OperateCarList/CarLocked"));
        Assert.Equal("Lykan", TextAt("Canvas/Garage/CarInfo/CarTitle/Name"));
    }
}
