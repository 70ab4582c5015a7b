/*
 * These tests run the game scene in a GameRun and check the wild animals and the villagers: where
 * they spawn around the player, wandering, stepping up a block, coming back after a fall, culling,
 * taps and placing an animal from the hand. The shared helpers come in a fixed order: Enter first,
 * then Alone to clear the spawned creatures, then Put to bring one ji in at a known cell, and Tap
 * to touch it on screen. Each test drives time through "wait" commands and ends with NoErrors on
 * the run.
 */
using System.Linq;
using UnityEngine;
using Voxel.Math;
using Xunit;

public class AnimalTests
{
    /// <summary>The game with the player standing at a block's centre, looking along +z.</summary>
    static Player Enter(GameRun run)
    {
        // Loads the scene and lets a second pass before moving the player, then waits again so
        // that whatever depends on where the player stands runs from (0.5, 6, 0.5).
        run.Load("game").Type("wait 1");
        var player = GameRun.The<Player>();
        player.transform.position = new Vector3(0.5f, 6, 0.5f);
        run.Type("wait 1");
        return player;
    }

    static T[] All<T>() where T : Object { return Object.FindObjectsOfType<T>(); }

    /// <summary>Puts the wild animals and the villagers back in their pools, out of a test's way.</summary>
    static void Alone()
    {
        // Player is excluded by the filter, so only the other creatures are handed back to
        // GameObjectManager.Release.
        foreach (var c in All<Creature>().Where(c => !(c is Player))) GameObjectManager.Instance.Release(c.gameObject);
    }

    /// <summary>A tap on the screen point where the creature shows.</summary>
    static void Tap(GameRun run, Component c)
    {
        // The screen point comes from the main camera and is cut to whole pixels for the "touch"
        // command, so the creature must be in view for the tap to hit it.
        var p = Camera.main.WorldToScreenPoint(c.collider.bounds.center);
        run.Type("touch " + (int)p.x + " " + (int)p.y);
    }

    /// <summary>The ji brought from its pool onto the block below cell (not kept), once it has started.</summary>
    static Animal Put(GameRun run, Vector3i cell)
    {
        // AddPrefab puts the animal at the cell's horizontal centre, so the search matches a ji
        // within 0.1 of cell + (0.5, 0, 0.5); for cell (4, 5, -7) that is (4.5, 5, -7.5). The
        // "wait 0" lets it run its first update before the test uses it.
        GameRun.The<ActorManager>().AddPrefab(cell, "ji", true);
        var animal = All<Animal>().First(a => a.name == "ji" && Vector3.Distance(a.transform.position, (Vector3)cell + new Vector3(0.5f, 0, 0.5f)) < 0.1f);
        run.Type("wait 0");
        return animal;
    }

