using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Landfall.Network;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The match around the players: its states, loot, cars, chat, curses and the bomb mode, each from
// the server's events, and the requests the local player's actions send back.
public class InMatchWorldTests
{
    /// <summary>
    /// Each state arrives as a GameStateChanged event whose fields the handler reads in a fixed
    /// order, so each payload below must keep that order.
    /// </summary>
    [Fact]
    public void GameStatesRunTheCountdownPlaneDropRingAndEnd()
    {
        using (Match m = new Match(17640, world: Match.World(new[] { 400f, 100f })))
        {
            GameUIHandler ui = Object.FindObjectOfType<GameUIHandler>();
            // The console sends the same event a server would; byte 1 is the CountDown state and
            // the float is the seconds left. The wait ends only once the handler has applied it.
            m.Console("send all GameStateChanged byte:1 float:10", () => ClientGameHandler.CurrentGameState == GameState.CountDown);
            Assert.Equal("MATCH STARTS IN", Text(ui, "m_StateText"));
            Assert.Equal("10", Text(ui, "m_CountdownText"));
            // Sixty frames at the default step take one second off the countdown, so 10 becomes 9.
            m.Frames(60);
            Assert.Equal("9", Text(ui, "m_CountdownText"));
            // Opening the doors swings those of the local team's spawn house.
            m.Send(EventCode.GameStateChanged, w => w.Write((byte)GameState.OpenDoors));
            // The doors swing over several frames, so the test waits 70 before it checks the
            // angle, to one decimal place.
            m.Frames(70);
            Assert.Equal(90f, Object.FindObjectOfType<MapDoorTAG>().transform.localRotation.eulerAngles.y, 1);

            // Flying: the plane's path, the time of day and the round's modifier; the state goes on to Started.
            m.Send(EventCode.GameStateChanged, w =>
            {
                // The fields are the state, the plane's start and end points, the time of day and
                // the round's modifier. Modifier 1 shows as LOW GRAVITY.
                w.Write((byte)GameState.Flying);
                Match.Vector(w, new Vector3(0f, 100f, 0f));
                Match.Vector(w, new Vector3(100f, 100f, 0f));
                w.Write(0.25f);
                w.Write((byte)1);
            });
            Assert.Equal(GameState.Started, ClientGameHandler.CurrentGameState);
            Assert.Equal("LOW GRAVITY", Text(Object.FindObjectOfType<SpecialRoundUI>(), "m_TitleText"));
            Assert.Equal(0.25f, (float)SceneBuilder.Get(Object.FindObjectOfType<DayAndNightCycle>(), "m_TimeOfDay"), 3);
            Dropper plane = Object.FindObjectOfType<Dropper>();
            // Progress 1 puts the plane at the end of its path, (100, 100, 0), and the local
            // player rides it there.
            m.Send(EventCode.PlaneUpdate, w => w.Write(1f));
            m.Frames(1);
            Assert.Equal(new Vector3(100f, 100f, 0f), Player.localPlayer.m_hip.transform.position);
            // At the end of its path the plane asks the server to drop the local player.
            Assert.Equal("player=0 forward=(1, 0, 0)", m.Request("RequestAirplaneDrop"));
            m.Send(EventCode.PlayerAirplaneDropped, w => { w.Write((byte)0); Match.Vector(w, new Vector3(100f, 100f, 0f)); Match.Vector(w, Vector3.right); });
            Assert.True(m.Me.HasDropped);
            Assert.True(Player.localPlayer.GetComponent<Skydiving>().enabled);
            m.Send(EventCode.PlayerLand, w => { w.Write((byte)0); Match.Vector(w, new Vector3(100f, 0f, 0f)); });
            Assert.False(Player.localPlayer.GetComponent<Skydiving>().enabled);
            Assert.Equal(new Vector3(100f, 0f, 0f), Player.localPlayer.m_hip.transform.position);
            // What follows the local player has come along.
            m.Frames(1);
            Assert.Equal(new Vector3(100f, 0f, 0f), Object.FindObjectOfType<FollowLocalPlayer>().transform.position);
            Assert.Equal(new Vector3(100f, 0f, 0f), Player.localPlayer.GetComponentInChildren<FollowParentPlayer>().transform.position);

            // The ring closes on its next circle in base time over speed, and kills the local
            // player outside it, which the client reports.
            m.Send(EventCode.RingUpdate, w => { w.Write((byte)1); w.Write((byte)1); Match.Vector(w, new Vector3(-10f, 0f, 0f)); w.Write(100f); });
            m.Send(EventCode.RingUpdate, w => w.Write((byte)2));
            // Eleven frames of one second each give the ring time to reach its next circle.
            m.Frames(11, 1f);
            TheRing ring = Object.FindObjectOfType<TheRing>();
            Assert.Equal(new Vector3(-10f, 0f, 0f), ring.transform.position);
            Assert.Equal(100f, ring.transform.localScale.x);
            // The local player stands at (100, 0, 0), 110 from the new centre, beyond a scale of
            // 100. Fifteen more seconds outside the ring kill him.
            m.Frames(15, 1f);
            Assert.True(Player.localPlayer.m_playerDeath.dead);
            Assert.Equal("player=0", m.Request("RingDeath"));

            // Ending the game counts as the client leaving and flags the stats to be fetched.
            m.Send(EventCode.GameStateChanged, w => { w.Write((byte)GameState.Ended); w.Write((byte)0); });
            Assert.True(m.Handler.GameEnded);
            Assert.True(m.Handler.DidSelfLeave);
            Assert.True(PhotonServerConnector.RetrieveStats);
        }
    }

