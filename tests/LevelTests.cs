/*
 * These tests cover the road builder: pooled pieces placed ahead of the player, their tunnel
 * themes, their return to the pool, moving trains, a thrown ball and rotating wheels and props.
 * Placed keeps only components whose objects are active in the hierarchy, so pooled pieces that
 * are switched off are skipped. Pool takes the first pull of PatternSystem. Tunnel tells whether a
 * piece's tunnel theme child at a given index is switched on. Tests start a race with
 * RaceTests.Start or just load the scene, then advance time and check the results.
 */
using System;
using UnityEngine;
using Xunit;

public class LevelTests : SceneTest
{
    private static T[] Placed<T>() where T : Component
    {
        // The cast works because FindObjectsOfTypeAll builds its array with T as the element type.
        return Array.FindAll((T[])Resources.FindObjectsOfTypeAll(typeof(T)), c => c.gameObject.activeInHierarchy);
    }

    private static Pull Pool()
    {
        return PatternSystem.instance.pulls[0];
    }

    private static bool Tunnel(Component piece, int theme)
    {
        // activeSelf reads only the theme child's own flag, regardless of whether the piece is
        // active.
        return piece.GetComponentInChildren<TunnelTheme>().transform.GetChild(theme).gameObject.activeSelf;
    }

    /// <summary>
    /// After 0.2 s, three pieces stand at z 20, 40 and 60 showing theme 0, while CurrentThemeId is
    /// already 1. Five seconds later the first piece has been returned and reused at z 80, now
    /// showing theme 1.
    /// </summary>
    [Fact]
    public void RunPlacesPiecesAheadWithThemesAndReturnsPassedOnes()
    {
        GameAttribute ga = RaceTests.Start();
        EngineHost.Run(0.2f);
        PullObject[] pieces = Placed<PullObject>();
        Assert.Equal(3, pieces.Length);
        for (int i = 0; i < 3; i++)
        {
            Assert.Equal(20 * (i + 1), pieces[i].transform.position.z);
            Assert.True(Tunnel(pieces[i], 0));
            Assert.False(Tunnel(pieces[i], 1));
        }
        Assert.Equal(1, PatternSystem.instance.CurrentThemeId);
        EngineHost.Run(5);
        pieces = Placed<PullObject>();
        Assert.Equal(new float[] { 40, 60, 80 }, Array.ConvertAll(pieces, p => p.transform.position.z));
        Assert.True(Tunnel(pieces[2], 1));
        // Only four pooled objects exist, so returned pieces are reused rather than new ones being
        // made.
        Assert.Equal(4, Resources.FindObjectsOfTypeAll(typeof(PullObject)).Length);

        // Losing the last life, then completing the save-me video, clears every piece. The next
        // step places the first piece 20 units ahead of the player's z, checked to one decimal
        // place.
        ga.life = 0;
        EngineHost.Step(0.1f);
        float z = GameController.Instance.GetPlayerController().transform.position.z;
        GUICallbacks.instance.OnGPSaveMeVideoComplete();
        Assert.Empty(Placed<PullObject>());
        EngineHost.Step(0.01f);
        Assert.Equal(z + 20, Placed<PullObject>()[0].transform.position.z, 1);

        ga.Reset();
        Assert.Empty(Placed<PullObject>());
    }

    /// <summary>
    /// GetAvailableObject returns an inactive object and keeps returning the same one until it is
    /// activated. With three active, it creates a fourth, and Play returns all placed pieces.
    /// </summary>
    [Fact]
    public void PoolReusesInactiveObjectsAndGrowsByOne()
    {
        Scene.Load();
        GameObject first = Pool().GetAvailableObject();
        Assert.False(first.activeSelf);
        Assert.Same(first, Pool().GetAvailableObject());
        for (int i = 0; i < 3; i++)
        {
            Pool().GetAvailableObject().SetActive(true);
        }
        Assert.Equal(3, Placed<PullObject>().Length);
        Assert.False(Pool().GetAvailableObject().activeSelf);
        Assert.Equal(4, Resources.FindObjectsOfTypeAll(typeof(PullObject)).Length);
        GameController.Instance.Play();
        Assert.Empty(Placed<PullObject>());
    }

