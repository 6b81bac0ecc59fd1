/*
 * Checks TimerManager timers registered with an owner object. It covers one-shot and periodic
 * firing, the freeze outside a run and during pause, and removal by owner. The Count callback
 * increments the per-test calls field that each assert reads.
 */
using AlleTro.Timer;
using UnityEngine;
using Xunit;

public class TimerTests : SceneTest
{
    private int calls;

    private void Count()
    {
        calls++;
    }

    [Fact]
    public void OneShotFiresOnceDuringRun()
    {
        RaceTests.Start();
        TimerManager.Instance.AddTimer(1, Count, GameController.Instance);
        EngineHost.Run(0.9f);
        Assert.Equal(0, calls);
        EngineHost.Run(0.2f);
        Assert.Equal(1, calls);
        EngineHost.Run(3);
        Assert.Equal(1, calls);
    }

    [Fact]
    public void PeriodicKeepsOvershoot()
    {
        RaceTests.Start();
        TimerManager.Instance.AddTimer(1, Count, GameController.Instance, true);
        // A periodic timer fires at most once per step and carries its overshoot. The 0.25 s left
        // from 1.25 lets the next call come after a further 0.75 s. A 2.5 s step fires only once,
        // and the carried 1.5 s makes the next 0.5 s step fire again.
        EngineHost.Step(1.25f);
        Assert.Equal(1, calls);
        EngineHost.Step(0.5f);
        Assert.Equal(1, calls);
        EngineHost.Step(0.25f);
        Assert.Equal(2, calls);
        EngineHost.Step(1);
        Assert.Equal(3, calls);
        EngineHost.Step(2.5f);
        Assert.Equal(4, calls);
        EngineHost.Step(0.5f);
        Assert.Equal(5, calls);
    }

    [Fact]
    public void TimersFrozenOutsideRunAndWhilePaused()
    {
        Scene.Load();
        TimerManager.Instance.AddTimer(1, Count, GameController.Instance);
        // Before Play, time passes without the timer advancing. While paused it does not advance
        // either, and it fires only after a second of running time.
        EngineHost.Run(2);
        GameController.Instance.Play();
        GameAttribute.Instance.Pause();
        EngineHost.Run(2);
        Assert.Equal(0, calls);
        GameAttribute.Instance.Resume();
        EngineHost.Run(1.1f);
        Assert.Equal(1, calls);
    }

    [Fact]
    public void RemoveAllTimersFromDropsOnlyThatOwner()
    {
        RaceTests.Start();
        TimerManager.Instance.AddTimer(1, Count, GameController.Instance, true);
        TimerManager.Instance.AddTimer(1, Count, GameController.Instance);
        TimerManager.Instance.AddTimer(1, () => calls += 10, GameAttribute.Instance);
        // Only GameController's two timers are removed. The one owned by GameAttribute still fires
        // and adds 10.
        TimerManager.Instance.RemoveAllTimersFrom(GameController.Instance);
        EngineHost.Run(3.1f);
        Assert.Equal(10, calls);
    }
}