    [Fact]
    public void LootSpawnsIsPickedUpDroppedThrownSyncedAndRemoved()
    {
        using (Match m = new Match(17650))
        {
            // SpawnGun's fields are type, network index and position. The other loot events order
            // theirs differently.
            m.Send(EventCode.SpawnGun, w => { w.Write(MatchContent.Pistol); w.Write(100); Match.Vector(w, new Vector3(1f, 0f, 1f)); });
            Pickup pistol = Loot(100);
            Assert.Equal(MatchContent.Pistol, pistol.m_itemIndex);
            Assert.Equal(new Vector3(1f, 0f, 1f), pistol.transform.position);
            // Asking for it sends the request; the server's acceptance puts it in hand.
            Player.localPlayer.m_interactionHandler.PickUp(pistol, false, Pickup.EquipSlots.None, InteractionHandler.PickupMode.Full);
            Assert.Equal("player=0 item=100 slot=0", m.Request("RequestWeaponPickUp"));
            // The slot comes from the acceptance, not the request: slot 0 was asked for and Slot2
            // is where the pistol goes.
            m.Send(EventCode.WeaponPickUpAccepted, w => { w.Write((byte)0); w.Write(100); w.Write(MatchContent.Pistol); w.Write(1); w.Write((byte)Pickup.EquipSlots.Slot2); });
            Assert.Same(pistol, Player.localPlayer.m_inventory.Equipped[Pickup.EquipSlots.Slot2]);
            Assert.Equal(MatchContent.Pistol, m.Me.WeaponType);
            m.Handler.ClientRequestDrop(100, 1, new Vector3(2f, 0f, 2f));
            Assert.Equal("player=0 item=100 count=1 position=(2, 0, 2)", m.Request("RequestItemDrop"));

            // LootDropped puts the position first, then the type and the index.
            m.Send(EventCode.LootDropped, w => { Match.Vector(w, new Vector3(2f, 0f, 2f)); w.Write(MatchContent.Ammo); w.Write(101); });
            m.Send(EventCode.ItemDrop, w => { w.Write(102); w.Write(MatchContent.Ammo); w.Write(30); Match.Vector(w, new Vector3(3f, 0f, 3f)); });
            Assert.Equal(30, Loot(102).m_quanitity);
            // One count and one position, then an index, type and quantity for each item. Both
            // items share the position.
            m.Send(EventCode.PlayerDeathLootDrop, w =>
            {
                w.Write((ushort)2);
                Match.Vector(w, new Vector3(4f, 0f, 4f));
                foreach (int index in new[] { 103, 104 })
                {
                    w.Write(index);
                    w.Write(MatchContent.Ammo);
                    w.Write(5);
                }
            });
            Assert.NotNull(Loot(103));
            Assert.NotNull(Loot(104));

            // Eve throws a grenade, which syncs itself: a push on one of Eve's bodies reaches the
            // grenade's listeners, and the grenade then reports that it acted.
            TABGPlayerClient eve = m.Join(6, 1, "Eve");
            // Eve needs a spawned body for GetRigidBody to return one of her rigidbodies.
            m.Spawn(6, Vector3.zero);
            m.Send(EventCode.ItemThrown, w => { w.Write((byte)6); w.Write(105); w.Write(MatchContent.Grenade); w.Write(1); Match.Vector(w, Vector3.up); Match.Vector(w, Vector3.zero); w.Write(false); });
            Pickup grenade = Loot(105);
            Assert.NotNull(grenade.GetComponent<TrejectoryCalculator>());
            // A separate grenade, 106, lies on the ground so the test can reach its watcher.
            m.Send(EventCode.SpawnGun, w => { w.Write(MatchContent.Grenade); w.Write(106); Match.Vector(w, Vector3.zero); });
            ProjectileSyncWatcher watcher = Loot(106).GetComponent<ProjectileSyncWatcher>();
            Rigidbody pushed = null;
            watcher.DoStuffWithRigAction = rig => pushed = rig;
            // Sync index 106, not removed, then a RigidBody payload naming Eve (6) and her body 1.
            m.Send(EventCode.SyncProjectileEvent, w => { w.Write(106); w.Write(false); w.Write(new byte[3]); w.Write((byte)SyncProjectileDataType.RigidBody); w.Write((byte)6); w.Write((byte)1); });
            // The sync reaches the listener only on a later frame.
            m.Frames(2);
            Assert.Same(eve.NetworkPlayerHandler.GetRigidBody(1), pushed);
            Assert.NotNull(pushed);
            Assert.StartsWith("sync=106 removed=False", m.Request("RequestSyncProjectileEvent"));

            m.Send(EventCode.LootRemovedFromMap, w => w.Write(101));
            // Unity destroys an object only at the end of the frame, so the lookup needs that
            // frame to pass.
            m.Frames(1);
            Assert.Null(Loot(101));
            // The index int.MaxValue clears the loot lying on the map; 102 to 104 all go.
            m.Send(EventCode.LootRemovedFromMap, w => w.Write(int.MaxValue));
            m.Frames(1);
            Assert.Empty(Object.FindObjectsOfType<Pickup>().Where(p => p.NetworkIndex >= 102 && p.NetworkIndex <= 104));
        }
    }

