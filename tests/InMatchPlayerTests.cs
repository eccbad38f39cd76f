using System.IO;
using System.Linq;
using System.Text;
using Landfall.Network;
using Landfall.TABG.UI;
using StandInServers;
using TMPro;
using UnityEngine;
using Xunit;

// Players in a match: joining, moving, getting hurt and dying, each from the server's events.
public class InMatchPlayerTests
{
    [Fact]
    public void PlayersJoinRespawnWithTheirTeamsAndLeave()
    {
        // Each test uses its own port.
        using (Match m = new Match(17600))
        {
            // The server's world state made the local body, which brought its HUD.
            Assert.StartsWith("(LOCAL)0 : Player", m.Me.PlayerObject.name);
            Assert.Same(m.Me.PlayerObject.GetComponent<Player>(), Player.localPlayer);
            Assert.NotNull(InventoryUI.instance);

            // Bob joins team 0 with the local player and Eve joins team 3; joining makes no body.
            TABGPlayerClient bob = m.Join(5, 0, "Bob"), eve = m.Join(6, 3, "Eve");
            // Two teams: 0 with the local player and Bob, and 3 with Eve.
            Assert.Equal(2, m.Handler.GetTeamsAlive());
            Assert.Equal(new[] { m.Me, bob }, m.Handler.GetTeamMates(true));
            // Bob's index within his team, after the local player at 0.
            Assert.Equal(1, bob.PlayerTeamIndex);
            Assert.Null(eve.PlayerObject);
            // Portraits fill in on the next frame; only the local team is listed.
            m.Frames(1);
            Transform portraits = Object.FindObjectOfType<TeamPortraitsHandler>().transform.GetChild(0);
            Assert.Equal(new[] { "Player", "Bob" }, Enumerable.Range(0, portraits.childCount).Select(i => portraits.GetChild(i).GetComponentInChildren<TextMeshProUGUI>().text));

            m.Spawn(6, new Vector3(10f, 0f, 0f), 80f);
            GameObject body = eve.PlayerObject;
            Assert.Equal("Eve : 6", body.name);
            Assert.Equal(new Vector3(10f, 0f, 0f), body.transform.position);
            Assert.Equal(80f, body.GetComponent<PlayerDeath>().health);
            // Eve is on another team, so her body is not friendly.
            Assert.False(body.GetComponent<Player>().isFriendly);

            // The scoreboard lists both teams while Q is held.
            Input.Press(KeyCode.Q);
            m.Frames(2);
            TeamStandingScoreboardUIHandler[] boxes = Object.FindObjectsOfType<TeamStandingScoreboardUIHandler>();
            // One box per team.
            Assert.Equal(2, boxes.Length);

            m.Send(EventCode.PlayerLeft, w => { w.Write((byte)6); w.Write(true); });
            // A leave naming the local player (0) removes nothing: Find(0) below still gives Me.
            m.Send(EventCode.PlayerLeft, w => { w.Write((byte)0); w.Write(true); });
            m.Frames(1);
            Assert.Null(m.Find(6));
            Assert.True(body == null);
            // Only the local team is left.
            Assert.Equal(1, m.Handler.GetTeamsAlive());
            Assert.Same(m.Me, m.Find(0));
        }
    }

    [Fact]
    public void BodiesSpawnedInANetworkMatchHaveTheirWeaponDebuggerOff()
    {
        using (Match m = new Match(18410))
        {
            m.Handler.PlayerObject.AddComponent<WeaponDebugger>();
            TABGPlayerClient bob = m.Join(5, 0, "Bob");
            m.Spawn(5, Vector3.zero);
            Assert.False(bob.PlayerObject.GetComponent<WeaponDebugger>().enabled);
        }
    }

