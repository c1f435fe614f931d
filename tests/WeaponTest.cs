/*
 * Exercises WeaponCarrier and Weapon: equipping on a dialogue line, which targets register, the
 * aiming sphere's pulse and colour, and hits, sounds, rumble and tension from shots. It also
 * checks that equipping a second weapon drops the first. Build makes a player and a weapon, held
 * when asked, an enemy at z 10 with a Blood prefab, and a cold targetable heat-source lamp beside
 * it.
 */
using System;
using System.Linq;
using UnityEngine;
using XInputDotNetPure;
using Xunit;
using static Level;

public class WeaponTest : SceneTest
{
    GameObject player, enemy;
    HeartHolder heart;
    Weapon weapon;
    HeatSource lamp;

    static Targetable Target(string name, float x, float z)
    {
        var target = Make(name, x, 1, z);
        Add<SphereCollider>(target);
        return Add<Targetable>(target);
    }

    void Build(bool held)
    {
        Host.Build(() =>
        {
            Dialogues();
            player = Level.Player(false);
            heart = player.GetComponent<HeartHolder>();
            weapon = Level.Weapon();
            if (held)
                player.GetComponent<WeaponCarrier>().equipedWeapon = weapon;
            var blood = Host.Prefab(Make("Blood"));
            enemy = Target("Enemy", 0, 10).gameObject;
            Add<Destroyable>(enemy, d => d.BloodSystem = blood);
            lamp = Add<HeatSource>(Add<ParticleSystem>(Target("Lamp", 2, 10).gameObject).gameObject, h => h.heatLevel = 0);
        });
        Host.Frame();
    }

    /// <summary>
    /// Sphere finds the aiming sphere by name, Green reports its hit colour, and Shots counts the
    /// shoot clips played so far.
    /// </summary>
    static GameObject Sphere => Host.Objects.First(g => g.name == "Aiming Sphere");
    static bool Green => Sphere.renderer.material.color.Equals(Color.green);
    static int Shots => AudioSource.played.Count(p => p.clip.name.StartsWith("shoot"));

    /// <summary>
    /// Fire1 is held for exactly one frame, so each call is a separate press.
    /// </summary>
    static void Fire()
    {
        Host.SetButton("Fire1", true);
        Host.Frame();
        Host.SetButton("Fire1", false);
    }

    [Fact]
    public void WeaponEquipsOnItsDialogueLineAndFollowsTheCamera()
    {
        Build(false);
        GUIManager.OpenDiag();
        RunUntil(() => GUIManager.GetLine() == 1);
        Host.Frame();
        Assert.True(weapon.isEquiped);
        player.transform.position = new Vector3(5, 1, 0);
        Host.Run(0.5f);
        Assert.InRange(Vector3.Distance(weapon.transform.position, player.transform.position), 0.3f, 0.4f);
    }

    [Fact]
    public void OnlyTargetsAheadOnScreenAndInTheClearRegister()
    {
        Targetable front = null;
        Host.Build(() =>
        {
            player = Level.Player(false);
            front = Target("Front", 0, 10);
            Target("Behind", 0, -10);
            Target("Hidden", -4, 10);
            Target("Aside", 20, 2);
            Add<BoxCollider>(Make("Block", -2, 1, 5));
        });
        Host.Run(0.1f);
        // Only Front counts: Behind is behind the camera, Hidden is covered by the block at x -2,
        // and Aside is off screen.
        Assert.Equal(new[] { front }, player.GetComponent<WeaponCarrier>().GetTargetsOnScreen());
    }

    [Fact]
    public void AimedGreenShotsHitWithTheShotsSoundAnimationRumbleAndTension()
    {
        Build(true);
        // Holding Fire2 puts the sphere on the enemy, pulsing in scale between 0.4 and 4.4, and
        // green only at 1.2 or below.
        Host.SetButton("Fire2", true);
        Host.Run(0.1f);
        float least = 9, most = 0;
        for (int i = 0; i < 100; i++, Host.Frame())
        {
            float size = Sphere.transform.localScale.x;
            (least, most) = (Math.Min(least, size), Math.Max(most, size));
            Assert.Equal(size <= 1.2f, Green);
        }
        Assert.Equal(0.4f, least, 0.01f);
        Assert.Equal(4.4f, most, 0.01f);
        Assert.Equal(enemy.transform.position, Sphere.transform.position);

        RunUntil(() => Green);
        // A green shot destroys the enemy and leaves Blood where it stood. It plays one shoot
        // sound at 0.5 and rumbles the motors at 0.1 and 0.3. It adds about 0.5 tension.
        Fire();
        Assert.False(enemy);
        Assert.Equal(new Vector3(0, 1, 10), Host.Objects.Single(g => g.name == "Blood").transform.position);
        Assert.Equal((1, 0.5f), (Shots, AudioSource.played.Last(p => p.clip.name.StartsWith("shoot")).volume));
        var animation = weapon.GetComponentInChildren<Animation>();
        var shot = new[] { "shoot_01", "shoot_02", "shoot_03" }.Select(n => animation[n]).Single(s => animation.IsPlaying(s.name));
        // The shoot animation's speed is max(1, length / 0.6), so it lasts at most 0.6 s; a 1.2 s
        // clip plays at speed 2.
        Assert.Equal(Math.Max(1, shot.length / 0.6f), shot.speed, 0.001f);
        Assert.Equal((0.1f, 0.3f), (GamePad.LeftMotor, GamePad.RightMotor));
        Assert.InRange(heart.tension, 0.45f, 0.5f);

        // After 0.7 s a second green shot, at the lamp, heats it to 10 and disables its
        // Targetable.
        Host.Run(0.7f);
        RunUntil(() => Green);
        Fire();
        Assert.Equal(10, lamp.heatLevel);
        Assert.False(lamp.GetComponent<Targetable>().enabled);
    }

    [Fact]
    public void RedUnaimedOrTooSoonShotsHitNothing()
    {
        Build(true);
        Host.SetButton("Fire2", true);
        Host.Run(0.7f);
        RunUntil(() => !Green);
        // A red shot still plays its sound but hits nothing and adds no tension.
        heart.tension = 5;
        Fire();
        Assert.True(enemy);
        Assert.Equal(1, Shots);
        Assert.InRange(heart.tension, 4.9f, 5);

        // Unaimed, neither shot hits, and only one shoot sound is played for two presses a frame
        // apart.
        Host.SetButton("Fire2", false);
        Host.Run(1);
        Fire();
        Fire();
        Assert.True(enemy);
        Assert.Equal(2, Shots);
    }

    [Fact]
    public void AnotherWeaponEquippedOnTheWalkDropsTheFirstBehind()
    {
        // Equipping another weapon while walking drops the first one, which is left more than a
        // unit behind the player.
        Build(true);
        Host.SetAxis("Vertical", 1);
        Host.Run(0.5f);
        var other = Level.Weapon();
        player.GetComponent<WeaponCarrier>().Equip(other);
        Host.Run(0.5f);
        Assert.True(other.isEquiped && !weapon.isEquiped);
        Assert.True(weapon.transform.position.z < player.transform.position.z - 1);
    }
}
