using System.Collections.Generic;
using System.Reflection;
using Landfall.Network;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class SmallComponentTests
{
    public SmallComponentTests()
    {
        EngineHost.Reset();
        // The local player is static and would otherwise carry over from an earlier test.
        Player.localPlayer = null;
    }

    [Fact]
    public void EyesBlinkUntilDeathAndDeathSticks()
    {
        EyeObjects eyes = new GameObject("eyes").AddComponent<EyeObjects>();
        GameObject open = new GameObject("open"), closed = new GameObject("closed"), dead = new GameObject("dead");
        closed.SetActive(false);
        dead.SetActive(false);
        eyes.disableOnDeath = new[] { open };
        eyes.blinkObjects = new[] { closed };
        eyes.enableOnDeath = new[] { dead };
        eyes.Blink(false);
        Assert.False(open.activeSelf);
        Assert.True(closed.activeSelf);
        eyes.Blink(true);
        Assert.True(open.activeSelf);
        Assert.False(closed.activeSelf);

        eyes.Die();
        eyes.Blink(true);
        // After Die only the death objects show, and a later Blink changes nothing.
        Assert.True(dead.activeSelf);
        Assert.False(open.activeSelf);
        Assert.False(closed.activeSelf);
    }

    [Fact]
    public void FadeFollowsItsCurveInCappedStepsThenHidesAndReplaysFromZero()
    {
        FadeToBlack fade = new GameObject("fade", typeof(RectTransform)).AddComponent<FadeToBlack>();
        fade.img = fade.gameObject.AddComponent<Image>();
        fade.img.color = new Color(0f, 0f, 0f, 1f);
        fade.img.enabled = false;
        fade.curve = new AnimationCurve(new Keyframe(0f, 0f, 10f, 10f), new Keyframe(0.1f, 1f, 10f, 10f));
        fade.Play();
        Assert.True(fade.img.enabled);
        Assert.Equal(0f, fade.img.color.a);
        EngineHost.RunFrame(1f);
        // With the curve's slope of 10, alpha 0.3 after a one-second frame shows each frame moves
        // the fade on by at most 0.03 s. Three frames reach 0.09 s, alpha 0.9.
        Assert.Equal(0.3f, fade.img.color.a, 3);
        CoreRig.Frames(2, 1f);
        Assert.Equal(0.9f, fade.img.color.a, 3);
        Assert.True(fade.img.enabled);
        // The fourth step passes the last key at 0.1 s, so the image is hidden and left at the
        // final alpha of 1.
        EngineHost.RunFrame(1f);
        Assert.False(fade.img.enabled);
        Assert.Equal(1f, fade.img.color.a, 3);

        fade.Play();
        Assert.True(fade.img.enabled);
        Assert.Equal(0f, fade.img.color.a);
    }

    [Fact]
    public void FakeGunHoldsFireThenShootsWithShorteningDelays()
    {
        GameObject bullet = new SceneBuilder().Prefab("bullet", typeof(Rigidbody));
        FakeGun gun = new GameObject("gun").AddComponent<FakeGun>();
        gun.transform.position = new Vector3(0f, 1f, 0f);
        gun.transform.rotation = Quaternion.Euler(0f, 45f, 0f);
        ParticleSystem flash = CoreRig.Child(gun.gameObject, "flash", Vector3.zero).AddComponent<ParticleSystem>();
        gun.bullet = bullet;
        gun.shootRandomCurve = new AnimationCurve(new Keyframe(0f, 0f));
        List<float> shots = new List<float>();
        for (int i = 0; i < 200; i++)
        {
            EngineHost.RunFrame(0.01f);
            if (Object.FindObjectsOfType<Rigidbody>().Length > shots.Count)
                shots.Add(Time.time);
            // The flash plays from the first shot on, and never before it.
            Assert.Equal(shots.Count > 0, flash.isPlaying);
        }
        // A flat zero random curve makes the delays fixed: the first shot near 1.3 s, then 1.5,
        // 1.65, 1.75 and 1.85 s. All of these fall within the 2 s of 200 frames of 0.01 s.
        Assert.InRange(shots[0], 1.3f, 1.33f);
        float[] gaps = { 0.2f, 0.15f, 0.1f, 0.1f };
        for (int i = 0; i < gaps.Length; i++)
            Assert.InRange(shots[i + 1] - shots[i], gaps[i] - 0.015f, gaps[i] + 0.015f);
        Transform first = Object.FindObjectsOfType<Rigidbody>()[0].transform;
        CoreRig.Near(gun.transform.position, first.position);
        CoreRig.Near(gun.transform.forward, first.forward);
    }

    [Fact]
    public void FixLootTurnsEveryLootTagInItsChildrenIntoALootTagPos()
    {
        GameObject level = new GameObject("level");
        level.AddComponent<FixLoot>();
        GameObject crate = CoreRig.Child(level, "crate", Vector3.zero);
        // The shelf is a grandchild of the level, so the swap reaches past direct children.
        GameObject shelf = CoreRig.Child(crate, "shelf", Vector3.zero);
        crate.AddComponent<LootTAG>();
        shelf.AddComponent<LootTAG>();
        EngineHost.RunFrame();
        foreach (GameObject spot in new[] { crate, shelf })
        {
            Assert.True(spot.GetComponent<LootTAG>() == null);
            Assert.True(spot.GetComponent<LootTagPos>() != null);
        }
    }

    [Fact]
    public void FixUniformityGivesEachChildTheMeanOfItsAbsoluteScalesInPlace()
    {
        FixUniformity rocks = new GameObject("rocks").AddComponent<FixUniformity>();
        Transform rock = CoreRig.Child(rocks.gameObject, "rock", new Vector3(1f, 0f, 0f)).transform;
        rock.gameObject.AddComponent<MeshRenderer>();
        rock.localScale = new Vector3(1f, 2f, -3f);
        // Fix is non-public, so it is called through reflection.
        typeof(FixUniformity).GetMethod("Fix", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(rocks, null);
        // The mean of |1|, |2| and |-3| is 2, applied to every axis. The position at x = 1 is
        // kept.
        CoreRig.Near(new Vector3(2f, 2f, 2f), rock.localScale);
        CoreRig.Near(new Vector3(1f, 0f, 0f), rock.position);
    }

    [Fact]
    public void EventToTriggerInvokesItsListenersEveryFrameWhileEnabled()
    {
        EventToTrigger trigger = new GameObject("trigger").AddComponent<EventToTrigger>();
        trigger.eventsToTrigger = new UnityEvent();
        int calls = 0;
        trigger.eventsToTrigger.AddListener(() => calls++);
        CoreRig.Frames(3);
        trigger.enabled = false;
        // Disabling stops the per-frame calls, so the count stays at the three enabled frames.
        CoreRig.Frames(2);
        Assert.Equal(3, calls);
    }

    [Fact]
    public void ExplosionGoesOffEveryFifthOfASecondNearTheLocalPlayerAndKeepsItsCountAway()
    {
        Player player = CoreRig.Character(new Vector3(0f, 0f, 5f));
        GameObject effect = new SceneBuilder().Prefab("boom", typeof(ParticleSystem));
        GameObject mine = new GameObject("mine");
        // The mine stays inactive until both components are set up, so they start with the effect
        // and range in place.
        mine.SetActive(false);
        mine.transform.position = new Vector3(0f, 0f, 1f);
        SceneBuilder.Set(mine.AddComponent<Explosion>(), "m_Effect", effect);
        mine.AddComponent<ExplosionIfClose>().range = 10f;
        mine.SetActive(true);
        // Three frames of 0.06 s make 0.18 s, short of the 0.2 s interval, so nothing goes off
        // yet.
        CoreRig.Frames(3, 0.06f);
        player.transform.position = new Vector3(0f, 0f, 50f);
        // At z = 50 the player is 49 away, outside the range of 10.
        CoreRig.Frames(10, 0.06f);
        Assert.Empty(Object.FindObjectsOfType<ParticleSystem>());

        player.transform.position = new Vector3(0f, 0f, 5f);
        // The interval count kept running while the player was out of range, so the first frame
        // back in range, 4 away, fires at once, at the mine.
        EngineHost.RunFrame(0.06f);
        ParticleSystem[] booms = Object.FindObjectsOfType<ParticleSystem>();
        Assert.Single(booms);
        CoreRig.Near(mine.transform.position, booms[0].transform.position);
        // Four more frames add 0.24 s, past 0.2 s, for a second effect.
        CoreRig.Frames(4, 0.06f);
        Assert.Equal(2, Object.FindObjectsOfType<ParticleSystem>().Length);
    }

    [Fact]
    public void DoorOpensBySwingingToItsEndRotation()
    {
        GameObject door = new GameObject("door");
        CodeAnimationTABG swing = door.AddComponent<CodeAnimationTABG>();
        SceneBuilder.Set(swing, "m_EndRotation", new Vector3(0f, 90f, 0f));
        SceneBuilder.Set(swing, "m_Duration", 0.5f);
        door.AddComponent<MapDoorTAG>().OpenDoor();
        CoreRig.Frames(3, 0.1f);
        // After 0.3 s of the 0.5 s the door is part way round.
        Assert.InRange(door.transform.forward.x, 0.1f, 0.9f);
        CoreRig.Frames(5, 0.1f);
        // After 0.8 s its forward has turned 90° about Y, from +Z to +X.
        CoreRig.Near(Vector3.right, door.transform.forward);
    }

    private static E_Knowledge Knowledge(Player player)
    {
        GameObject tag = CoreRig.Child(player.gameObject, "Knowledge", new Vector3(0f, 2f, 0f));
        tag.AddComponent<Canvas>();
        E_Knowledge knowledge = tag.AddComponent<E_Knowledge>();
        knowledge.hpText = CoreRig.Child(tag, "hp", Vector3.zero).AddComponent<TextMeshProUGUI>();
        knowledge.nameText = CoreRig.Child(tag, "name", Vector3.zero).AddComponent<TextMeshProUGUI>();
        knowledge.levelText = CoreRig.Child(tag, "level", Vector3.zero).AddComponent<TextMeshProUGUI>();
        return knowledge;
    }

    [Fact]
    public void KnowledgeTagNamesThePlayerShowsScaledHealthAndHidesOnDeath()
    {
        Player ann = CoreRig.Character(Vector3.zero);
        NetworkPlayer network = ann.gameObject.AddComponent<NetworkPlayer>();
        network.GetControl(null, false, new TABGPlayerClient("Ann", 1, 0, false, 0));
        ann.stats.healthAdd = 100;
        ann.m_playerDeath.health = 75f;
        E_Knowledge tag = Knowledge(ann);
        E_Knowledge bot = Knowledge(CoreRig.Character(new Vector3(5f, 0f, 0f), false));
        EngineHost.RunFrame();
        Assert.Equal("Ann", tag.nameText.text);
        // With healthAdd 100 the maximum reads 200 and health 75 reads 150, both shown doubled.
        Assert.Equal("150 / 200", tag.hpText.text);
        Assert.Equal("Enemy", bot.nameText.text);

        network.Die();
        EngineHost.RunFrame();
        // Death zeroes the shown health and hides only the dead player's tag.
        Assert.Equal("0 / 200", tag.hpText.text);
        Assert.False(tag.GetComponent<Canvas>().enabled);
        Assert.True(bot.GetComponent<Canvas>().enabled);
    }

    [Fact]
    public void NameTagsShowInAMatchWhoseServerHandlerIsNotFound()
    {
        PhotonServerConnector.SetNetworkMatch(true);
        new ClientGameHandler(null).ForceGameState(GameState.Started);
        CoreRig.Character(Vector3.zero);
        TeamMateNames names = new GameObject("names").AddComponent<TeamMateNames>();
        names.playerNamePrefab = new SceneBuilder().Prefab("PlayerName", typeof(Game.TeamMateNameUI));
        names.namesParent = new GameObject("tags").transform;
        names.debugTeammates = new[] { CoreRig.Child(names.gameObject, "mate", new Vector3(0f, 0f, 5f)).transform };
        CoreRig.Frames(2);
        Game.TeamMateNameUI tag = names.namesParent.GetComponentInChildren<Game.TeamMateNameUI>();
        Assert.Equal("DEBUG PLAYER NAME", ((TMP_Text)SceneBuilder.Get(tag, "m_NameText")).text);
    }

    // What the engine logs as errors (an exception thrown in a frame) while the frames run.
    private static string Errors(int frames)
    {
        System.IO.TextWriter stderr = System.Console.Error;
        System.IO.StringWriter log = new System.IO.StringWriter();
        System.Console.SetError(log);
        try
        {
            CoreRig.Frames(frames);
        }
        finally
        {
            // Restored in finally so a throwing frame does not leave stderr pointed at a writer
            // this helper drops.
            System.Console.SetError(stderr);
        }
        return log.ToString();
    }

    [Fact]
    public void KnowledgeTagOnAPlayerWithoutADeathComponentRunsItsFrames()
    {
        Player player = CoreRig.Character(Vector3.zero);
        Object.DestroyImmediate(player.m_playerDeath);
        Knowledge(player);
        // An empty log means no frame threw with the death component gone.
        Assert.Equal("", Errors(2));
    }

    [Fact]
    public void RemotePlayersRunTheirFramesBeforeTheLocalPlayerSpawns()
    {
        CoreRig.Character(Vector3.zero, false);
        Assert.Equal("", Errors(2));
        Assert.Null(Player.localPlayer);
    }
}