    [Fact]
    public void MovesQueueIntoPlayersAndChunksBringThemInAndOut()
    {
        using (Match m = new Match(17610))
        {
            TABGPlayerClient eve = m.Join(6, 1, "Eve");
            // Nothing changes on receipt; the move is applied on the next frame.
            m.Send(EventCode.PlayerUpdate, w => Move(w, 2f, 6, new Vector3(3f, 1f, 4f)));
            Assert.Null(eve.PlayerObject);
            m.Frames(1);
            Assert.Equal(new Vector3(3f, 1f, 4f), eve.PlayerPosition);
            // (10, 90) are the two rotation floats that Move writes.
            Assert.Equal(new Vector2(10f, 90f), eve.PlayerRotation);
            Assert.True(eve.IsADS);
            m.Frames(30);
            // By now a body exists and its hip has reached the sent place.
            Player body = eve.PlayerObject.GetComponent<Player>();
            CoreRig.Near(new Vector3(3f, 1f, 4f), body.m_hip.transform.position, 0.01f);
            // An older update is dropped whole.
            m.Send(EventCode.PlayerUpdate, w => Move(w, 1f, 6, new Vector3(50f, 0f, 0f)));
            m.Frames(1);
            Assert.Equal(new Vector3(3f, 1f, 4f), eve.PlayerPosition);
            // Entries leave out what did not change: Ann keeps her facing and Eve her place, not
            // those of the entry before.
            TABGPlayerClient ann = m.Join(7, 1, "Ann");
            m.Join(5, 0, "Bob");
            m.Send(EventCode.PlayerUpdate, w =>
            {
                // Time 3 and three entries; each starts with index, flags and driving state, and
                // only the flagged fields follow.
                w.Write(3f);
                w.Write((byte)3);
                w.Write(new byte[] { 5, (byte)PacketContainerFlags.All, (byte)DrivingState.None });
                Match.Vector(w, new Vector3(8f, 0f, 8f));
                w.Write(20f);
                w.Write(45f);
                w.Write(false);
                w.Write(new byte[] { 127, 127, 254, 0 });
                // Ann sends her position only.
                w.Write(new byte[] { 7, (byte)PacketContainerFlags.PlayerPosition, (byte)DrivingState.None });
                Match.Vector(w, new Vector3(1f, 0f, 1f));
                w.Write(false);
                w.Write((byte)0);
                // Eve sends her rotation only, as a single float.
                w.Write(new byte[] { 6, (byte)PacketContainerFlags.PlayerRotation, (byte)DrivingState.Slow });
                w.Write(30f);
                w.Write((byte)0);
            });
            m.Frames(1);
            Assert.Equal(new Vector3(3f, 1f, 4f), eve.PlayerPosition);
            // The single rotation float replaces only the second component: (10, 90) becomes (10,
            // 30).
            Assert.Equal(new Vector2(10f, 30f), eve.PlayerRotation);
            // Ann gets none of Bob's (20, 45).
            Assert.Equal(Vector2.zero, ann.PlayerRotation);

            // Leaving the local chunk takes the body away; entering it again brings it back armed.
            m.Send(EventCode.ChunkExit, w => { w.Write((byte)0); w.Write((byte)1); w.Write((ushort)0); w.Write((ushort)0); w.Write((byte)6); });
            m.Frames(1);
            Assert.True(eve.PlayerObject == null);
            m.Send(EventCode.PlayerEnteredChunk, w => Entered(w, 6, 60f, MatchContent.Pistol));
            // Four frames for the body to come back and take up its gear.
            m.Frames(4);
            Assert.Equal(60f, eve.PlayerObject.GetComponent<PlayerDeath>().health);
            Assert.Equal(MatchContent.Pistol, eve.WeaponType);
            Assert.Equal(MatchContent.Pistol, eve.PlayerObject.GetComponent<Player>().m_inventory.Equipped[Pickup.EquipSlots.Slot1].m_itemIndex);

            // The local body reports itself to the server.
            Assert.Contains("player=0 position=", m.Request("PlayerUpdate"));
            // So does the developers' movement simulator put on it, with its offset.
            Player me = Player.localPlayer;
            me.gameObject.AddComponent<SimulateMovementController>();
            m.Frames(20);
            // The simulator reports the hip position shifted by (5, 0, 5).
            Assert.Equal(me.m_hip.transform.position + new Vector3(5f, 0f, 5f), SimulateMovementController.LocalPlayer.PlayerPosition);
        }
    }

