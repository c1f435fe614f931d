/*
 * Drives the player's input components, the pad's vibration, joystick look, wall walking, path
 * following and the sphere's whisper and noise components through Host's simulated frames, then
 * asserts on the state they leave. Each test builds its scene with Host.Build, sets axes and
 * buttons or moves objects, and advances time with Host.Frame, Host.Run or RunUntil before
 * checking. Tests zero an axis before testing another input, and release a button before pressing
 * it again so the next frame sees a new press.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using XInputDotNetPure;
using Xunit;
using static Level;

public class ControlsTest : SceneTest
{
    [Fact]
    public void ControlsSwitchTheLookWantAimAndQuit()
    {
        GameObject player = null;
        // player is assigned inside the build callback, so the component lookups below must come
        // after Host.Build returns.
        Host.Build(() => { Dialogues(); player = Level.Player(false); });
        var mouse = player.GetComponent<MouseLook>();
        var stick = player.GetComponent<JoystickLook>();
        var carrier = player.GetComponent<WeaponCarrier>();
        // Any mouse motion should hand look control to MouseLook and disable JoystickLook on the
        // next frame.
        Host.SetAxis("Mouse X", 0.1f);
        Host.Frame();
        Assert.True(mouse.enabled && !stick.enabled);
        Host.SetAxis("Mouse X", 0);
        // Mouse X is zeroed first so that only the right stick is moving, which should swap the
        // two look components back.
        Host.SetAxis("Right Horizontal", 0.1f);
        Host.Frame();
        Assert.True(!mouse.enabled && stick.enabled);
        // A fully pulled left trigger sets wantedToAim, and letting it go clears it again one
        // frame later.
        Host.SetAxis("Left Trigger", 1);
        Host.Frame();
        Assert.True(carrier.wantedToAim);
        Host.SetAxis("Left Trigger", 0);
        Host.Frame();
        Assert.False(carrier.wantedToAim);

        // While HeartHolder is disabled, Escape must not request a quit.
        player.GetComponent<HeartHolder>().enabled = false;
        Host.SetButton("Escape Key", true);
        Host.Frame();
        Assert.False(Host.QuitRequested);
        player.GetComponent<HeartHolder>().enabled = true;
        // Escape is released and pressed again so this frame registers a new press.
        Host.SetButton("Escape Key", false);
        Host.SetButton("Escape Key", true);
        Host.Frame();
        Assert.True(Host.QuitRequested);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void APriorRumbleCancelsThePendingStop(bool prior)
    {
        IBControls controls = null;
        // IBControls is added disabled, and the test reaches it only through setVibration.
        Host.Build(() => controls = Add<IBControls>(Make("Pad"), c => c.enabled = false));
        // Trace: a 0.5 rumble for 1 s is started at t=0, so its stop is due at t=1.0. At t=0.5 a
        // 0.2 rumble for 1 s is started, due to stop at t=1.5. At t=1.1 the motor still reads 0.2
        // only when prior is true; otherwise the first stop has already zeroed it. By t=1.6 both
        // cases are zero.
        controls.setVibration(0.5f, 0.5f, 1);
        Host.Run(0.5f);
        controls.setVibration(0.2f, 0.2f, 1, prior);
        Host.Run(0.6f);
        Assert.Equal(prior ? 0.2f : 0, GamePad.LeftMotor);
        Host.Run(0.5f);
        Assert.Equal(0, GamePad.LeftMotor);
    }

    [Theory]
    [InlineData(false, 60)]
    [InlineData(true, 300)]
    public void RightStickTurnsYawAndClampedPitch(bool invertY, float pitch)
    {
        JoystickLook look = null;
        // Full right stick on both axes for one second should give 100 degrees of yaw, so the turn
        // rate is 100 degrees per second. Pitch stops at 60, or at 300 when inverted, which is -60
        // in Unity's 0–360 euler range, so pitch is clamped while yaw is not.
        Host.Build(() => look = Add<JoystickLook>(Make("Head"), j => j.invertY = invertY));
        Host.SetAxis("Right Horizontal", 1);
        Host.SetAxis("Right Vertical", 1);
        Host.Run(1);
        Assert.Equal(100, look.transform.localEulerAngles.y, 0.5f);
        Assert.Equal(pitch, look.transform.localEulerAngles.x, 0.5f);
    }

    [Fact]
    public void WallWalkerPushesThroughTheNearbyDoorWall()
    {
        GameObject player = null;
        DoorWall door = null, other = null;
        // Each call rebuilds the whole scene, with the player at the given z and door walls built
        // from 20 and 60.
        void Build(float z) => Host.Build(() =>
        {
            player = Level.Player(false);
            player.transform.position = new Vector3(0, 1, z);
            door = Level.DoorWall(20);
            other = Level.DoorWall(60);
        });
        Build(18);
        var walker = player.GetComponent<WallWalker>();
        var blur = player.GetComponent<BlurEffect>();
        var wall = door.GetComponentInChildren<Renderer>().material;
        Host.Frame();
        // At z 18, two units short of the first wall, the walker should pick that wall as
        // nearbyWall.
        Assert.Equal(door, walker.nearbyWall);
        player.GetComponent<HeartHolder>().enabled = false;
        // A Space KeyDown is injected through Event.current and the previous event is restored
        // afterwards. With HeartHolder disabled, no argh clip may play.
        var repaint = Event.current;
        Event.current = new Event { type = EventType.KeyDown, keyCode = KeyCode.Space };
        Host.Frame();
        Event.current = repaint;
        Assert.DoesNotContain(AudioSource.played, p => p.clip.name.StartsWith("argh"));
        player.GetComponent<HeartHolder>().enabled = true;
        // nearbyWall is forced to the far wall while the player stands at z 10, and the walker is
        // expected to keep it there.
        walker.nearbyWall = other;
        player.transform.position = new Vector3(0, 1, 10);
        Host.Frame();
        Assert.Equal(other, walker.nearbyWall);
        player.transform.position = new Vector3(0, 1, 18);
        Host.Frame();

        // Pressing X at z 18 should play an argh clip at volume 0.2 and blur the view while the
        // wall's alpha drops to 0.2. It should leave the player past z 20.25 with tension between
        // 3.9 and 4.
        Host.SetButton("X", true);
        Host.Frame();
        Assert.Contains(AudioSource.played, p => p.clip.name.StartsWith("argh") && p.volume == 0.2f);
        RunUntil(() => blur.enabled);
        Assert.Equal(0.2f, wall.color.a);
        RunUntil(() => !blur.enabled);
        Assert.Equal(1, wall.color.a);
        Assert.True(player.transform.position.z > 20.25f);
        Assert.InRange(player.GetComponent<HeartHolder>().tension, 3.9f, 4);
        // The walk counts as finished once nearbyWall is cleared and no Cube object is left, which
        // should fall between 9 and 15 s of game time.
        RunUntil(() => !walker.nearbyWall && !Host.Objects.Any(g => g.name == "Cube"));
        Assert.InRange(Time.time, 9, 15);

        // Starting from the far side at z 22, X should carry the player back below z 20 within
        // half a second.
        Build(22);
        Host.Frame();
        Host.SetButton("X", false);
        Host.SetButton("X", true);
        Host.Run(0.5f);
        Assert.True(player.transform.position.z < 20);
    }

    [Fact]
    public void LineFollowerWalksItsPathFacingTheWayAndLoops()
    {
        LineFollower follower = null;
        Host.Build(() =>
        {
            // The path runs 4 units along +z from A to B, then 3 units along +x to C.
            var path = new[] { Make("A").transform, Make("B", 0, 0, 4).transform, Make("C", 3, 0, 4).transform };
            follower = Add<LineFollower>(Make("Walker"), l => l.path = path);
        });
        void At(float x, float z, Vector3 facing)
        {
            Assert.True(Vector3.Distance(new Vector3(x, 0, z), follower.transform.position) < 0.1f);
            Assert.True(Vector3.Angle(facing, follower.transform.forward) < 1);
        }
        // At about 2 units per second the walker is 2 units up the first leg at 1.02 s. By 2.52 s
        // it has turned at B and is 1 unit towards C, facing +x. By 4.02 s it has passed C and
        // started again from A, facing +z.
        Host.Run(1.02f);
        At(0, 2, Vector3.forward);
        Host.Run(1.5f);
        At(1, 4, Vector3.right);
        Host.Run(1.5f);
        At(0, 0.96f, Vector3.forward);
    }

    [Fact]
    public void SphereWhispersEveryTwoToSixSecondsAndNoiseKeepsRecolouring()
    {
        GUITexture noise = null;
        Host.Build(() =>
        {
            var sphere = Make("Sphere");
            Add<AudioSource>(sphere);
            Add<SphereSounds>(sphere, s => (s.stay_01, s.stay_02, s.with_me, s.with_us) =
                (new AudioClip { name = "whisper 1" }, new AudioClip { name = "whisper 2" }, new AudioClip { name = "whisper 3" }, new AudioClip { name = "whisper 4" }));
            noise = Add<GUITexture>(Make("Noise"));
            Add<RandomizeColor>(noise.gameObject);
        });
        // Each of 50 frames must keep every colour channel within 0.1–0.9. Only 8 to 11 distinct
        // colours are expected, so the colour changes only every few frames.
        var colours = new HashSet<Color>();
        for (int i = 0; i < 50; i++, colours.Add(noise.color))
        {
            Host.Frame();
            Assert.All(new[] { noise.color.r, noise.color.g, noise.color.b }, c => Assert.InRange(c, 0.1f, 0.9f));
        }
        Assert.InRange(colours.Count, 8, 11);

        // Over 40 seconds the first whisper should come at about 1.02 s and each later one 2 to 6
        // s after the one before. More than one of the four clips should be used.
        var whispers = Plays("whisper", 40);
        Assert.Equal(1.02f, whispers[0], 0.03f);
        Assert.All(whispers.Zip(whispers.Skip(1), (a, b) => b - a), gap => Assert.InRange(gap, 2, 6.05f));
        Assert.True(AudioSource.played.Select(p => p.clip).Distinct().Count() > 1);
    }
}
