// What the game scenes' assets and objects hold for a match: the loot, car, curse and round-modifier
// databases with blank placeholder prefabs, the game modes' objects (timer, money, score, bomb site,
// spawn-house door, walls, loot spawns), the scene objects that follow the local player, and the
// end of a match: the podium with its camera and the boss arena.
using System;
using System.Collections.Generic;
using System.Linq;
using Landfall.Network;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class MatchContent
{
    // The placeholder items' loot indices, and the car's type.
    public const int Pistol = 1, Ammo = 2, Grenade = 3, Soul = 4, Bomb = 5, Blessing = 6, Car = 0;

    public static void Build(SceneBuilder b, PhotonServerHandler handler, Transform hud)
    {
        CurseDatabase curses = CurseDatabase.Instance;
        curses.curses = new List<CurseDataEntry> { new CurseDataEntry { curse = Spell(b, "SLOWNESS") } };
        curses.blessings = new List<CurseDataEntry> { new CurseDataEntry { curse = Spell(b, "SWIFTNESS", typeof(PublicInt)) } };

        GameObject ammo = Item(b, Ammo, "Ammo", Pickup.WeaponType.Ammo);
        Item(b, Pistol, "Pistol", Pickup.WeaponType.Weapon, typeof(Gun)).GetComponent<Gun>().m_ammoType = ammo;
        Item(b, Grenade, "Grenade", Pickup.WeaponType.Throwable).GetComponent<Pickup>().NetworkSyncThis = true;
        Item(b, Blessing, "Blessing", Pickup.WeaponType.Ammo, typeof(BlessingPickup)).GetComponent<BlessingPickup>().currentBlessing = curses.blessings[0].curse;
        SceneBuilder.Set(handler, "m_SoulDrop", Item(b, Soul, "Soul", Pickup.WeaponType.Ammo).GetComponent<Pickup>());
        SceneBuilder.Set(handler, "m_BombDrop", Item(b, Bomb, "Bomb", Pickup.WeaponType.Ammo).GetComponent<Pickup>());
        SceneBuilder.Set(handler, "m_BombExplosion", b.Prefab("BombExplosion", typeof(Explosion), typeof(ExplosionIfClose)));

        // A car: its body is the main rigidbody, the driver's seat steers it, one part takes damage.
        GameObject car = b.Prefab("Car", (own, root) =>
        {
            own.FillObjects = false;
            Car c = root.GetComponent<Car>();
            c.mainRig = root.GetComponent<Rigidbody>();
            c.input = root.GetComponent<CarInput>();
            own.Add<Seat>(root, "DriverSeat").inputHandler = c.input;
            own.Add(root, "PassengerSeat", typeof(Seat)).transform.localPosition = new Vector3(1f, 0f, 0f);
            own.Add(root, "Wheel", typeof(Damagable));
        }, typeof(Car), typeof(Rigidbody), typeof(CarInput));
        CarDatabase.Instance.items[Car] = new CarDataEntry { prefab = car, Index = Car };
        TABGLootPresetDatabase.Instance.matchModifiers = new List<MatchModifier> { new MatchModifier { Index = 1, ModifierTitle = "LOW GRAVITY", ModifierDescription = "Everyone falls slowly" } };

        foreach (Type type in new[] { typeof(GM_Timer), typeof(GM_Money), typeof(GM_PointCounter), typeof(GM_WinRound), typeof(GM_LoseRound),
            typeof(GM_WinGame), typeof(GM_LoseGame) })
        {
            b.Add(hud, type.Name, type);
        }
        // The scoreboard: its goal over a box per team holding a row per player, in a vertical grid.
        ScoreboardUIHandler scoreboard = hud.GetComponentInChildren<ScoreboardUIHandler>();
        Transform board = b.Add(scoreboard.transform, "Board").transform;
        SceneBuilder.Set(scoreboard, "m_ScoreBoardObject", board.gameObject);
        SceneBuilder.Set(scoreboard, "m_GoalText", b.Add<TextMeshProUGUI>(board, "Goal"));
        SceneBuilder.Set(scoreboard, "m_BoxGridObject", b.Add(board, "Grid", typeof(VerticalLayoutGroup)).transform);
        SceneBuilder.Set(scoreboard, "m_TeamBoxCell", b.Prefab("TeamBox", (own, root) => SceneBuilder.Set(root.GetComponent<TeamStandingScoreboardUIHandler>(), "m_PlayerRowPrefab",
            b.Prefab("PlayerRow", typeof(PlayerStandingScoreboardHandler), typeof(Image))), typeof(TeamStandingScoreboardUIHandler), typeof(Image)));

        b.Add(null, "Sun", typeof(DayAndNightCycle));
        b.Add(null, "BombSite", typeof(BombSiteInteractable));
        b.Add(null, "Walls", typeof(TeamSoloSelectorBrawl));
        b.Add(b.Add(null, "LootSpawns", typeof(FixLoot)).transform, "LootTAG", typeof(LootTAG));
        Transform house = b.Add(null, "SpawnHouse", typeof(BrawlSpawnHouseTag)).transform;
        SceneBuilder.Set(b.Add(house, "Door", typeof(MapDoorTAG), typeof(CodeAnimationTABG)).GetComponent<CodeAnimationTABG>(), "m_EndRotation", new Vector3(0f, 90f, 0f));
        b.Add<FollowLocalPlayer>(null, "MapCamera").lockY = true;
        FollowLocalPlayerCamera sky = b.Add<FollowLocalPlayerCamera>(null, "SkyCamera");
        sky.pos = sky.rot = true;
        b.Add(null, "CameraRig", typeof(FollowLocalPlayerCameraSpring));

        // The podium: a place per winner, each with its name plate; the battle camera's view of it
        // stands apart, since every child of the podium is a place.
        Transform podium = b.Add(null, "Podium", typeof(ScorePodiumHandler)).transform;
        for (int i = 0; i < 3; i++)
        {
            Transform place = b.Add(podium, "Place" + (i + 1)).transform;
            place.position = new Vector3(2f * i, 500f, 0f);
            b.Add(place, "Name", typeof(TextMeshPro));
        }
        Transform view = b.Add(null, "PodiumView").transform;
        view.position = new Vector3(0f, 502f, -10f);
        BattleCameraTAG battleCamera = b.Add(null, "BattleCamera", typeof(BattleCameraTAG), typeof(Camera)).GetComponent<BattleCameraTAG>();
        battleCamera.GetComponent<Camera>().enabled = false;
        SceneBuilder.Set(battleCamera, "m_PodiumView", view);
        // The boss arena, off until a player is sent to the boss fight, spawns them at its spawn point.
        GameObject arena = b.Add(null, "BossArena", typeof(BossFightHandler));
        arena.SetActive(false);
        Transform spawn = b.Add(arena.transform, "PlayerSpawn").transform;
        spawn.position = new Vector3(0f, 900f, 0f);
        SceneBuilder.Set(arena.GetComponent<BossFightHandler>(), "m_PlayerSpawn", spawn);
        SceneBuilder.Set(b.Add<BossParent>(null, "BossParent"), "m_Boss", arena);
    }

    private static Curse Spell(SceneBuilder b, string name, params Type[] more)
    {
        Curse curse = b.Prefab(name, new[] { typeof(Curse) }.Concat(more).ToArray()).GetComponent<Curse>();
        curse.curseName = name;
        return curse;
    }

    private static GameObject Item(SceneBuilder b, int index, string name, Pickup.WeaponType type, params Type[] more)
    {
        GameObject prefab = b.Prefab(name, (own, root) => own.FillObjects = false, new[] { typeof(Pickup), typeof(Rigidbody) }.Concat(more).ToArray());
        Pickup pickup = prefab.GetComponent<Pickup>();
        pickup.m_itemIndex = index;
        pickup.itemName = name;
        pickup.weaponType = type;
        LootDatabase.Instance.items[index] = new LootDataEntry { prefab = prefab };
        return prefab;
    }
}