    [Fact]
    public void DamageDownsReviveHealsAndDeathsFeedGravesAndSpectating()
    {
        using (Match m = new Match(17620))
        {
            TABGPlayerClient bob = m.Join(5, 0, "Bob"), eve = m.Join(6, 1, "Eve");
            m.Spawn(5, Vector3.zero);
            m.Spawn(6, Vector3.zero);
            m.Send(EventCode.PlayerDamaged, w => Damage(w, 5, 6, 40f));
            // Damage applies on receipt, without a frame.
            Assert.Equal(40f, bob.PlayerObject.GetComponent<PlayerDeath>().health);
            // At zero with the local player standing, Bob goes down on a fresh pool.
            m.Send(EventCode.PlayerDamaged, w => Damage(w, 5, 6, 0f));
            Assert.True(bob.IsDowned);
            Assert.Equal(100f, bob.Health);

            // The server has the local player revive Bob; the local player reports it done in time.
            m.Send(EventCode.ReviveState, w => w.Write(new byte[] { (byte)ReviveState.Start, 5, 0, 2 }));
            // 150 frames of 0.02 s are three seconds of reviving.
            m.Frames(150, 0.02f);
            Assert.Contains("state=2 player=0 group=0 friend=5", m.Request("ReviveState"));
            m.Send(EventCode.ReviveState, w => w.Write(new byte[] { (byte)ReviveState.Finished, 5, 0 }));
            Assert.False(bob.IsDowned);
            // A finished revive leaves Bob standing with 15 health.
            Assert.Equal(15f, bob.Health);

            // Health from the server keeps the damage the ring did to the local body.
            Player.localPlayer.m_playerDeath.TakeDamage(10f);
            m.Send(EventCode.PlayerHealthStateChanged, w => { w.Write((byte)0); w.Write(90f); });
            // The server's 90 less the 10 taken locally gives 80.
            Assert.Equal(80f, Player.localPlayer.m_playerDeath.health);

            // Killer 0 is the local player, so the kill counts for Me.
            m.Send(EventCode.PlayerDead, w => Dead(w, 6, 0, 255, "Eve"));
            Assert.True(eve.IsDead);
            // Eve leaves the player list, but her body stays, marked dead.
            Assert.DoesNotContain(eve, m.Handler.Players);
            Assert.Equal(1, m.Me.NumberOfKills);
            Assert.True(eve.PlayerObject.GetComponent<PlayerDeath>().dead);
            m.Frames(1);
            // The feed row shows up after a frame.
            Assert.Equal(new[] { "YOU KILLED Eve" }, Feed());

            m.Send(EventCode.GraveStoneSpawned, w =>
            {
                w.Write((byte)1);
                w.Write((byte)6);
                Match.Vector(w, new Vector3(1f, 0f, 2f));
                Fields.WriteWithIntLength(w, Encoding.Unicode.GetBytes("gg"));
                w.Write((byte)3);
            });
            GraveStoneInfoHandler grave = Object.FindObjectOfType<GraveStoneInfoHandler>();
            Assert.Equal(new Vector3(1f, 0f, 2f), grave.transform.position);
            // The name comes from Eve's player record; the message and the kill count come from
            // the packet.
            Assert.Equal(new[] { "Eve", "gg", "KILLS: 3" }, grave.GetComponentsInChildren<TextMeshPro>().Select(t => t.text));

            // Killed by the ring, the local player watches Bob four seconds on, and the arrow keys
            // ask the server for the next one.
            m.Send(EventCode.PlayerDead, w => Dead(w, 0, 255, 5, "Player", true));
            Assert.True(m.Handler.IsSpectating);
            // 50 frames of 0.1 s are five seconds, past the four-second delay.
            m.Frames(50, 0.1f);
            Assert.Same(bob.PlayerObject.GetComponent<Player>(), Player.spectatingPlayer);
            Assert.True(bob.PlayerObject.GetComponent<Player>().m_playerCamera.gameObject.activeSelf);
            Input.Press(KeyCode.RightArrow);
            m.Frames(1);
            Assert.Contains("player=5", m.Request("SpectatorRequest"));
        }
    }

    [Fact]
    public void BrawlDeathsCountForTheTeamsWithOrWithoutAKiller()
    {
        using (Match m = new Match(17635, GameMode.Brawl))
        {
            TABGPlayerClient bob = m.Join(5, 0, "Bob");
            m.Join(6, 1, "Eve");
            TeamWrapper mine = m.Handler.GetPlayersInTeam(0), theirs = m.Handler.GetPlayersInTeam(1);
            Assert.Equal(1, mine.LivesLeft);
            m.Send(EventCode.PlayerDead, w => Dead(w, 6, 0, 255, "Eve"));
            Assert.Equal(1, mine.Kills);
            Assert.Equal(-1, theirs.LivesLeft);
            // Bob falls to the ring: nobody killed him, and his team loses the life.
            m.Send(EventCode.PlayerDead, w => Dead(w, 5, 255, 255, "Bob", true));
            Assert.True(bob.IsDead);
            Assert.Equal(0, mine.LivesLeft);
            // No killer, so no team gains a kill.
            Assert.Equal(1, mine.Kills);
            // The same death message again changes nothing.
            m.Send(EventCode.PlayerDead, w => Dead(w, 5, 255, 255, "Bob", true));
            Assert.Equal(0, mine.LivesLeft);
        }
    }