    [Fact]
    public void CarsFromTheWorldStateFillTheirSeatsDriveAndTakeDamage()
    {
        using (Match m = new Match(17660, world: Match.World(new float[0], Car)))
        {
            TABGPlayerClient eve = m.Join(6, 1, "Eve"), ann = m.Join(7, 1, "Ann");
            m.Spawn(7, Vector3.zero);
            // Eve comes into the chunk driving car 12 with Ann beside her.
            m.Send(EventCode.PlayerEnteredChunk, w => { InMatchPlayerTests.Entered(w, 6, 100f, -1, DrivingState.Driving); w.Write(12); w.Write(new byte[] { 6, 7 }); });
            Car car = Object.FindObjectOfType<Car>();
            Assert.True(eve.IsDriving);
            Assert.Same(eve.CurrentCar, ann.CurrentCar);
            Assert.Same(car, ann.CurrentCar.CarReference);
            Assert.False(ann.IsDriving);
            Seat[] seats = car.GetComponentsInChildren<Seat>();
            Assert.Equal(new[] { 0, 1 }, seats.Select(s => s.NetworkIndex));
            // Seating is applied in the frame, so Ann's hip reaches seat 1 only after it.
            m.Frames(1);
            Assert.Equal(seats[1].transform.position, ann.PlayerObject.GetComponent<Player>().m_hip.transform.position);

            // Eve's driving moves the car.
            m.Send(EventCode.PlayerUpdate, w =>
            {
                w.Write(1f);
                w.Write((byte)1);
                w.Write((byte)6);
                w.Write((byte)PacketContainerFlags.All);
                w.Write((byte)DrivingState.Driving);
                Match.Vector(w, new Vector3(20f, 0f, 5f));
                w.Write((byte)7);
                w.Write(new byte[] { 127, 127, 254 });
                w.Write(0f);
                w.Write(0f);
                w.Write((byte)CarDrivingState.Honking);
                w.Write((byte)0);
            });
            m.Frames(1);
            Assert.Equal(new Vector3(20f, 0f, 5f), car.mainRig.position);
            Assert.Equal(CarDrivingState.Honking, car.DrivingState);
            // The float is the health the part is left with, not damage dealt: 100 becomes 30, not
            // 70.
            m.Send(EventCode.CarDamage, w => { w.Write((byte)0); w.Write(12); w.Write(30f); });
            Assert.Equal(30f, car.GetComponentInChildren<Damagable>().currentHealth);

            // Ann gets out and the local player asks for her seat, then gets in.
            m.Send(EventCode.SeatAccepted, w => { w.Write((byte)7); w.Write(12); w.Write(1); w.Write((byte)SeatAction.GetOut); });
            Assert.Null(ann.CurrentCar);
            // This only sends the request. The seat is taken when the acceptance below arrives.
            m.Handler.ClientRequestSeat(seats[1], SeatAction.GetIn);
            Assert.Equal("player=0 car=12 seat=1 action=0", m.Request("RequestSeat"));
            m.Send(EventCode.SeatAccepted, w => { w.Write((byte)0); w.Write(12); w.Write(1); w.Write((byte)SeatAction.GetIn); Match.Vector(w, new Vector3(20f, 0f, 5f)); w.Write((byte)7); });
            Assert.Same(eve.CurrentCar, m.Me.CurrentCar);
            m.Frames(1);
            Assert.Equal(seats[1].transform.position, Player.localPlayer.m_hip.transform.position);
        }
    }