    [Fact]
    public void AnimalsStandAroundThePlayerWanderHopAStepAndGoWhenLeftBehind()
    {
        using (var run = new GameRun())
        {
            var player = Enter(run);
            var animals = All<Animal>();
            Assert.NotEmpty(animals);
            // On the ground, or on one that came out at the same spot.
            Assert.All(animals, a => Assert.InRange(a.transform.position.y, 4.99f, 5.81f));
            // Spawned animals sit 10 to 14 units from the player.
            Assert.All(animals, a => Assert.InRange(Vector3.Distance(a.transform.position, player.transform.position), 10, 14));
            var start = animals.Select(a => a.transform.position).ToArray();
            run.Type("wait 6");
            // IndexOf pairs each animal with its own start position; the test passes when at least
            // one still active animal has moved more than 0.5.
            Assert.Contains(animals, a => a.gameObject.activeInHierarchy && Vector3.Distance(a.transform.position, start[System.Array.IndexOf(animals, a)]) > 0.5f);

            Alone();
            var world = GameRun.The<UnityWorld>();
            // A stone-type block at (4, 5, -5) makes a one-block step in front of the ji placed at
            // (4.5, 5, -7.5) and facing +z. With the idle cancelled it walks straight to the
            // target on top of that block, so after two seconds it must stand at y 6 with z
            // between -5 and -4.
            world.AddBlock(new Vector3i(4, 5, -5), 4);
            var hopper = Put(run, new Vector3i(4, 5, -7));
            hopper.transform.rotation = Quaternion.identity;
            hopper.Idle.Cancel();
            hopper.Walk.Target = new Vector3(4.5f, 5, -4.5f);
            run.Type("wait 2");
            Assert.Equal(6, hopper.transform.position.y, 2);
            Assert.InRange(hopper.transform.position.z, -5, -4);

            var fallen = Put(run, new Vector3i(-3, 5, -3));
            for (int i = 0; i < 2; i++)
            {
                // The drop to y -20 is repeated, so the check covers more than one rescue: each
                // time the animal must be back on the ground at y 5 within two seconds.
                fallen.transform.position = new Vector3(-2.5f, -20, -2.5f);
                run.Type("wait 2");
                Assert.Equal(5, fallen.transform.position.y, 2);
            }

            // Moving the player 64 units along +x leaves every animal behind: none may stay below
            // x 40, and the hopper's transform must be back among the children of the pool's "ji"
            // object, showing it was pooled rather than destroyed.
            player.transform.position = new Vector3(64.5f, 6, 0.5f);
            run.Type("wait 1");
            Assert.DoesNotContain(All<Animal>(), a => a.transform.position.x < 40);
            Assert.Contains(GameRun.The<GameObjectManager>().transform.Find("ji").Cast<Transform>(), t => t == hopper.transform);
            run.NoErrors();
        }
    }

    [Fact]
    public void TappingAnAnimalPlaysItsInteractionAndSoundAndCountsTheDailyQuest()
    {
        using (var run = new GameRun())
        {
            Enter(run);
            Alone();
            var animal = Put(run, new Vector3i(0, 5, 3));
            // One tap must start the "interact" clip and the audio, and add one to the
            // "InteractiveNum" pref.
            Tap(run, animal);
            Assert.True(animal.GetComponent<Animation>().IsPlaying("interact"));
            Assert.True(animal.GetComponent<AudioSource>().isPlaying);
            Assert.Equal(1, Pref.GetInt("InteractiveNum"));
            // The tap ended the idle and the walk, so a new round starts once the clip is over.
            run.Type("wait 1.2");
            Assert.False(animal.GetComponent<Animation>().IsPlaying("interact"));
            Assert.True(animal.GetComponent<Animation>().IsPlaying("idle"));
            run.NoErrors();
        }
    }

    [Fact]
    public void AnAnimalInHandIsPlacedByATapAndIsThereNextRun()
    {
        var first = new GameRun();
        // The second hand slot holds "Animal-ji" with two in stock; each touch at (640, 200)
        // places one, so the count goes 2 to 1 to 0. The player moves from x 4.5 to 8.5 between
        // the touches, and the animals land four units ahead along +z, at the two spots below.
        Pref.SetString("Equip2", "Animal-ji");
        Pref.SetInt("ji", 2);
        var player = Enter(first);
        Alone();
        player.transform.position = new Vector3(4.5f, 6, 0.5f);
        first.Type("click Equip2", "touch 640 200");
        Assert.Equal(1, Pref.GetInt("ji"));
        player.transform.position = new Vector3(8.5f, 6, 0.5f);
        first.Type("touch 640 200");
        Assert.Equal(0, Pref.GetInt("ji"));
        // The pool holds one ji; the second placed grows it.
        var spots = new[] {new Vector3(4.5f, 5, 4.5f), new Vector3(8.5f, 5, 4.5f)};
        Assert.All(spots, p => Assert.Contains(All<Animal>(), a => a.name == "ji" && Vector3.Distance(a.transform.position, p) < 1));
        first.NoErrors();
        // Restart keeps the prefs, so the second run must load both placed ji back at the same
        // spots, within one unit.
        using (var second = first.Restart())
        {
            second.Load("game").Type("wait 0.5");
            Assert.All(spots, p => Assert.Contains(All<Animal>(), a => a.name == "ji" && Vector3.Distance(a.transform.position, p) < 1));
            second.NoErrors();
        }
    }

