// The level as a Unity scene would hold it (scenes are not written here): its objects built from the
// game's classes, as the Unity player would load them. Level "2" is the same place, as the last level.
using System;
using UnityEngine;

public static class Level
{
    /// <summary>The dialogue XML that DialoguePlayer reads.</summary>
    public static string Dialogues;

    public static GameObject Make(string name, float x = 0, float y = 0, float z = 0, GameObject parent = null)
    {
        var g = new GameObject(name);
        g.transform.parent = parent ? parent.transform : null;
        g.transform.position = new Vector3(x, y, z);
        return g;
    }

    public static T Add<T>(GameObject g, Action<T> set = null) where T : Component, new()
    {
        var component = g.AddComponent<T>();
        set?.Invoke(component);
        return component;
    }

    public static GameObject Box(string name, float z, Vector3 size, bool trigger, GameObject parent = null)
    {
        var box = Make(name, 0, 1, z, parent);
        Add<BoxCollider>(box, b => { b.size = size; b.isTrigger = trigger; });
        return box;
    }

    static GameObject Solid(string name, float x, float y, float z)
    {
        var solid = Make(name, x, y, z);
        Add<Renderer>(solid);
        Add<SphereCollider>(solid);
        return solid;
    }

    // Sound and animation clips are blank placeholders.
    static AudioClip Clip(string name) => new AudioClip { name = name };

    /// <summary>The player at (0, 1, 0) facing +z, with the prefab of its aiming sphere.</summary>
    public static GameObject Player(bool lastLevel)
    {
        var aimingSphere = Host.Prefab(Make("Aiming Sphere"));
        Add<Renderer>(aimingSphere);

        var player = Make("Player", 0, 1, 0);
        player.layer = LayerMask.NameToLayer("Player");
        Add<CharacterController>(player);
        Add<Camera>(player);
        Add<AudioSource>(player);
        Add<ParticleSystem>(player);
        Add<Fisheye>(player);
        Add<BlurEffect>(player, b => b.enabled = false);
        Add<HeatSource>(player);
        Add<HeartHolder>(player, h => { h.beatSound = Clip("beat"); h.maxFaint = 2; h.isTheLastLevel = lastLevel; h.lineToStartLastLevelRoutine = 2; });
        Add<IBControls>(player);
        Add<WeaponCarrier>(player, w => w.AimingSphere = aimingSphere);
        Add<WallWalker>(player, w => { w.argh01 = Clip("argh01"); w.argh02 = Clip("argh02"); w.argh03 = Clip("argh03"); });
        Add<JoystickLook>(player);
        Add<MouseLook>(player);
        Add<FPSInputController>(player);
        return player;
    }

    /// <summary>The weapon lying ahead; its model holds the animation and the shot's sounds.</summary>
    public static Weapon Weapon()
    {
        var weapon = Make("Weapon", 0.5f, 0.2f, 1.5f);
        var model = Make("Weapon Model", 0.5f, 0.2f, 1.5f, weapon);
        Add<Animation>(model, a =>
        {
            a.AddClip(new AnimationClip { name = "shoot_01", length = 0.4f }, "shoot_01");
            a.AddClip(new AnimationClip { name = "shoot_02", length = 0.8f }, "shoot_02");
            a.AddClip(new AnimationClip { name = "shoot_03", length = 1.2f }, "shoot_03");
            a.AddClip(new AnimationClip { name = "idle", length = 2 }, "idle");
        });
        Add<AudioSource>(model);
        Add<DesertEagleSounds>(model, s => { s.shoot_01 = Clip("shoot_01"); s.shoot_02 = Clip("shoot_02"); });
        return Add<Weapon>(weapon, w => { w.equipingDiag = 0; w.equipingLine = 1; });
    }