    [Fact]
    public void ChatThrownChatMarkersPingsCatchphrasesAndKicksReachTheScene()
    {
        using (Match m = new Match(17670))
        {
            TABGPlayerClient bob = m.Join(5, 0, "Bob");
            m.Spawn(5, Vector3.zero);
            TextMeshPro bubble = (TextMeshPro)SceneBuilder.Get(bob.NetworkPlayerHandler, "m_ChatBubble");
            string said = null;
            m.Handler.AddOnChatMessagerecievedAction((player, text) => said = player.PlayerName + ": " + text);
            m.Console("send all ChatMessage byte:5 string:hello", () => said != null);
            Assert.Equal("Bob: hello", said);
            Assert.Equal("hello", bubble.text);
            Assert.True(bubble.gameObject.activeSelf);
            // Six seconds pass, and by then the bubble has hidden itself.
            m.Frames(6, 1f);
            Assert.False(bubble.gameObject.activeSelf);
            m.Send(EventCode.CatchPhrase, w => w.Write((byte)5));
            Assert.Equal("HELLO GOOD GAME WINNER", bubble.text);

            // The length byte 4 is the byte count of "yo" in UTF-16: two characters of two bytes
            // each.
            m.Send(EventCode.ThrowChatMessage, w => { w.Write((byte)5); Match.Vector(w, Vector3.up); w.Write(0f); w.Write(90f); w.Write((byte)4); w.Write(Encoding.Unicode.GetBytes("yo")); });
            TextMeshPro thrown = Object.FindObjectsOfType<TextMeshPro>().Single(t => t.text == "yo");
            Assert.Equal("PARROT_STANDARD", thrown.name);

            // Bob's marker stands until he takes it away; his ping goes by itself.
            MarkerHandler markers = Object.FindObjectOfType<MarkerHandler>();
            m.Send(EventCode.PlayerMarkerEvent, w => Marker(w, 5, MarkerType.Marker));
            Assert.Equal(new Vector3(3f, 0f, 3f), markers.transform.GetChild(0).position);
            // Removing a marker needs only the player and the action.
            m.Send(EventCode.PlayerMarkerEvent, w => { w.Write((byte)5); w.Write((byte)MarkerActionType.Remove); });
            m.Send(EventCode.PlayerMarkerEvent, w => Marker(w, 5, MarkerType.Ping));
            // The removed marker is destroyed at the end of the frame, so one child remains: the
            // ping.
            m.Frames(1);
            Assert.Equal(1, markers.transform.childCount);
            m.Frames(6, 1f);
            Assert.Equal(0, markers.transform.childCount);

            m.Handler.SendChatMessage("hi");
            Assert.Equal("player=0 message=\"hi\"", m.Request("ChatMessage"));
            m.Handler.ClientAddMarker(new Vector3(1f, 2f, 3f), Vector3.up, MarkerType.Ping);
            Assert.Equal("player=0 action=0 position=(1, 2, 3) normal=(0, 1, 0) type=1", m.Request("PlayerMarkerAdded"));
            int ping = 0;
            m.Handler.AddOnPingChangedAction(p => ping = p);
            // The ping is reported only after a measured round trip, so the test waits for a value
            // above zero.
            Assert.True(m.Until(() => ping > 0));

            // The kick shows in the message box, once the user has dismissed what it showed before.
            m.Send(EventCode.KickPlayerMessage, w => w.Write((byte)3));
            UIMessageBox box = Singleton<GlobalCanvasSingleton>.Instance.UIMessageBox;
            // At most five dismissals keep the loop finite. The assertion after it fails if the
            // kick never showed.
            for (int i = 0; i < 5 && Text(box, "m_Text") != "Kick Code: 3"; i++)
                ((Button)SceneBuilder.Get(box, "m_DismissButton")).onClick.Invoke();
            Assert.Equal("Kick Code: 3", Text(box, "m_Text"));
        }
    }

