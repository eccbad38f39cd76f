using System.Collections.Generic;
using Landfall.Network;
using UnityEngine;
using Xunit;

public class NetworkBookkeepingTests
{
    public NetworkBookkeepingTests()
    {
        EngineHost.Reset();
        // This clears any local player left by another test, since ownership checks compare
        // against it.
        Player.localPlayer = null;
    }

    [Fact]
    public void UpdateQueueHandsOnPackagesInOrderAndDropsABacklogOfFive()
    {
        List<byte> handled = new List<byte>();
        // The handler gets the payload after the event-code byte, so Buffer[0] is the sequence
        // number.
        ClientUpdateQueueHandler queue = new ClientUpdateQueueHandler(package => handled.Add(package.Buffer[0]));
        for (byte i = 1; i <= 4; i++)
            queue.Enque(new ClientPackage(new byte[] { (byte)EventCode.PlayerUpdate, i }));
        queue.Run();
        Assert.Equal(new byte[] { 1, 2, 3, 4 }, handled);

        handled.Clear();
        for (byte i = 1; i <= 6; i++)
            queue.Enque(new ClientPackage(new byte[] { (byte)EventCode.PlayerUpdate, i }));
        queue.Run();
        // Four queued packages all run in order. With six queued, only the newest is handled.
        Assert.Equal(new byte[] { 6 }, handled);
    }

    [Fact]
    public void OwnersTakeTheCharactersPlayerAndAreMineOnlyForTheLocalIndexWhenBuilt()
    {
        GameObject handlerObject = new GameObject("ServerHandler");
        handlerObject.SetActive(false);
        PhotonServerHandler handler = handlerObject.AddComponent<PhotonServerHandler>();
        PhotonServerHandler.instance = handler;
        TABGPlayerClient me = new TABGPlayerClient("Me", 1, 0, false, 0);
        TABGPlayerClient other = new TABGPlayerClient("Other", 2, 1, false, 0);
        typeof(PhotonServerHandler).GetProperty("LocalPlayer").SetValue(handler, me);

        Player character = CoreRig.Character(Vector3.zero, false);
        NetworkOwner gun = CoreRig.Child(character.gameObject, "gun", Vector3.zero).AddComponent<NetworkOwner>();
        // 255 means no owner yet.
        Assert.Equal(255, gun.OwnerID());
        Assert.False(gun.IsMine());
        // Control goes to player index 2, and the gun under the character takes that owner.
        character.gameObject.AddComponent<NetworkPlayer>().GetControl(handler, false, other);
        Assert.Equal(2, gun.OwnerID());
        Assert.Same(character.transform, gun.OwnerRoot());
        Assert.Same(other, gun.OwnerPlayer());
        Assert.False(gun.IsMine());

        NetworkOwner mine = new GameObject("grenade").AddComponent<NetworkOwner>();
        // Index 1 is the local player, so this is mine, but no player object is attached.
        mine.Init(1);
        Assert.True(mine.IsMine());
        Assert.Null(mine.OwnerPlayer());

        typeof(PhotonServerHandler).GetProperty("LocalPlayer").SetValue(handler, other);
        NetworkOwner shot = new GameObject("shot").AddComponent<NetworkOwner>();
        // This copies the gun's owner. Whether it is mine is decided here, against the new local
        // player.
        shot.Init(gun);
        Assert.Equal(2, shot.OwnerID());
        Assert.Same(character.transform, shot.OwnerRoot());
        Assert.Same(other, shot.OwnerPlayer());
        Assert.True(shot.IsMine());
        // The gun was built before the switch, so it stays not mine.
        Assert.False(gun.IsMine());
    }

    [Fact]
    public void BattlepassLevelsUpOnlyPastTheNeededXpAndAtMostTenTimesACall()
    {
        BattlepassInstanceStats pass = new BattlepassInstanceStats("Season");
        // Level 0 needs 4800 and levelling needs more than that. 4800 + 1 → level 1 with 1 XP.
        // Level 1 needs 4896, so 1 + 4896 → level 2 with 1.
        pass.AddXP(4800);
        Assert.Equal(0u, pass.level);
        Assert.Equal(4800u, pass.xp);
        pass.AddXP(1);
        Assert.Equal(1u, pass.level);
        Assert.Equal(1u, pass.xp);
        pass.AddXP(4896);
        Assert.Equal(2u, pass.level);
        Assert.Equal(1u, pass.xp);

        // At most ten levels are taken per call (2 → 12). The rest stays as XP, minus the
        // rounded-up need of levels 2–11.
        pass.AddXP(1000000);
        uint spent = 0;
        for (uint level = 2; level < 12; level++)
            spent += (uint)Mathf.CeilToInt(BattlepassInstanceStats.GetXPNeededToLevel(level, "Season"));
        Assert.Equal(12u, pass.level);
        Assert.Equal(1000001u - spent, pass.xp);
        // Even a zero-XP call levels through the stored surplus, another ten at most.
        pass.AddXP(0);
        Assert.Equal(22u, pass.level);
    }

    [Fact]
    public void ResultsStampKillsAndDeathsWithMatchTimeAndOnlyFirstPlaceIsVictory()
    {
        ResultsStats.Reset();
        GameObject prefabs = new GameObject("prefabs");
        prefabs.SetActive(false);
        Pickup rifle = CoreRig.Child(prefabs, "rifle", Vector3.zero).AddComponent<Pickup>();
        LootDatabase.Instance.items[7] = new LootDataEntry { prefab = rifle.gameObject };
        // The 3 s before GameStarted are not counted. Timestamps run from the start.
        CoreRig.Frames(30, 0.1f);
        ResultsStats.GameStarted(4);
        CoreRig.Frames(10, 0.5f);
        // This happens 10 × 0.5 = 5 s after the start. The death follows at 7 s.
        ResultsStats.AddKill(new ResultsStats.KillInformation("Bob", "epic-bob", new[] { 1, 2 }, 7));
        CoreRig.Frames(4, 0.5f);
        // Weapon id 99 is not in the database, so it gets no entry.
        ResultsStats.AddDeath(new ResultsStats.KillInformation("Eve", null, null, 99));
        Assert.Equal("Bob", ResultsStats.Kills[0].PlayerName);
        Assert.Equal(5f, ResultsStats.Kills[0].Timestamp, 3);
        Assert.Same(rifle, ResultsStats.Kills[0].weaponEntry);
        Assert.Equal(7f, ResultsStats.Killers[0].Timestamp, 3);
        Assert.Null(ResultsStats.Killers[0].weaponEntry);
        Assert.Equal(4, ResultsStats.teamCount);

        ResultsStats.GameEnded(2);
        // Only placement 1 is a victory.
        Assert.Equal(ResultsStats.Result.Defeat, ResultsStats.reslut);
        ResultsStats.GameEnded(1);
        Assert.Equal(ResultsStats.Result.Victory, ResultsStats.reslut);
        ResultsStats.Reset();
        Assert.Empty(ResultsStats.Kills);
        Assert.Equal(ResultsStats.Result.None, ResultsStats.reslut);
        Assert.Equal(byte.MaxValue, ResultsStats.teamPlacement);
    }
}
