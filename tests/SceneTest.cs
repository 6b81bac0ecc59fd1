using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is global state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Clears the engine stand-in (scene, time, prefs) before each test; a script that threw fails the test.</summary>
public abstract class SceneTest : IDisposable
{
    protected SceneTest()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), "racer-tests", "prefs.json"));
        EngineHost.Reset();
    }

    public void Dispose()
    {
        Assert.Empty(EngineHost.Exceptions);
    }
}