    [Fact]
    public void CursesBlessingsSoulsAndSpellDropsComeAndGo()
    {
        using (Match m = new Match(17680))
        {
            TABGPlayerClient bob = m.Join(5, 0, "Bob");
            m.Spawn(5, Vector3.zero, curse: 0);
            Assert.Equal(new List<int> { 0 }, bob.GetCurses());
            Curse carried = bob.PlayerObject.GetComponentInChildren<Curse>();
            Assert.Equal("SLOWNESS", carried.curseName);
            m.Send(EventCode.CurseCleansed, w => w.Write(new byte[] { 5, 0 }));
            Assert.Empty(bob.GetCurses());
            m.Send(EventCode.BlessingRecieved, w => { w.Write((byte)5); w.Write(MatchContent.Blessing); w.Write(-1); w.Write(-1); });
            Assert.Equal(MatchContent.Blessing, bob.GetBlessings()[0]);
            // The old curse is destroyed at the end of the frame.
            m.Frames(1);
            // A destroyed Unity object compares equal to null through Unity's == but is not a C#
            // null, so Assert.Null would not see it.
            Assert.True(carried == null);
            Assert.Equal("SWIFTNESS", bob.PlayerObject.GetComponentInChildren<Curse>().curseName);
            Assert.Equal(new[] { "Bob RECIEVED THE CURSE OF: SLOWNESS", "Bob WAS CLEANSED OF: SLOWNESS" }, InMatchPlayerTests.Feed());

            // Souls lie where a player died; three of them buy a cleansing.
            m.Send(EventCode.SoulDrop, w => { w.Write((byte)5); Match.Vector(w, new Vector3(1f, 0f, 0f)); w.Write(200); });
            Assert.Equal(PhotonServerHandler.SOUL_ITEM_INDEX, Loot(200).m_itemIndex);
            m.Send(EventCode.PlayerLootRecieved, w => { w.Write((ushort)1); w.Write(MatchContent.Soul); w.Write(3); w.Write(0); });
            Assert.Equal(3, Player.localPlayer.m_inventory.GetCountOfSoulsInInventory());
            // The souls leave the inventory at the request, before any answer from the server: 3
            // become 0.
            m.Handler.ClientRequestCleanseCurse(CurseDatabase.Instance.GetCurseDataEntry(0).curse);
            Assert.Equal("player=0 curse=0", m.Request("RequestCurseCleanse"));
            Assert.Equal(0, Player.localPlayer.m_inventory.GetCountOfSoulsInInventory());

            // A spell drop opens when the server says so and lays its loot out over it.
            m.Send(EventCode.DropSpawned, w => { w.Write(300); Match.Vector(w, new Vector3(0f, 0f, 5f)); w.Write((byte)Curse.Rarity.Rare); });
            WorldDrop drop = Object.FindObjectOfType<WorldDrop>();
            Assert.Equal(Curse.Rarity.Rare, drop.Rarity);
            drop.Interact();
            Assert.Equal("player=0 drop=300", m.Request("RequestClickInteract"));
            m.Send(EventCode.DropOpened, w =>
            {
                w.Write(300);
                w.Write((byte)2);
                foreach (int index in new[] { 301, 302 })
                {
                    w.Write(index);
                    w.Write(MatchContent.Ammo);
                    w.Write(5);
                }
            });
            Assert.True(drop.IsOpen);
            // The loot is laid out one item per frame, each 1 above the drop. The drop at (0, 0,
            // 5) puts item 301 at (0, 1, 5).
            m.Frames(1);
            Assert.Equal(new Vector3(0f, 1f, 5f), Loot(301).transform.position);
            Assert.Equal(5, Loot(301).m_quanitity);
            m.Frames(1);
            Assert.Equal(MatchContent.Ammo, Loot(302).m_itemIndex);

            // A respawn that gives Bob a new index brings the curse it carries to him.
            m.Send(EventCode.PlayerRespawn, w => { w.Write(new byte[] { 1, 5, 8 }); w.Write(100f); Match.Vector(w, Vector3.zero); w.Write(0f); w.Write((byte)0); });
            Assert.Equal(8, bob.PlayerIndex);
            Assert.Equal(new List<int> { 0 }, bob.GetCurses());
        }
    }

