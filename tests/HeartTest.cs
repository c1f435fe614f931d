/*
 * Exercises HeartHolder on a full player: tension decay and its cap, heartbeat rate and volume,
 * pad rumble, the fisheye swell, fainting above ninety percent, game over, and the last-level
 * ending. Build rebuilds the scene with dialogues and a player, lets the caller adjust HeartHolder
 * inside the build, and runs one frame so the components have started before a test changes
 * tension.
 */
using System;
using System.Linq;
using UnityEngine;
using XInputDotNetPure;
using Xunit;

public class HeartTest : SceneTest
{
    GameObject player;
    HeartHolder heart;

    /// <summary>
    /// The walking component is looked up by its name string, so it is reached only as a
    /// MonoBehaviour.
    /// </summary>
    MonoBehaviour Walking => (MonoBehaviour)player.GetComponent("FPSInputController");

    void Build(Action<HeartHolder> set = null)
    {
        Host.Build(() =>
        {
            Dialogues();
            player = Level.Player(false);
            heart = player.GetComponent<HeartHolder>();
            set?.Invoke(heart);
        });
        Host.Frame();
    }

    [Fact]
    public void TensionFallsAndTheHeartBeatsFasterAndStrongerWithIt()
    {
        Build();
        // Tension falls by about 1 per second. A value above maximumTension, 10 here, is cut back
        // to it on the next frame.
        heart.tension = 5;
        Host.Run(1);
        Assert.Equal(4, heart.tension, 0.05f);
        heart.tension = 15;
        Host.Frame();
        Assert.Equal(10, heart.tension);

        heart.tension = 0;
        // At zero tension, beats come 0.9 s apart at volume 0.2.
        var calm = Plays("beat", 2);
        Assert.Equal(0.9f, calm[1] - calm[0], 0.03f);
        Assert.Equal(0.2f, AudioSource.played.Last().volume, 0.01f);

        // At 500 of 1000, beats come 0.725 s apart at volume 0.7. Both motors rumble at 0.275 from
        // the frame they start and stop between 0.14 and 0.16 s later.
        heart.maximumTension = 1000;
        heart.tension = 500;
        var tense = Plays("beat", 2);
        Assert.Equal(0.725f, tense[2] - tense[1], 0.03f);
        RunUntil(() => GamePad.LeftMotor == 0);
        RunUntil(() => GamePad.LeftMotor > 0);
        Assert.Equal(0.7f, AudioSource.played.Last().volume, 0.01f);
        Assert.Equal(0.275f, GamePad.LeftMotor, 0.005f);
        Assert.Equal(GamePad.LeftMotor, GamePad.RightMotor);
        Host.Run(0.14f);
        Assert.NotEqual(0, GamePad.LeftMotor);
        Host.Run(0.02f);
        Assert.Equal(0, GamePad.LeftMotor);
    }

    [Fact]
    public void RaisedTensionHoldsTheFallBackAndSwellsTheFisheye()
    {
        Build();
        var fisheye = player.GetComponent<Fisheye>();
        // raiseTension(3) should lift tension to 3 and hold it there for 50 frames. The fisheye
        // strength peaks at 0.1 and is back to zero on both axes a second later.
        heart.raiseTension(3);
        float widest = 0;
        for (int i = 0; i < 50; i++, Host.Frame())
            widest = Math.Max(widest, fisheye.strengthX);
        Assert.InRange(heart.tension, 2.9f, 3);
        Assert.Equal(0.1f, widest, 0.001f);
        Host.Run(1);
        Assert.Equal((0f, 0f), (fisheye.strengthX, fisheye.strengthY));
    }

    [Fact]
    public void HeldAboveNinetyPercentThePlayerFaintsThenWakes()
    {
        Weapon weapon = null;
        Build(h =>
        {
            h.maximumTension = 1000;
            weapon = Level.Weapon();
            player.GetComponent<WeaponCarrier>().equipedWeapon = weapon;
        });
        var heat = player.GetComponent<HeatSource>();
        var controller = player.GetComponent<CharacterController>();
        // 990 of 1000 is above ninety percent, and the Faint dialogue opens between 6.6 and 6.8 s.
        // The player's controls are then disabled, the weapon is dropped with a rigidbody and the
        // controller is shrunk. About 10 s later everything is back, with heat 10 and tension 0.
        heart.tension = 990;
        Host.Run(6.6f);
        Assert.False(GUIManager.showDiag);
        Host.Run(0.2f);
        Assert.Equal((2, "Faint"), (GUIManager.GetDiag(), Box));

        Host.Run(3.4f);
        Assert.False(heart.enabled || Walking.enabled || player.GetComponent<JoystickLook>().enabled || weapon.isEquiped);
        Assert.True(weapon.rigidbody);
        Assert.Equal((0.01f, 0.01f), (controller.radius, controller.height));
        Host.Run(4);
        Assert.Equal((1f, 0f), (Fade, heat.heatLevel));

        Host.Run(2);
        Assert.True(heart.enabled && Walking.enabled && player.GetComponent<JoystickLook>().enabled);
        Assert.Equal((10f, 0f, 2f), (heat.heatLevel, heart.tension, controller.height));
        Host.Run(3.1f);
        Assert.Equal(0, Fade);
    }

    [Fact]
    public void FallingBackToNinetyPercentCancelsTheFaint()
    {
        Build();
        // 9.5 of the default 10 is above ninety percent, but tension falls below that before any
        // faint starts.
        heart.tension = 9.5f;
        Host.Run(11);
        Assert.False(GUIManager.showDiag);
        Assert.True(heart.enabled);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TheLastFaintIsAGameOverThatReloadsTheLevel(bool skip)
    {
        int loads = 0;
        // LevelBuilder counts reloads. With maxFaint 1, the held tension leads to the Over
        // dialogue by 16.2 s. The reload comes 12 s later, or about 2 s after Start skips the
        // dialogue.
        Host.LevelBuilder = _ => loads++;
        Build(h => { h.maximumTension = 1000; h.maxFaint = 1; });
        heart.tension = 990;
        Host.Run(16.2f);
        Assert.Equal((3, "Over"), (GUIManager.GetDiag(), Box));
        if (skip)
        {
            Host.SetButton("Start", true);
            Host.Frame();
            Assert.False(GUIManager.showDiag);
        }
        Host.Run(skip ? 1.9f : 11.8f);
        Assert.Equal(0, loads);
        Host.Run(0.2f);
        Assert.Equal(1, loads);
    }

    [Fact]
    public void TheLastLevelDrivesTensionUpThenEndsInWhite()
    {
        Build(h => { h.isTheLastLevel = true; h.lineToStartLastLevelRoutine = 1; h.invulnerable = true; });
        Host.Run(3);
        Assert.Equal(0, heart.tension);
        GUIManager.OpenDiag();
        RunUntil(() => GUIManager.GetLine() == 1);
        RunUntil(() => HeartHolder.TensionPercentage >= 0.9f);
        float atNinety = Time.time;
        RunUntil(() => !heart.enabled);
        Assert.Equal(10, Time.time - atNinety, 0.1f);
        Assert.Equal((3, false, false), (GUIManager.GetDiag(), player.GetComponent<IBControls>().enabled, Walking.enabled));
        Host.Run(10.1f);
        Assert.Equal(1, Fade);
        Assert.Equal(Color.white, iTween.CameraFadeAdd().GetComponent<GUITexture>().texture.GetPixel(0, 0));
    }
}