    [Fact]
    public void ShortPackagesThrowBeforeChangingAnythingAndUnknownPlayersAreSkipped()
    {
        using (Match m = new Match(17630))
        {
            // A gear count longer than what is left of the package.
            Assert.Throws<EndOfStreamException>(() => m.Send(EventCode.Login, w =>
            {
                // Player 9 named Zed; the count of 1000 is followed by a single int.
                w.Write((byte)9);
                w.Write((byte)1);
                Fields.WriteWithIntLength(w, Encoding.UTF8.GetBytes("Zed"));
                w.Write(1000);
                w.Write(7);
            }));
            // The throw came before player 9 was added.
            Assert.Null(m.Find(9));
            // Cut off after the fields shown, so reading on past them throws.
            Assert.Throws<EndOfStreamException>(() => m.Send(EventCode.PlayerEnteredChunk, w => { w.Write((byte)9); w.Write((byte)0); w.Write(0); w.Write(100f); w.Write(false); w.Write(false); w.Write(-1); }));

            // Events naming nobody in the match change nothing.
            TABGPlayerClient bob = m.Join(5, 0, "Bob");
            m.Spawn(5, Vector3.zero);
            m.Send(EventCode.ChatMessage, w => { w.Write((byte)77); w.Write((byte)2); w.Write(Encoding.Unicode.GetBytes("x")); });
            m.Send(EventCode.PlayerDamaged, w => Damage(w, 77, 5, 0f));
            m.Send(EventCode.PlayerHealed, w => { w.Write((byte)77); w.Write(1f); });
            m.Send(EventCode.PlayerEffect, w => { w.Write((byte)77); w.Write((byte)WeaponEffect.Misc); w.Write((byte)5); w.Write((byte)0); w.Write(1f); w.Write(1f); });
            m.Send(EventCode.CatchPhrase, w => w.Write((byte)77));
            // Still only the local player and Bob.
            Assert.Equal(2, m.Handler.AllPlayers.Length);
            // Damage with victim 77 and Bob as instigator leaves Bob's health alone.
            Assert.Equal(100f, bob.Health);
            // A grave stone for an unknown player is skipped, and the next one still stands.
            m.Send(EventCode.GraveStoneSpawned, w =>
            {
                w.Write((byte)2);
                foreach (byte index in new byte[] { 77, 5 })
                {
                    w.Write(index);
                    Match.Vector(w, Vector3.zero);
                    Fields.WriteWithIntLength(w, Encoding.Unicode.GetBytes("rip"));
                    w.Write((byte)0);
                }
            });
            // Entry 77 is read through and skipped, so Bob's entry after it still parses.
            Assert.Equal("Bob", Object.FindObjectsOfType<GraveStoneInfoHandler>().Single().GetComponentInChildren<TextMeshPro>().text);
        }
    }

    // One player entry of a movement packet: on foot, every field sent, aiming, jumping.
    static void Move(BinaryWriter w, float time, byte player, Vector3 position)
    {
        w.Write(time);
        // One entry.
        w.Write((byte)1);
        w.Write(player);
        w.Write((byte)PacketContainerFlags.All);
        w.Write((byte)DrivingState.None);
        Match.Vector(w, position);
        w.Write(10f);
        w.Write(90f);
        w.Write(true);
        w.Write(new byte[] { 127, 127, 254 });
        w.Write((byte)0x81);
        w.Write((byte)0);
    }

    // A player coming into the local chunk, holding weapon in the first of six equipment slots.
    public static void Entered(BinaryWriter w, byte player, float health, short weapon, DrivingState driving = DrivingState.None)
    {
        w.Write(player);
        w.Write((byte)TABGPlayerState.None);
        w.Write((int)weapon);
        w.Write(health);
        w.Write(false);
        w.Write(false);
        w.Write(0);
        // Slot count, matching the six shorts that follow.
        w.Write((byte)6);
        foreach (short item in new short[] { weapon, -1, -1, -1, -1, 1 })
            w.Write(item);
        w.Write((byte)0);
        w.Write(-1);
        w.Write(-1);
        w.Write(-1);
        w.Write((byte)driving);
    }

    static void Damage(BinaryWriter w, byte victim, byte instigator, float health)
    {
        w.Write(victim);
        w.Write(instigator);
        w.Write(health);
        w.Write((byte)0);
        w.Write(new byte[] { 127, 127, 254 });
    }

    internal static void Dead(BinaryWriter w, byte victim, byte killer, byte spectate, string name, bool ring = false)
    {
        // UTF-16, so "Eve" is 6 bytes.
        byte[] nameBytes = Encoding.Unicode.GetBytes(name);
        w.Write(victim);
        w.Write(killer);
        w.Write(spectate);
        // The length is cast to a byte, so names past 127 characters (255 bytes) wrap.
        w.Write((byte)nameBytes.Length);
        w.Write(nameBytes);
        w.Write(MatchContent.Pistol);
        w.Write(ring);
    }

    // The kill and global feed's rows as the HUD shows them.
    public static string[] Feed()
    {
        Transform grid = (Transform)SceneBuilder.Get(Object.FindObjectOfType<FeedManager>(), "m_FeedGrid");
        // Only active rows count; hidden rows are left out.
        return Enumerable.Range(0, grid.childCount).Select(i => grid.GetChild(i)).Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<TextMeshProUGUI>().text).ToArray();
    }
}