    [Fact]
    public void BombModePlantsDefusesBuysPaysAndExplodes()
    {
        using (Match m = new Match(17690, GameMode.Bomb))
        {
            Assert.Equal(GameMode.Bomb, m.Handler.CurrentGameMode);
            // Byte 3 is the Started state. The 90 seconds show as 1:30.
            m.Console("send all GameStateChanged byte:3 int:90", () => ClientGameHandler.CurrentGameState == GameState.Started);
            Assert.Equal("1:30", Text(GM_Timer.instance, "m_TimerText"));

            // With the bomb in the backpack, the bomb site asks the server to plant it.
            m.Send(EventCode.PlayerLootRecieved, w => { w.Write((ushort)1); w.Write(MatchContent.Bomb); w.Write(1); w.Write(0); });
            Object.FindObjectOfType<BombSiteInteractable>().Interact();
            Assert.StartsWith("position=(", m.Request("RequestPlantBomb"));
            m.Send(EventCode.BombPlanted, w => { w.Write((byte)0); Match.Vector(w, new Vector3(5f, 0f, 5f)); w.Write(40f); });
            Assert.Equal("0:40", Text(GM_Timer.instance, "m_TimerText"));
            // Defusing takes input from the local player until it stops.
            m.Send(EventCode.BombStartDefuse, w => { w.Write((byte)0); w.Write(5f); });
            Assert.False(Player.localPlayer.input.enabled);
            m.Send(EventCode.BombStopDefuse, w => w.Write((byte)0));
            Assert.True(Player.localPlayer.input.enabled);

            m.Send(EventCode.MoneyChanged, w => { w.Write((byte)1); w.Write((byte)0); w.Write(800); });
            Assert.Equal("$800", Text(GM_Money.instance, "m_MoneyText"));
            m.Handler.RequestBuyWeapon(new BuyGunWrapper(0, MatchContent.Pistol, 30, new int[0]));
            Assert.Equal("player=0 weapon=1 ammo=30 attachments=[]", m.Request("RequestPurchaseGun"));
            m.Send(EventCode.GunPurchasedAccepted, w => { w.Write((byte)0); w.Write(500f); w.Write(MatchContent.Pistol); w.Write(0); w.Write(30); w.Write(0); });
            m.Frames(3);
            Assert.Contains(Player.localPlayer.m_inventory.Equipped.Values, p => p.m_itemIndex == MatchContent.Pistol);
            Assert.Equal(30, ((Dictionary<int, int>)SceneBuilder.Get(Player.localPlayer.m_inventory, "m_Backpack"))[MatchContent.Ammo]);
            m.Send(EventCode.ScoresChanged, w => { w.Write((byte)2); w.Write((byte)1); w.Write(true); w.Write((byte)2); w.Write(false); w.Write(false); });
            Assert.Equal("1 - 0", Text(GM_PointCounter.instance, "m_PointsText"));

            // The round ends with the bomb going off where it was planted, close to the local player.
            GameObject planted = Object.FindObjectsOfType<Transform>().Single(t => t.name == "BombPlantedDrop(Clone)").gameObject;
            m.Send(EventCode.GameStateChanged, w => { w.Write((byte)GameState.RoundOver); w.Write((byte)0); w.Write((byte)RoundOverCause.BombExploded); });
            m.Frames(15);
            // The null check uses Unity's == on purpose, since the bomb is a destroyed object
            // rather than a C# null.
            Assert.True(planted == null);
            Assert.Equal(new Vector3(5f, 0f, 5f), Object.FindObjectOfType<ExplosionIfClose>().transform.position);
            Assert.NotEmpty(Object.FindObjectsOfType<Transform>().Where(t => t.name == "m_Effect(Clone)"));
            Assert.Equal("0:00", Text(GM_Timer.instance, "m_TimerText"));
        }
    }

