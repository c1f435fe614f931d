using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Level;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a cleared scene, with the engine's log silenced.</summary>
public abstract class SceneTest
{
    protected const string Xml = @"<Dialogues>
  <Level number=""1""><Diag><Line duration=""1"" color=""0"">Level one</Line></Diag></Level>
  <Level number=""2"">
    <Diag><Line duration=""1"" color=""0"">Hello</Line><Line duration=""1"" color=""0"">[...]</Line><Line duration=""1"" color=""1"">Bye</Line></Diag>
    <Diag><Line duration=""2"" color=""1"">Launched</Line></Diag>
    <Diag><Line duration=""1"" color=""0"">Faint</Line></Diag>
    <Diag><Line duration=""1"" color=""0"">Over</Line></Diag>
  </Level>
</Dialogues>";

    protected SceneTest()
    {
        Console.SetError(TextWriter.Null);
        Host.Clear();
        GUIManager.CloseDiag();
        HeartHolder.TensionPercentage = 0;
        HeatSource.AllHeatSources = null;
        ChangeLevel.isChangingLevel = false;
    }

    /// <summary>DialoguePlayer reading the test XML, and GUIManager.</summary>
    protected static void Dialogues(int level = 2)
    {
        var g = Make("Dialogues");
        Add<DialoguePlayer>(g, d => { d.GameAsset = new TextAsset(Xml); d.currentLevel = level; });
        Add<GUIManager>(g, m => m.skin = new GUISkin());
    }

    /// <summary>The player's body and camera, facing +z.</summary>
    protected static GameObject Player(float z = 0)
    {
        var player = Make("Player", 0, 1, z);
        player.layer = LayerMask.NameToLayer("Player");
        Add<CharacterController>(player);
        Add<Camera>(player);
        return player;
    }

    protected static GameObject Trigger(string name, float z) => Box(name, z, new Vector3(4, 2, 1), true);

    /// <summary>A solid body off to the side, that is not the player.</summary>
    protected static GameObject Rock()
    {
        var rock = Make("Rock", 10, 1, 0);
        Add<SphereCollider>(rock);
        return rock;
    }

    /// <summary>Runs frames until the condition holds, for at most a few minutes of game time.</summary>
    protected static void RunUntil(Func<bool> condition)
    {
        for (int limit = Time.frameCount + 20000; !condition() && Time.frameCount < limit;)
            Host.Frame();
    }

    /// <summary>Runs the frames and gives the times at which a clip so named was played.</summary>
    protected static List<float> Plays(string clip, float seconds)
    {
        var times = new List<float>();
        for (int frames = (int)Math.Round(seconds / Time.deltaTime); frames > 0; frames--)
        {
            int before = AudioSource.played.Count;
            Host.Frame();
            if (AudioSource.played.Skip(before).Any(p => p.clip.name.StartsWith(clip)))
                times.Add(Time.time);
        }
        return times;
    }

    protected static string Box => GUI.boxes.Count > 0 ? GUI.boxes[0].text : null;
    protected static float Fade => iTween.CameraFadeAdd().GetComponent<GUITexture>().color.a;
}