    [Fact]
    public void VillagersWalkNearThePlayerReactToATapAndComeBackAfterTheyAreLeftBehind()
    {
        using (var run = new GameRun())
        {
            var player = Enter(run);
            var villagers = All<AiPerson>();
            // Exactly two villagers start on the ground at y 5, 8 to 12 units from the player.
            Assert.Equal(2, villagers.Length);
            Assert.All(villagers, v => Assert.Equal(5, v.transform.position.y, 2));
            Assert.All(villagers, v => Assert.InRange(Vector3.Distance(v.transform.position, player.transform.position), 8, 12));
            var start = villagers.Select(v => v.transform.position).ToArray();
            run.Type("wait 6");
            Assert.Contains(villagers, v => Vector3.Distance(v.transform.position, start[System.Array.IndexOf(villagers, v)]) > 0.5f);

            var villager = villagers[0];
            // Setting the walk target to its own spot keeps the villager still at (0.5, 5, 3.5),
            // three units ahead of the player, so the tap after "wait 0.1" lands on it.
            villager.transform.position = new Vector3(0.5f, 5, 3.5f);
            villager.Walk.Target = villager.transform.position;
            run.Type("wait 0.1");
            Tap(run, villager);
            Assert.True(villager.GetComponent<AnimationController>().IsPlaying(villager.Interact.Anims));

            // Left two chunks behind they are put away, and they come back once the player walks on.
            player.transform.position = new Vector3(64.5f, 6, 0.5f);
            run.Type("wait 1");
            Assert.Empty(All<AiPerson>());
            // From x 64.5 to 80.5 the player moves on another 16 units, and both villagers must
            // come back within 12 of the new spot.
            player.transform.position = new Vector3(80.5f, 6, 0.5f);
            run.Type("wait 1");
            Assert.Equal(2, All<AiPerson>().Count(v => Vector3.Distance(v.transform.position, player.transform.position) < 12));
            run.NoErrors();
        }
    }

    [Fact]
    public void TheTreeRunsAPendingInteractionThenTheIdleThenTheWalk()
    {
        using (var run = new GameRun())
        {
            Enter(run);
            Alone();
            var animal = Put(run, new Vector3i(-4, 5, 4));
            // The animal faces +z, its idle is fixed at one second, its walk target is two units
            // ahead, and an interaction is pending. The timeline follows: at 0.5 s it plays
            // "interact"; at 1.5 s "idle" without having moved; at 3.0 s "walk", with z more than
            // 0.5 past the start.
            animal.transform.rotation = Quaternion.identity;
            var at = animal.transform.position;
            animal.Idle.TimeRange = new Vector2(1, 1);
            animal.Idle.Reset();
            animal.Walk.Target = at + Vector3.forward * 2;
            animal.Interact.NeedInteract = true;
            var clips = animal.GetComponent<Animation>();
            run.Type("wait 0.5");
            Assert.True(clips.IsPlaying("interact"));
            run.Type("wait 1");
            Assert.True(clips.IsPlaying("idle"));
            Assert.True(Vector3.Distance(at, animal.transform.position) < 0.01f);
            run.Type("wait 1.5");
            Assert.True(clips.IsPlaying("walk"));
            Assert.True(animal.transform.position.z > at.z + 0.5f);
            run.NoErrors();
        }
    }

    [Fact]
    public void AnAnimalIsRemovedOnlyWhenItsChunkIsFartherThanTheCullDistance()
    {
        using (var run = new GameRun())
        {
            var player = Enter(run);
            Alone();
            // The animal stands at cell (20, 5, 4) while the player is at (0.5, 6, 0.5); a cull
            // distance of 16 keeps it active and 15 puts it away, which brackets the boundary.
            var animal = Put(run, new Vector3i(20, 5, 4));
            player.AnimalCullDist = 16;
            run.Type("wait 0.2");
            Assert.True(animal.gameObject.activeInHierarchy);
            player.AnimalCullDist = 15;
            run.Type("wait 0.2");
            Assert.False(animal.gameObject.activeInHierarchy);
            run.NoErrors();
        }
    }
}