    /// <summary>
    /// After OnBecameInvisible the piece goes back 2 s of running time later. The 3 s spent paused
    /// do not count, so it is still active 1.9 s after Resume and gone by 2.1 s.
    /// </summary>
    [Fact]
    public void PieceOutOfViewReturnsAfterTwoRunningSeconds()
    {
        GameAttribute ga = RaceTests.Start();
        EngineHost.Run(0.2f);
        GameObject piece = Placed<PullObject>()[2].gameObject;
        piece.SendMessage("OnBecameInvisible");
        ga.Pause();
        EngineHost.Run(3);
        ga.Resume();
        EngineHost.Run(1.9f);
        Assert.True(piece.activeSelf);
        EngineHost.Run(0.2f);
        Assert.False(piece.activeSelf);

        PullObject[] placed = Placed<PullObject>();
        GameObject reused = placed[placed.Length - 1].gameObject;
        // Switching the piece off and on after it became invisible cancels the pending return, so
        // it is still active 2.1 s later.
        reused.SendMessage("OnBecameInvisible");
        reused.SetActive(false);
        reused.SetActive(true);
        EngineHost.Run(2.1f);
        Assert.True(reused.activeSelf);
    }

    [Fact]
    public void TrainsMoveWhenEnabledUntilDisabledOrPaused()
    {
        GameAttribute ga = RaceTests.Start();
        // With speed 0, any change in position comes from the train itself.
        ga.speed = 0;
        EngineHost.Step(0.1f);
        TunnelObj shuttle = Placed<TunnelObj>()[0];
        Vector3 from = shuttle.transform.position;
        EngineHost.Run(1);
        float moved = (shuttle.transform.position - from).magnitude;
        // In one second the shuttle moves between 1.9 and 7.1 units. Moved to x 25, it turns
        // round: positiveDir is cleared and x falls below 24. Pausing or Disable stops it.
        Assert.True(moved >= 1.9f && moved <= 7.1f);
        shuttle.transform.position = new Vector3(25, 0, from.z);
        EngineHost.Step(0.1f);
        Assert.False(shuttle.positiveDir);
        EngineHost.Run(1);
        Assert.True(shuttle.transform.position.x < 24);
        ga.Pause();
        from = shuttle.transform.position;
        EngineHost.Run(1);
        Assert.Equal(from, shuttle.transform.position);
        ga.Resume();
        shuttle.Disable();
        EngineHost.Run(1);
        Assert.Equal(from, shuttle.transform.position);

        TunnelObj tunnel = Placed<TunnelObj>()[1];
        MeshRenderer body = tunnel.GetComponent<MeshRenderer>();
        WheelRotation wheel = tunnel.GetComponentInChildren<WheelRotation>();
        int shown = 0;
        // Each Enable resets the tunnel train to local (5, 0, 0). Half a second later its local z
        // is 1 if the body is shown and 0 if not, and a shown train has wheels at speed -1.5.
        // Across twelve tries the body must be shown at least once but not every time.
        for (int i = 0; i < 12; i++)
        {
            tunnel.Disable();
            tunnel.Enable();
            Assert.Equal(new Vector3(5, 0, 0), tunnel.transform.localPosition);
            EngineHost.Run(0.5f);
            Assert.Equal(body.enabled ? 1f : 0f, tunnel.transform.localPosition.z, 3);
            if (body.enabled)
            {
                shown++;
                Assert.Equal(-1.5f, wheel.GetSpeed());
            }
        }
        Assert.InRange(shown, 1, 11);

        TunnelObj2 mover = Placed<TunnelObj2>()[0];
        int moving = 0;
        // Each Enable makes the second mover either stand still or move 0.1 in z per 0.1 s step.
        // Both outcomes must occur across twelve tries, and Disable hides its model.
        for (int i = 0; i < 12; i++)
        {
            mover.Disable();
            mover.Enable();
            from = mover.transform.position;
            EngineHost.Step(0.1f);
            float step = mover.transform.position.z - from.z;
            Assert.True(step == 0 || Math.Abs(step - 0.1f) < 1e-4f);
            moving += step > 0 ? 1 : 0;
        }
        Assert.InRange(moving, 1, 11);
        mover.Disable();
        Assert.False(mover.model.activeSelf);
    }

