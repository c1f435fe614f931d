/*
 * Covers the heat and tension components: TensionHyper raising tension when seen, HeatSource
 * cooling and particle fade, HeatSeeker raising the player's tension and choosing sources to
 * circle, FlockBehavior steering, and Generator spawning waves. Build makes a fresh player and
 * HeartHolder plus whatever the caller adds, then runs one frame. Look turns the player to a yaw
 * and runs a frame so that visibility is checked again.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Level;

public class HeatTest : SceneTest
{
    GameObject player;
    HeartHolder heart;

    void Build(System.Action more)
    {
        Host.Build(() =>
        {
            player = Level.Player(false);
            heart = player.GetComponent<HeartHolder>();
            more();
        });
        Host.Frame();
    }

    void Look(float yaw)
    {
        player.transform.localEulerAngles = new Vector3(0, yaw, 0);
        Host.Frame();
    }

    /// <summary>
    /// The sphere sits at x -10, so it is out of view at yaw 0 and straight ahead at yaw -90.
    /// </summary>
    static void Hyper() => Add<TensionHyper>(Add<SphereCollider>(Make("Hyper Sphere", -10, 1, 0)).gameObject);

    static HeatSource Source(float x, float heat)
    {
        var source = Make("Source", x, 1, 0);
        Add<ParticleSystem>(source);
        return Add<HeatSource>(source, h => h.heatLevel = heat);
    }

    static FlockBehavior Flocker(float x, float z, bool seeker = false)
    {
        var flocker = Make("Flocker", x, 1, z);
        Add<SphereCollider>(flocker, s => s.isTrigger = true);
        // seeker adds a HeatSeeker beside the FlockBehavior.
        if (seeker)
            Add<HeatSeeker>(flocker);
        return Add<FlockBehavior>(flocker);
    }

    [Fact]
    public void TensionHyperRaisesTensionEachTimeItComesIntoView()
    {
        // Each sighting adds 4 at once. Keeping the sphere in view adds nothing more and tension
        // only decays, so it must leave view and come back to add another 4.
        Build(Hyper);
        Host.Run(1);
        Assert.Equal(0, heart.tension);
        Look(-90);
        Assert.Equal(4, heart.tension, 0.01f);
        Host.Run(1);
        Assert.InRange(heart.tension, 3.9f, 4);
        Look(90);
        Look(-90);
        Assert.InRange(heart.tension, 7.8f, 8);
    }

    [Fact]
    public void TensionHyperTopsUpToEightyPercentAndAddsNothingFromEightyOrWhenHidden()
    {
        Build(Hyper);
        // From 7, a sighting tops tension up only to 8, eighty percent of the default 10. From 8.5
        // it adds nothing and tension just decays.
        heart.tension = 7;
        Look(-90);
        Assert.Equal(8, heart.tension, 0.01f);
        Look(90);
        heart.tension = 8.5f;
        Look(-90);
        Assert.InRange(heart.tension, 8.45f, 8.5f);

        // A box at x -5, between the player and the sphere, hides it, so no tension is added.
        Build(() => { Hyper(); Add<BoxCollider>(Make("Block", -5, 1, 0)); });
        Look(-90);
        Assert.Equal(0, heart.tension);
    }

    [Fact]
    public void HeatSourceCoolsAndItsParticlesFadeWithTension()
    {
        HeatSource lamp = null;
        // With decreaseHeatRate 1, heat 2 falls to 1 after a second and to 0 after 2.1 s. The
        // particle count goes from 10 to 0, and alpha stays near zero while TensionPercentage is
        // 0.
        Host.Build(() => lamp = Source(0, 2));
        lamp.decreaseHeatRate = 1;
        var particles = lamp.GetComponent<ParticleSystem>();
        var buffer = new ParticleSystem.Particle[20];
        Host.Run(1);
        Assert.Contains(lamp, HeatSource.AllHeatSources);
        Assert.Equal(1, lamp.heatLevel, 0.05f);
        Assert.Equal(10, particles.GetParticles(buffer));
        Assert.Equal(0, buffer[0].color.a, 0.01f);
        Host.Run(1.1f);
        Assert.Equal((0f, 0), (lamp.heatLevel, particles.GetParticles(buffer)));

        // After activateHeat the level reads 9 one second later, so it restarts from 10. At 50
        // percent tension particle alpha is about 0.049, and heat set above 10 is cut back to 10.
        lamp.activateHeat();
        HeartHolder.TensionPercentage = 0.5f;
        Host.Run(1);
        Assert.Equal(9, lamp.heatLevel, 0.05f);
        particles.GetParticles(buffer);
        Assert.Equal(0.049f, buffer[0].color.a, 0.005f);
        lamp.heatLevel = 20;
        Host.Frame();
        Assert.Equal(10, lamp.heatLevel);
    }

    [Fact]
    public void HeatSeekerDrainsTheNearPlayerOnceASecondWhenNothingIsBetween()
    {
        // Drain rebuilds the scene with an attract-only seeker at the given z, optionally behind a
        // box at z 4, and returns tension after 3.1 s. In the clear at z 8 tension ends near 3,
        // while behind the box or at z 12 it stays at 0.
        float Drain(float z, bool blocked)
        {
            Build(() =>
            {
                Flocker(0, z, true).AttractOnly = true;
                if (blocked)
                    Add<BoxCollider>(Make("Block", 0, 1, 4));
            });
            Host.Run(3.1f);
            return heart.tension;
        }
        Assert.InRange(Drain(8, false), 2.9f, 3);
        Assert.Equal(0, Drain(8, true));
        Assert.Equal(0, Drain(12, false));
    }

    [Fact]
    public void HeatSeekerCirclesTheHottestThenTheNearerSourceAndPicksAgainWhenItMoves()
    {
        // The source at x -30 with heat 8 is hotter than the one at x 20 with heat 5, so it is
        // circled first. Once both are at 5, the nearer one wins.
        HeatSource near = null, far = null;
        FlockBehavior flock = null;
        Host.Build(() =>
        {
            near = Source(20, 5);
            far = Source(-30, 8);
            flock = Flocker(0, 0, true);
            flock.AttractOnly = true;
            flock.GetComponent<HeatSeeker>().positionChangeRate = 100;
        });
        // The chosen point must lie 4–7 units from the source and at least 85 degrees away from
        // straight up.
        void AroundSource(HeatSource source)
        {
            var offset = flock.positionToReach - source.transform.position;
            Assert.InRange(offset.magnitude, 4, 7);
            Assert.True(Vector3.Angle(Vector3.up, offset) >= 85);
        }
        Host.Run(0.1f);
        AroundSource(far);
        far.heatLevel = 5;
        Host.Frame();
        AroundSource(near);

        // Moving the source 4 units keeps the chosen point, but moving it 6 units from where it
        // was picked forces a new point.
        var picked = flock.positionToReach;
        near.transform.position = new Vector3(24, 1, 0);
        Host.Frame();
        Assert.Equal(picked, flock.positionToReach);
        near.transform.position = new Vector3(26, 1, 0);
        Host.Frame();
        Assert.NotEqual(picked, flock.positionToReach);

        // With positionChangeRate 0.1 the point is picked again often but stays around the near
        // source. The far source, destroyed right after being made hottest, is not chosen.
        flock.GetComponent<HeatSeeker>().positionChangeRate = 0.1f;
        for (int i = 0; i < 20; i++, Host.Run(0.12f))
            AroundSource(near);

        far.heatLevel = 9;
        Object.Destroy(far.gameObject);
        Host.Run(0.1f);
        AroundSource(near);
    }

    [Fact]
    public void FlockerGoesToItsTargetStopsThereAndKeepsOffOthers()
    {
        FlockBehavior flock = null, left = null, right = null;
        Host.Build(() =>
        {
            // The flocker faces +x but its target is at z 10, and one frame moves it 0.12 along z.
            // It stops between z 9.5 and 9.6, clears positionToReach and stays put. The two
            // flockers placed 0.1 apart end up 0.2–0.35 apart.
            flock = Flocker(0, 0);
            flock.transform.localEulerAngles = new Vector3(0, 90, 0);
            flock.positionToReach = new Vector3(0, 1, 10);
            left = Flocker(-10, 0);
            right = Flocker(-9.9f, 0);
        });
        Host.Frame();
        Assert.Equal(0.12f, flock.transform.position.z, 0.001f);
        Host.Run(3);
        Assert.Equal(Vector3.zero, flock.positionToReach);
        float stop = flock.transform.position.z;
        Assert.InRange(stop, 9.5f, 9.6f);
        Host.Run(1);
        Assert.Equal(stop, flock.transform.position.z);
        Assert.InRange(Vector3.Distance(left.transform.position, right.transform.position), 0.2f, 0.35f);
    }

    [Fact]
    public void GeneratorSpawnsItsWavesOfSeekers()
    {
        GameObject generator = null;
        Host.Build(() =>
        {
            // The prefab is a seeker flocker. Generator waits 1 s, removes its own renderer and
            // collider, and spawns waves of 2 seekers 0.5 s apart, two waves 3 s apart. Each
            // seeker gets absorbLifeValue 2 and toTargetMaxMagnitude 3.
            var model = Host.Prefab(Flocker(0, 0, true).gameObject);
            generator = Make("Generator", 0, 2, 30);
            Add<Renderer>(generator);
            Add<BoxCollider>(generator);
            Add<Generator>(generator, g =>
            {
                g.model = model;
                g.delay = 1;
                g.generationRate = 0.5f;
                g.numberToCreate = 2;
                g.waves = 2;
                g.timeBetweenWaves = 3;
                g.absorbLifeValue = 2;
                g.toTargetMaxMagnitude = 3;
            });
        });
        int Seekers() => Host.Objects.Count(g => g.GetComponent<HeatSeeker>());
        // Count trace: none at 1.4 s, one at the generator's position by 1.6 s, two by 2.1 s,
        // still two at 4.9 s, four by 5.7 s, and no more after that.
        Host.Run(1.4f);
        Assert.Equal(0, Seekers());
        Assert.False(generator.renderer || generator.collider);
        Host.Run(0.2f);
        var first = Host.Objects.Single(g => g.GetComponent<HeatSeeker>());
        Assert.Equal(new Vector3(0, 2, 30), first.transform.position);
        Assert.Equal((2f, 3f), (first.GetComponent<HeatSeeker>().absorbLifeValue, first.GetComponent<FlockBehavior>().toTargetMaxMagnitude));
        Host.Run(0.5f);
        Assert.Equal(2, Seekers());
        Host.Run(2.8f);
        Assert.Equal(2, Seekers());
        Host.Run(0.8f);
        Assert.Equal(4, Seekers());
        Host.Run(5);
        Assert.Equal(4, Seekers());
    }
}