    /// <summary>A door wall across the way: a zone 3 units deep each side, the wall and its trigger.</summary>
    public static DoorWall DoorWall(float z)
    {
        var doorWall = Make("Door Wall", 0, 1, z);
        Add<ChildTriggerZone>(Box("Door Zone", z, new Vector3(20, 2, 6), true, doorWall));
        var wall = Box("Wall", z, new Vector3(20, 4, 0.5f), false, doorWall);
        wall.layer = LayerMask.NameToLayer("Door Wall");
        Add<Renderer>(wall);
        Add<ChildTrigger>(Box("Wall Trigger", z, new Vector3(20, 4, 0.5f), true, doorWall));
        return Add<DoorWall>(doorWall);
    }

    public static void Build(string name)
    {
        bool last = name == "2";

        var blood = Host.Prefab(Make("Blood"));
        Add<ParticleSystem>(blood);
        var heatSeeker = Host.Prefab(Make("Heat Seeker"));
        Add<Renderer>(heatSeeker);
        Add<SphereCollider>(heatSeeker, s => { s.isTrigger = true; s.radius = 1; });
        Add<HeatSeeker>(heatSeeker);
        Add<FlockBehavior>(heatSeeker);

        Player(last);

        var story = Make("Dialogues");
        Add<DialoguePlayer>(story, d => { d.GameAsset = new TextAsset(Dialogues); d.currentLevel = last ? 2 : 1; });
        Add<GUIManager>(story, g => { g.skin = new GUISkin(); g.diagBox = new Rect(0, 0, 800, 60); });
        Add<LevelStart>(story, s => s.dialogueAtStart = true);

        Weapon();

        // In view ahead: an enemy and a lamp to shoot.
        var enemy = Solid("Enemy", -3, 1, 14);
        Add<Targetable>(enemy);
        Add<Destroyable>(enemy, d => d.BloodSystem = blood);
        var lamp = Solid("Lamp", 3, 2.5f, 12);
        Add<ParticleSystem>(lamp);
        Add<HeatSource>(lamp, h => { h.heatLevel = 0; h.decreaseHeatRate = 1; });
        Add<Targetable>(lamp);

        // To the left, seen only when the player turns.
        var hyperSphere = Solid("Hyper Sphere", -15, 1, 5);
        Add<AudioSource>(hyperSphere);
        Add<TensionHyper>(hyperSphere);
        Add<SphereSounds>(hyperSphere, s => { s.stay_01 = Clip("stay_01"); s.stay_02 = Clip("stay_02"); s.with_me = Clip("with_me"); s.with_us = Clip("with_us"); });

        // Along +z, in the order a walk meets them.
        var hiddenLight = Make("Hidden Light", 2, 3, 8);
        Add<Renderer>(hiddenLight);
        hiddenLight.active = false;
        Add<Activator>(Box("Activator", 4, new Vector3(20, 2, 1), true), a => { a.objectToActivate = hiddenLight; a.delay = 0.5f; });
        Add<DiagLauncher>(Box("Diag Launcher", 8, new Vector3(20, 2, 1), true), d => { d.diagNumber = 1; d.delay = 0.5f; });

        DoorWall(20);

        var generator = Make("Generator", 0, 2, 30);
        Add<Renderer>(generator);
        Add<BoxCollider>(generator);
        Add<Generator>(generator, g =>
        {
            g.model = heatSeeker;
            g.delay = 5;
            g.numberToCreate = 3;
            g.waves = 2;
            g.positionChangeRate = 1.5f;
            g.absorbLifeValue = 1;
            g.toTargetMaxMagnitude = 2;
        });

        Add<ChangeLevel>(Box("Change Level", 40, new Vector3(20, 4, 1), true), c => c.levelName = "2");

        var path = new[] { Make("Path 1", 6, 1, 10).transform, Make("Path 2", 6, 1, 25).transform, Make("Path 3", 10, 1, 18).transform };
        var wanderer = Make("Wanderer", 6, 1, 10);
        Add<Renderer>(wanderer);
        Add<LineFollower>(wanderer, l => l.path = path);

        var noise = Make("Noise");
        Add<GUITexture>(noise);
        Add<RandomizeColor>(noise);
        Add<GameEnd>(Make("Game End"));
    }
}
