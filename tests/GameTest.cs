using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game on the host with its own empty data folder, and fails if a script threw.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string dataPath = Directory.CreateTempSubdirectory("garage-test").FullName;

    protected GameTest()
    {
        Host.Start(dataPath);
    }

    public virtual void Dispose()
    {
        Exception[] errors = EngineHost.Errors.ToArray();
        Directory.Delete(dataPath, true);
        Assert.Empty(errors);
    }

    /// <summary>
    /// From the main menu of a first start to the car list: the extra data arrives, the forced guide is
    /// marked done and the daily reward claimed, then Start is tapped.
    /// </summary>
    protected static void EnterGarage()
    {
        Wait(9);
        LocalDB.updateForceGuide(false);
        LocalDB.updateLoginReward(false);
        Do("Canvas/MainMenu onStart");
        Wait(1);
    }

    protected static string Do(string command)
    {
        return Host.Command(command);
    }

    protected static void Wait(float seconds)
    {
        EngineHost.RunSeconds(seconds);
    }

    protected static T Get<T>(string path)
    {
        return Host.Find(path).GetComponent<T>();
    }

    protected static bool Active(string path)
    {
        return Host.Find(path).activeInHierarchy;
    }

    protected static string TextAt(string path)
    {
        return Get<UnityEngine.UI.Text>(path).text;
    }
}