    [Fact]
    public void BallThrownOnceTowardCentreAndKickedByPlayer()
    {
        RaceTests.Start();
        EngineHost.Run(0.2f);
        SoccerBall ball = Placed<SoccerBall>()[0];
        Rigidbody body = ball.GetComponent<Rigidbody>();
        // The ball starts at (4, 0, 30). It stays kinematic without gravity until some time
        // between 2.8 and 3.1 s, when it is thrown toward the centre at (-5, 8, -10), a velocity
        // still unchanged half a second later.
        Assert.Equal(new Vector3(4, 0, 30), ball.transform.position);
        EngineHost.Run(2.6f);
        Assert.True(body.isKinematic);
        Assert.False(body.useGravity);
        EngineHost.Run(0.3f);
        Assert.False(body.isKinematic);
        Assert.True(body.useGravity);
        Assert.Equal(new Vector3(-5, 8, -10), body.velocity);
        EngineHost.Run(0.5f);
        Assert.Equal(new Vector3(-5, 8, -10), body.velocity);

        // An enemy collision leaves the velocity alone. A player collision sets y to 28 and z to
        // 10 and moves x by 20 from -5, so x is 15 or -25.
        ball.gameObject.SendMessage("OnCollisionEnter", new Collision(ShopCharacter.Instance.GetEnemy()));
        Assert.Equal(new Vector3(-5, 8, -10), body.velocity);
        ball.gameObject.SendMessage("OnCollisionEnter", new Collision(ShopCharacter.Instance.GetPlayer()));
        Assert.Equal(28f, body.velocity.y);
        Assert.Equal(10f, body.velocity.z);
        Assert.Equal(20f, Math.Abs(body.velocity.x + 5));

        ball.gameObject.SetActive(false);
        // With the parent's fifth child moved to (-4, 0, 10), re-enabling the ball resets it to
        // kinematic and at rest. The next step throws it with x mirrored to +5.
        ball.transform.parent.GetChild(4).localPosition = new Vector3(-4, 0, 10);
        ball.gameObject.SetActive(true);
        Assert.True(body.isKinematic);
        Assert.Equal(Vector3.zero, body.velocity);
        EngineHost.Step(0.1f);
        Assert.Equal(new Vector3(5, 8, -10), body.velocity);
    }

    [Fact]
    public void WheelsTurnEverySecondFrameOnlyNearPlayer()
    {
        Scene.Load();
        GameObject piece = Pool().GetAvailableObject();
        piece.SetActive(true);
        WheelRotation wheel = piece.GetComponentInChildren<WheelRotation>();
        // The wheel turns only on every second frame: nothing after the first 0.1 s step, 25.2
        // degrees after the second. DisableRotation holds that angle, and speed -1.5 brings it to
        // 297 within 1/15 s.
        wheel.EnableRotation();
        EngineHost.Step(0.1f);
        Assert.Equal(0f, wheel.transform.localEulerAngles.x);
        EngineHost.Step(0.1f);
        Assert.Equal(25.2f, wheel.transform.localEulerAngles.x, 2);
        wheel.DisableRotation();
        EngineHost.Run(1);
        Assert.Equal(25.2f, wheel.transform.localEulerAngles.x, 2);
        wheel.EnableRotation(-1.5f);
        EngineHost.Run(1f / 15);
        Assert.Equal(297f, wheel.transform.localEulerAngles.x, 2);

        GameController.Instance.Play();
        EngineHost.Step(0.1f);
        TunnelObj tunnel = Placed<TunnelObj>()[1];
        wheel = tunnel.GetComponentInChildren<WheelRotation>();
        wheel.EnableRotation();
        Quaternion from = wheel.transform.localRotation;
        EngineHost.Run(1f / 15);
        Assert.NotEqual(from, wheel.transform.localRotation);
        // Moving the tunnel train to local x 12 puts its wheels far enough from the player that
        // they stop turning.
        tunnel.transform.localPosition = new Vector3(12, 0, 0);
        from = wheel.transform.localRotation;
        EngineHost.Run(1);
        Assert.Equal(from, wheel.transform.localRotation);
    }

    [Fact]
    public void PropRotationRerolledWithinRangeOnEnable()
    {
        Scene.Load();
        GameObject piece = Pool().GetAvailableObject();
        PropRangedRandomRotationY prop = piece.GetComponentsInChildren<PropRangedRandomRotationY>(true)[0];
        // Starting from -1 makes the first comparison pass. Each later enable must roll a new y
        // within 0 to 90 degrees while x stays 0.
        float last = -1;
        for (int i = 0; i < 5; i++)
        {
            piece.SetActive(true);
            float y = prop.transform.eulerAngles.y;
            Assert.InRange(y, 0f, 90f);
            Assert.NotEqual(last, y);
            Assert.Equal(0f, prop.transform.eulerAngles.x, 3);
            last = y;
            piece.SetActive(false);
        }
    }
}
