/*
 * Checks that DialoguePlayer loads the test XML's dialogues for its level and that GUIManager
 * shows their lines in turn, with their colours and timings. It also checks that OpenDiag with -1
 * and its flags picks the last two dialogues, used for faint and game over.
 */
using UnityEngine;
using Xunit;

public class DialogueTest : SceneTest
{
    [Fact]
    public void DialoguePlaysItsLinesInTurn()
    {
        Host.Build(() => Dialogues());
        Host.Frame();
        GUIManager.OpenDiag();
        Host.Frame();
        // Dialogue 0 of level 2 opens on Hello, and colour index 0 is drawn black.
        Assert.Equal((0, 0, "Hello"), (GUIManager.GetDiag(), GUIManager.GetLine(), Box));
        Assert.Equal(Color.black, GUI.boxes[0].color with { a = 1 });

        // The line's duration counts from full opacity.
        while (GUI.boxes[0].color.a < 1)
            Host.Frame();
        Host.Run(0.9f);
        Assert.Equal(0, GUIManager.GetLine());
        Host.Run(0.2f);
        Assert.Equal(1, GUIManager.GetLine());
        Assert.Equal("Hello", Box);

        Host.Run(1);
        Assert.Equal((2, "Bye"), (GUIManager.GetLine(), Box));
        Assert.Equal(Color.red, GUI.boxes[0].color with { a = 1 });

        // After Bye the dialogue stays open for a further 4.5 to 6 seconds, then closes and draws
        // no boxes.
        Host.Run(4.5f);
        Assert.True(GUIManager.showDiag);
        Host.Run(1.5f);
        Assert.False(GUIManager.showDiag);
        Assert.Empty(GUI.boxes);
    }

    [Fact]
    public void PlayerReadsItsLevelAndFaintAndGameOverTakeTheLastDialogues()
    {
        Host.Build(() => Dialogues(1));
        // Level 1 has a single dialogue with a single line.
        Assert.Equal("Level one", Assert.Single(Assert.Single(DialoguePlayer.LevelDialogues)));

        Host.Build(() => Dialogues(2));
        Assert.Equal(4, DialoguePlayer.LevelDialogues.Count);
        Host.Frame();
        // OpenDiag(-1, false, true) should open the second-to-last dialogue, Faint, and
        // OpenDiag(-1, true) the last one, Over.
        GUIManager.OpenDiag(-1, false, true);
        Host.Frame();
        Assert.Equal((2, "Faint"), (GUIManager.GetDiag(), Box));
        GUIManager.OpenDiag(-1, true);
        Host.Frame();
        Assert.Equal((3, "Over"), (GUIManager.GetDiag(), Box));
    }
}
