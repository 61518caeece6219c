using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Each test gets a fresh engine and its own data and cloud folders, and drives the scenes the player builds.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string root = Path.Combine(Path.GetTempPath(), "dice-tests", Guid.NewGuid().ToString("N"));
    protected string dataPath => Path.Combine(root, "data");
    protected string cloudPath => Path.Combine(root, "cloud");

    protected GameTest()
    {
        PlayerShell.Setup(dataPath, cloudPath, "127.0.0.1:1");
    }

    protected void Start(string mScene)
    {
        Host.LoadScene(mScene);
        Host.Step();
    }

    protected string Do(string mCommand, float mWait = 0.1f)
    {
        string mOut = PlayerShell.Exec(mCommand);
        Host.Run(mWait);
        return mOut;
    }

    public virtual void Dispose()
    {
        Host.Reset();
        try { Directory.Delete(root, true); } catch (IOException) { }
    }
}
