using Landfall.Network;
using TMPro;
using UnityEngine;
using Xunit;

// Rules of the game's own match-side classes, through the calls the match code makes.
public class MatchRulesTests
{
    /// <summary>
    /// Each test starts from a reset engine host, so state left by one test does not leak into the
    /// next.
    /// </summary>
    public MatchRulesTests()
    {
        EngineHost.Reset();
    }

    // The local player's body as the ring sees it, kept inactive so only the parts under test run.
    static PlayerDeath LocalPlayerAt(Vector3 hipPosition)
    {
        var holder = new GameObject("Holder");
        holder.SetActive(false);
        var body = new GameObject("Player");
        body.transform.SetParent(holder.transform, false);
        var hip = new GameObject("Hip");
        hip.transform.SetParent(body.transform, false);
        // This is set in world space. The ring measures the player from the hip, not from the
        // body's root.
        hip.transform.position = hipPosition;
        Player player = body.AddComponent<Player>();
        player.m_playerDeath = body.AddComponent<PlayerDeath>();
        player.m_hip = hip.AddComponent<Hip>();
        // The ring finds its target through this static field. Whichever body was set last is the
        // one that gets hurt.
        Player.localPlayer = player;
        return player.m_playerDeath;
    }

    /// <summary>
    /// Sizes and speeds are per ring stage. How long a stage takes to shrink comes from the base
    /// time divided by that stage's speed.
    /// </summary>
    static TheRing SpawnRing(float[] sizes, float[] speeds, float baseTime)
    {
        var ring = new GameObject("Ring").AddComponent<TheRing>();
        ring.ringSizes = sizes;
        ring.ringSpeeds = speeds;
        ring.SetBaseTime(baseTime);
        return ring;
    }

    [Fact]
    public void DatabasesReturnTheEntryAskedFor()
    {
        var gun = new GameObject("Gun");
        // The database is a shared singleton, so the entry is removed again at the end.
        LootDatabase.Instance.items[9001] = new LootDataEntry { prefab = gun };
        Assert.True(LootDatabase.Instance.HasDataEntry(9001));
        Assert.Same(gun, LootDatabase.Instance.GetDataEntry(9001).prefab);
        Assert.False(LootDatabase.Instance.HasDataEntry(9002));
        LootDatabase.Instance.items.Remove(9001);

        CarDatabase.Instance.items[9001] = new CarDataEntry { prefab = gun, Index = 9001 };
        Assert.Same(gun, CarDatabase.Instance.GetDataEntry(9001).prefab);
        // A missing car id does not throw or return null. It yields an entry whose Index is
        // int.MinValue.
        Assert.Equal(int.MinValue, CarDatabase.Instance.GetDataEntry(9002).Index);
        CarDatabase.Instance.items.Remove(9001);

        Curse curse = gun.AddComponent<Curse>();
        CurseDatabase.Instance.curses.Add(new CurseDataEntry { curse = curse });
        int index = CurseDatabase.Instance.GetCurseIndex(curse);
        // The lookup takes a byte, so this round trip only holds while the index fits in 0–255.
        Assert.Same(curse, CurseDatabase.Instance.GetCurseDataEntry((byte)index).curse);
        // A curse is not listed as a blessing, and -1 means not found.
        Assert.Equal(-1, CurseDatabase.Instance.GetBlessingIndex(curse));
        CurseDatabase.Instance.curses.RemoveAt(index);
    }

    [Fact]
    public void CarPartTakesTheServersHealthAndDiesOnce()
    {
        var car = new GameObject("Car").AddComponent<Car>();
        var wheel = new GameObject("Wheel");
        wheel.transform.SetParent(car.transform, false);
        Damagable part = wheel.AddComponent<Damagable>();
        int deaths = 0;
        part.deathEvent.AddListener(() => deaths++);
        var client = new TABGCarClient(null, new Seat[0], 0, 0, null);
        // Part 3 starts with 80 health. UpdateVisualCar finds the part through the child object
        // named "Wheel".
        client.InitPart(3, 80f, "Wheel");
        client.UpdateVisualCar(car);
        Assert.Equal(80f, part.currentHealth);

        // Reaching 0 kills the part. The later hit to -10 still sets health, but it does not raise
        // the death event again.
        client.TakeDamage(3, 0f);
        client.TakeDamage(3, -10f);
        Assert.True(part.dead);
        Assert.Equal(-10f, part.currentHealth);
        Assert.Equal(1, deaths);
    }

    [Fact]
    public void RingWaitsThenShrinksToTheNextCircleInBaseTimeOverItsSpeed()
    {
        // Stage 1 goes from 1000 to 400 at speed 2, so it takes 60 / 2 = 30 s.
        TheRing ring = SpawnRing(new[] { 1000f, 400f }, new[] { 1f, 2f }, 60f);
        Transform t = ring.transform;
        Assert.Equal(1000f, t.localScale.x);
        // Syncing only sets the target. Nothing shrinks until StartMoving, as the unchanged scale
        // below shows.
        ring.SyncRing(1, new Vector3(100f, 0f, 0f), 400f);
        EngineHost.RunFrame(1f);
        Assert.Equal(1000f, t.localScale.x);

        ring.StartMoving();
        // After 15 of the 30 s the ring is halfway. The scale is 1000 - 600 × 0.5 = 700, and the
        // centre has moved 0 → 50 of 100.
        CoreRig.Frames(15, 1f);
        Assert.Equal(700f, t.localScale.z, 2);
        Assert.Equal(50f, t.position.x, 2);
        // SyncTime overrides the elapsed time: 7.5 s gives 1000 - 600 × 0.25 = 850.
        ring.SyncTime(7.5f);
        Assert.Equal(850f, t.localScale.x, 2);
        // This overshoots the 30 s, so scale and position stop exactly at the target.
        CoreRig.Frames(30, 1f);
        Assert.Equal(400f, t.localScale.x, 2);
        Assert.Equal(100f, t.position.x, 2);
    }