    [Fact]
    public void FlyingStartsWithoutAGameUI()
    {
        using (Match m = new Match(18200))
        {
            // Flying must still start and spawn the plane when no game UI is assigned.
            ClientGameHandler.AssignGameUIHandler(null);
            m.Send(EventCode.GameStateChanged, w => { w.Write((byte)GameState.Flying); Match.Vector(w, Vector3.zero); Match.Vector(w, Vector3.right); w.Write(0.25f); w.Write((byte)1); });
            Assert.Equal(GameState.Started, ClientGameHandler.CurrentGameState);
            Assert.NotNull(Object.FindObjectOfType<Dropper>());
        }
    }

    [Fact]
    public void CarDamageBeforeTheCarIsInSightReachesItWhenItComes()
    {
        using (Match m = new Match(18210, world: Match.World(new float[0], Car)))
        {
            // The damage arrives before the car is in sight. It is kept and applied once the car
            // comes with Eve.
            m.Send(EventCode.CarDamage, w => { w.Write((byte)0); w.Write(12); w.Write(30f); });
            m.Join(6, 1, "Eve");
            m.Join(7, 1, "Ann");
            m.Spawn(7, Vector3.zero);
            m.Send(EventCode.PlayerEnteredChunk, w => { InMatchPlayerTests.Entered(w, 6, 100f, -1, DrivingState.Driving); w.Write(12); w.Write(new byte[] { 6, 7 }); });
            Assert.Equal(30f, Object.FindObjectOfType<Car>().GetComponentInChildren<Damagable>().currentHealth);
        }
    }

    [Fact]
    public void ABlessingThatSyncsItselfIsTheFirstWatcherToRegister()
    {
        using (Match m = new Match(18220))
        {
            TABGPlayerClient bob = m.Join(5, 0, "Bob");
            m.Spawn(5, Vector3.zero);
            // The watcher is added to the database's blessing, so the copy Bob receives carries
            // one too.
            CurseDatabase.Instance.blessings[0].curse.gameObject.AddComponent<ProjectileSyncWatcher>();
            m.Send(EventCode.BlessingRecieved, w => { w.Write((byte)5); w.Write(MatchContent.Blessing); w.Write(-1); w.Write(-1); });
            // The blessing's copy exists only after a frame.
            m.Frames(1);
            int got = 0;
            bob.PlayerObject.GetComponentInChildren<ProjectileSyncWatcher>().DoStuffWithIntAction = i => got = i;
            // Bob's index plus (the blessing's slot + 1) * 10000.
            m.Send(EventCode.SyncProjectileEvent, w => { w.Write(10005); w.Write(false); w.Write(new byte[3]); w.Write((byte)SyncProjectileDataType.Int); w.Write(7); });
            m.Frames(2);
            Assert.Equal(7, got);
        }
    }

    // The car in the world state: type, network index, its two seats and its one part.
    static void Car(BinaryWriter w)
    {
        w.Write(MatchContent.Car);
        w.Write(12);
        w.Write(2);
        w.Write(0);
        w.Write(1);
        w.Write((byte)1);
        w.Write((byte)0);
        // The part starts at 100 health. CarDamage then sets it to 30.
        w.Write(100f);
        w.Write("Wheel");
    }

    static void Marker(BinaryWriter w, byte player, MarkerType type)
    {
        w.Write(player);
        w.Write((byte)MarkerActionType.Add);
        Match.Vector(w, new Vector3(3f, 0f, 3f));
        Match.Vector(w, Vector3.up);
        w.Write((byte)type);
    }

    /// <summary>
    /// Returns null when no active Pickup has the index; the removal checks rely on that.
    /// </summary>
    static Pickup Loot(int networkIndex) => Object.FindObjectsOfType<Pickup>().FirstOrDefault(p => p.NetworkIndex == networkIndex);

    /// <summary>
    /// Reads the text of the TMP_Text held in the component's field with that name.
    /// </summary>
    static string Text(Component owner, string field) => ((TMP_Text)SceneBuilder.Get(owner, field)).text;
}
