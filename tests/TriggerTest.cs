/*
 * Checks the trigger components DiagLauncher, Activator, ChangeLevel and LevelStart against the
 * player and a rock that is not the player. Tests place a trigger box at z 5, move bodies into it
 * by setting their positions, and step time to check each component's delay before it acts.
 */
using UnityEngine;
using Xunit;
using static Level;

public class TriggerTest : SceneTest
{
    [Fact]
    public void DiagLauncherOpensItsDialogueOnceForThePlayer()
    {
        GameObject player = null, rock = null;
        Host.Build(() =>
        {
            Dialogues();
            player = Player(0);
            Add<IBControls>(player, c => c.enabled = false);
            rock = Rock();
            // The launcher uses a delay of 1 s, and the rock entering it must not open anything.
            Add<DiagLauncher>(Trigger("Launcher", 5), d => { d.diagNumber = 1; d.delay = 1; });
        });
        Host.Frame();
        rock.transform.position = new Vector3(0, 1, 5);
        Host.Run(2);
        Assert.False(GUIManager.showDiag);

        // The player enters, leaves after 0.5 s and comes back 0.1 s later. The dialogue is
        // expected between 0.95 and 1.05 s after the first entry. Once closed, it must not open
        // again.
        player.transform.position = new Vector3(0, 1, 5);
        Host.Run(0.5f);
        player.transform.position = Vector3.zero;
        Host.Run(0.1f);
        player.transform.position = new Vector3(0, 1, 5);
        Host.Run(0.35f);
        Assert.False(GUIManager.showDiag);
        Host.Run(0.1f);
        Assert.Equal((1, "Launched"), (GUIManager.GetDiag(), Box));

        GUIManager.CloseDiag();
        Host.Run(2);
        Assert.False(GUIManager.showDiag);
    }

    [Fact]
    public void ActivatorWakesItsObjectWhenTheMainCameraEnters()
    {
        GameObject player = null, rock = null, hidden = null;
        Host.Build(() =>
        {
            player = Player(0);
            rock = Rock();
            hidden = Make("Hidden");
            // The object starts inactive, and only the player entering activates it, between 0.9
            // and 1.1 s later.
            hidden.active = false;
            Add<Activator>(Trigger("Activator", 5), a => { a.objectToActivate = hidden; a.delay = 1; });
        });
        Host.Frame();
        rock.transform.position = new Vector3(0, 1, 5);
        Host.Run(2);
        Assert.False(hidden.active);

        player.transform.position = new Vector3(0, 1, 5);
        Host.Run(0.9f);
        Assert.False(hidden.active);
        Host.Run(0.2f);
        Assert.True(hidden.active);
    }

    [Fact]
    public void ChangeLevelFadesOutThenLoadsItsLevel()
    {
        string loaded = null;
        Host.LevelBuilder = level => { loaded = level; Dialogues(); };
        GameObject player = null;
        Host.Build(() =>
        {
            Dialogues();
            player = Player(0);
            Add<IBControls>(player, c => c.enabled = false);
            // fadeSpeed 1 fades out over about a second, and level 2 loads through LevelBuilder
            // between 1.4 and 1.6 s, destroying the old player. The dialogue opened before leaving
            // must not be showing in the new level.
            Add<ChangeLevel>(Trigger("Exit", 5), c => { c.levelName = "2"; c.fadeSpeed = 1; c.delayAfterFadeOut = 0.5f; });
        });
        Host.Frame();
        GUIManager.OpenDiag(1);
        player.transform.position = new Vector3(0, 1, 5);
        Host.Run(0.5f);
        Assert.InRange(Fade, 0.4f, 0.6f);
        Host.Run(0.9f);
        Assert.Equal(1, Fade);
        Assert.Null(loaded);
        Host.Run(0.2f);
        Assert.Equal("2", loaded);
        Assert.Equal("2", Application.loadedLevelName);
        Assert.False(player);

        // The new level starts with no dialogue showing.
        Host.Frame();
        Assert.False(GUIManager.showDiag);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void LevelStartFadesInAndOpensTheFirstDialogue(int fadeInline)
    {
        Host.Build(() =>
        {
            Dialogues();
            Add<LevelStart>(Make("Start"), s => { s.dialogueAtStart = true; s.fadeTime = 2; s.FadeInline = fadeInline; });
        });
        Host.Frame();
        Assert.Equal(1, Fade);
        Host.Run(1);
        Assert.Equal((0, "Hello"), (GUIManager.GetDiag(), Box));
        Host.Run(1.5f);
        Assert.Equal(fadeInline == 0 ? 0.25f : 1, Fade, 0.02f);

        // With FadeInline the fade waits for that line, then runs after its delay.
        while (GUIManager.GetLine() < fadeInline)
            Host.Frame();
        Host.Run(3.1f);
        Assert.Equal(0, Fade);
    }
}