    [Fact]
    public void RingHurtsTheLocalPlayerOnlyOutsideAndReportsTheDeathOnce()
    {
        // The ring has size 10 at the origin. A hip at x = 3 is inside and x = 6 is outside, so
        // the size acts as a diameter.
        PlayerDeath death = LocalPlayerAt(new Vector3(3f, 1f, 0f));
        TheRing ring = SpawnRing(new[] { 10f }, new[] { 1f }, 60f);
        int ringDeaths = 0;
        ring.AddOnRingDeathAction(() => ringDeaths++);
        EngineHost.RunFrame(1f);
        Assert.Equal(100f, death.health);

        death.transform.Find("Hip").position = new Vector3(6f, 1f, 0f);
        // Ten seconds outside cost 50 health, i.e. 5 per second.
        EngineHost.RunFrame(10f);
        Assert.Equal(50f, death.health);
        EngineHost.RunFrame(10f);
        // This would take health to -50. Health stops at 0, and the ring-death action runs only
        // once.
        EngineHost.RunFrame(10f);
        Assert.True(death.dead);
        Assert.Equal(0f, death.health);
        Assert.Equal(1, ringDeaths);
    }

    [Fact]
    public void MatchWithoutRingStatesHasNoRingToHurtThePlayer()
    {
        PlayerDeath death = LocalPlayerAt(new Vector3(50f, 1f, 0f));
        // With no ring stages there is nothing to test against, so even a player at x = 50 takes
        // no damage.
        SpawnRing(new float[0], new float[0], 0f);
        EngineHost.RunFrame(10f);
        Assert.Equal(100f, death.health);
    }

    [Fact]
    public void TimerCountsDownInMinutesAndRoundedUpSecondsAndStopsAtZero()
    {
        var go = new GameObject("Timer", typeof(RectTransform));
        // The object stays inactive until the private text field has been set by reflection.
        go.SetActive(false);
        GM_Timer timer = go.AddComponent<GM_Timer>();
        TextMeshProUGUI text = go.AddComponent<TextMeshProUGUI>();
        SceneBuilder.Set(timer, "m_TimerText", text);
        go.SetActive(true);

        // Seconds are rounded up: 61.5 s shows as 62 s, i.e. "1:02".
        GM_Timer.instance.SetTimer(61.5f, "RoundTime");
        Assert.Equal("1:02", text.text);
        EngineHost.RunFrame(1.5f);
        Assert.Equal("1:00", text.text);
        // 0.25 s are left, and that rounds up to "0:01".
        EngineHost.RunFrame(59.75f);
        Assert.Equal("0:01", text.text);
        EngineHost.RunFrame(1f);
        // The countdown does not go below zero.
        EngineHost.RunFrame(1f);
        Assert.Equal("0:00", text.text);
        GM_Timer.instance.SetTimer(0f, "RoundOver");
        EngineHost.RunFrame(1f);
        Assert.Equal("0:00", text.text);
    }

    static TABGPlayerClient Client(string name, byte index, byte team) => new TABGPlayerClient(name, index, team, false, 0);

    [Fact]
    public void TeamsStayUniqueByIndexAndAreNamedFromSortedMembers()
    {
        var standings = new TeamStandings();
        // Adding an existing index returns the same team, so Bob joins Zed's team and the count
        // stays 2.
        standings.AddTeam(2).AddPlayerToTeam(Client("Zed", 0, 2));
        standings.AddTeam(2).AddPlayerToTeam(Client("Bob", 1, 2));
        standings.AddTeam(5).AddPlayerToTeam(Client("X", 2, 5));
        Assert.Equal(2, standings.GetNumberOfTeams());
        // Members are sorted before naming, so Bob comes first even though Zed joined first.
        Assert.Equal("BoZe", standings.GetTeamWithIndex(2).TeamName);
        Assert.Equal("AB", standings.GetTeamWithIndex(5).TeamName);
        standings.RemoveTeam(5);
        Assert.Null(standings.GetTeamWithIndex(5));
    }

    [Fact]
    public void DeathsTakeLivesAndUnlimitedLivesNeverRunOut()
    {
        var standings = new TeamStandings();
        TeamWrapper early = standings.AddTeam(0);
        // Lives also reach a team that was added before InitLives.
        standings.InitLives(2);
        early.AddDeath();
        Assert.Equal(1, early.LivesLeft);

        // int.MaxValue means unlimited lives, and a death leaves that count untouched.
        standings.InitLives(int.MaxValue);
        early.AddDeath();
        Assert.Equal(int.MaxValue, early.LivesLeft);
    }

    [Fact]
    public void TopTeamsAreByKillsWithTheLocalTeamsRank()
    {
        var standings = new TeamStandings();
        standings.AddTeam(0).AddKill();
        TeamWrapper best = standings.AddTeam(1);
        best.AddKill();
        best.AddKill();
        standings.AddTeam(2);

        // The order follows kills: team 1 with 2, team 0 with 1, team 2 with 0. The rank is
        // 1-based, so local team 0 is 2.
        var top = standings.GetTopTeams(5, 0, out int localRank);
        Assert.Equal(new byte[] { 1, 0, 2 }, top.ConvertAll(t => t.TeamIndex));
        Assert.Equal(2, localRank);
        // The rank is worked out over all teams even when fewer are returned, so team 2 is still
        // 3rd.
        Assert.Single(standings.GetTopTeams(1, 2, out localRank));
        Assert.Equal(3, localRank);
    }
}
