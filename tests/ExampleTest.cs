/*
 * Loads level 1 from the Dialogues.xml beside the test binary through Level.Build and walks
 * forward, expecting dialogue 1 to open between 1.6 and 1.8 seconds.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class ExampleTest : SceneTest
{
    [Fact]
    public void WalkingForwardIntoTheLauncherOpensItsDialogue()
    {
        Level.Dialogues = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Dialogues.xml"));
        Host.LevelBuilder = Level.Build;
        Host.Load("1");
        Host.SetAxis("Vertical", 1);
        Host.Run(1.6f);
        Assert.NotEqual(1, GUIManager.GetDiag());
        Host.Run(0.2f);
        Assert.Equal((1, "You should not be here."), (GUIManager.GetDiag(), Box));
    }
}
