/*
 * Checks how the user id is chosen when the scene loads. A saved UserId is used first, and a
 * matching development row gives "Test". Otherwise the id is a new GUID, which is written to
 * PlayerPrefs only when the app is paused. LoadUser sets up the rows file and the saved id, then
 * waits for the id to arrive.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

public class UserTests : SceneTest
{
    private static string LoadUser(string saved, string rows)
    {
        string before = Environment.GetEnvironmentVariable("PARSE_DATA_DIR");
        string dir = null;
        // A null rows argument leaves dir null, so PARSE_DATA_DIR is cleared for the load.
        if (rows != null)
        {
            dir = Path.Combine(Path.GetTempPath(), "racer-tests", "parse-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "DevelopmentVersion.json"), rows);
        }
        try
        {
            EngineHost.Reset();
            Environment.SetEnvironmentVariable("PARSE_DATA_DIR", dir);
            // Clears the cached private static user so Scene.Load has to create a new one. The
            // assert afterwards checks that loading set it.
            FieldInfo current = typeof(User).GetField("currentUser", BindingFlags.Static | BindingFlags.NonPublic);
            current.SetValue(null, null);
            if (saved != null)
            {
                PlayerPrefs.SetString("UserId", saved);
            }
            Scene.Load();
            Assert.NotNull(current.GetValue(null));
            // The id arrives asynchronously. The loop polls every 10 ms for up to about 5 s until
            // the id is non-empty, then waits 100 ms more before reading it.
            for (int i = 0; i < 500 && User.Generate().Id == string.Empty; i++)
            {
                Thread.Sleep(10);
            }
            Thread.Sleep(100);
            return User.Generate().Id;
        }
        finally
        {
            // Restores the previous PARSE_DATA_DIR and deletes the temp directory even when an
            // assert fails.
            Environment.SetEnvironmentVariable("PARSE_DATA_DIR", before);
            if (dir != null)
            {
                Directory.Delete(dir, true);
            }
        }
    }

    private static string Row(string version)
    {
        // Builds one JSON row whose bundleid is Scene.Prefix without its trailing dot.
        return "{\"bundleid\":\"" + Scene.Prefix.TrimEnd('.') + "\",\"androidversion\":\"" + version + "\"}";
    }

    [Fact]
    public void UnreachableServerGivesNewIdSavedOnPause()
    {
        string id = LoadUser(null, null);
        Assert.True(Guid.TryParse(id, out _));
        EngineHost.ApplicationPause(false);
        // The new id is not saved when the pause callback gets false, and it is saved when it gets
        // true.
        Assert.Equal("", PlayerPrefs.GetString("UserId", ""));
        EngineHost.ApplicationPause(true);
        Assert.Equal(id, PlayerPrefs.GetString("UserId", ""));
    }

    [Fact]
    public void SavedIdWinsAndOnlyThisBundleVersionIsDevelopment()
    {
        string dev = "[" + Row(AMMSettings.VERSION_NUMBER) + "]";
        Assert.Equal("saved-id", LoadUser("saved-id", dev));
        // A row for this bundle with another version, and a row for another bundle with this
        // version, both fall back to a new GUID.
        string other = LoadUser(null, "[" + Row("0.1") + ",{\"bundleid\":\"other\",\"androidversion\":\"" + AMMSettings.VERSION_NUMBER + "\"}]");
        Assert.True(Guid.TryParse(other, out _));
        Assert.Equal("Test", LoadUser(null, dev));
        EngineHost.ApplicationPause(true);
        Assert.Equal("Test", PlayerPrefs.GetString("UserId", ""));
    }
}
