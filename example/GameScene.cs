// The game scenes that ServerConnector.LoadGameScene and ReloadScene load: the server handler with
// its prefabs (blank placeholders carrying the components the code looks up on their copies) and
// the match's UI handlers.
using System;
using Landfall.Network;
using Landfall.TABG;
using Landfall.TABG.UI;
using TMPro;
using UnityEngine;

public static class GameScene
{
    public static void Build()
    {
        SceneBuilder b = new SceneBuilder();
        Transform hud = b.Add(null, "HUD", true, typeof(Canvas)).transform;
        foreach (Type type in new[] { typeof(GameUIHandler), typeof(MarkerHandler), typeof(FeedManager), typeof(ScoreboardUIHandler),
            typeof(Game.HealthBarHandler) })
        {
            b.Add(hud, type.Name, type);
        }
        // The round's banner is part of the game UI, where the game state finds it.
        b.Add(hud.Find(nameof(GameUIHandler)), nameof(SpecialRoundUI), typeof(SpecialRoundUI));
        MenuScreens.Admin(b, hud);
        // The squad's portraits go under its first child, one copy of the portrait prefab each.
        TeamPortraitsHandler portraits = b.Add<TeamPortraitsHandler>(hud, nameof(TeamPortraitsHandler));
        b.Add(portraits.transform, "Portraits");
        portraits.portraitPrefab = b.Prefab("Portrait", (own, root) =>
        {
            own.Add(root, "HealthBar", typeof(Game.HealthBarHandler));
            own.Add(root, "Name", typeof(TextMeshProUGUI));
            own.Add(root, "Death").SetActive(false);
        });

        PhotonServerHandler handler = b.Add<PhotonServerHandler>(null, nameof(PhotonServerHandler));
        SceneBuilder.Set(handler, "m_PlayerObject", PlayerPrefab(b));
        SceneBuilder.Set(handler, "m_BombPlantedDrop", b.Prefab("BombPlantedDrop", typeof(Pickup)));
        SceneBuilder.Set(handler, "m_SpellDrop", b.Prefab("SpellDrop", typeof(WorldDrop)));
        SceneBuilder.Set(handler, "m_TheRing", b.Prefab("TheRing", typeof(TheRing)));
        SceneBuilder.Set(handler, "m_Plane", b.Prefab("Plane", typeof(Dropper)));
        SceneBuilder.Set(handler, "m_PlayerGraveStone", b.Prefab("GraveStone", typeof(GraveStoneInfoHandler)));
        SceneBuilder.Set(handler, "m_SpectatorScreen", b.Prefab("SpectatorScreen"));
        MatchContent.Build(b, handler, hud);
        b.Fill();
    }

    // The character: the components the code fetches on it, and the body parts and cameras it
    // finds in its children.
    public static GameObject PlayerPrefab(SceneBuilder b)
    {
        GameObject player = b.Prefab("Player", (own, root) =>
        {
            own.FillObjects = false;
            own.Add(root, "TabsUnit");
            // The body's parts, each a rigidbody the network knows by its index.
            Transform body = own.Add(own.Add(own.Add(root, "Animation").transform, "Body(Clone)").transform, "Rigidbodies").transform;
            foreach (Type part in new[] { typeof(Hip), typeof(Torso), typeof(Head), typeof(HandRight) })
            {
                own.Add(body, part.Name, part, typeof(Rigidbody), typeof(RigidBodyIndex));
            }
            // What rides along: the health tag over it, and bits that follow its hip, head and ground.
            E_Knowledge knowledge = own.Add<E_Knowledge>(root, "Knowledge");
            own.Add(knowledge.transform, "Canvas", typeof(Canvas));
            knowledge.nameText = own.Add<TextMeshProUGUI>(knowledge.transform, "Name");
            knowledge.hpText = own.Add<TextMeshProUGUI>(knowledge.transform, "Health");
            own.Add(root, "HipFollower", typeof(FollowParentPlayer));
            own.Add<FeatureFindAndFollowHead>(root, "HeadFeature").speed = 10f;
            own.Add(root, "Raycast", typeof(Raycast));
            own.Add(root, "UpNormal", typeof(FollowUpNormal));
            Transform look = own.Add(own.Add(root, "RotateByMouseInput", typeof(TABG.RotateByMouseInput)).transform, "MouseYLook", typeof(TABG.MouseYLook)).transform;
            own.Add(look, "PlayerCamera", typeof(PlayerCamera), typeof(Camera), typeof(FMODUnity.StudioListener));
            own.Add(look, "UICharacterCamera", typeof(UICharacterCamera), typeof(Camera));
            // The local player's own HUD comes with it: the inventory and the name tags over the others.
            GameObject inventory = b.Prefab("Inventory", (_, inv) =>
            {
                inv.GetComponent<TeamMateNames>().playerNamePrefab = b.Prefab("PlayerName", typeof(Game.TeamMateNameUI));
                SceneBuilder.Set(inv.GetComponent<InventoryUI>(), "m_LockedOutScreenPrefab", b.Prefab("LockedOutScreen", typeof(UILockedOutScreen)));
            }, typeof(InventoryUI), typeof(TeamMateNames));
            SceneBuilder.Set(root.GetComponent<Player>(), "m_inventoryPrefab", inventory);
            SceneBuilder.Set(root.GetComponent<NetworkPlayer>(), "m_ThrownChatPrefab", b.Prefab("ThrownChat", typeof(TextMeshPro)));
            SceneBuilder.Set(root.GetComponent<NetworkPlayer>(), "m_ChatBubble", own.Add<TextMeshPro>(root, "ChatBubble"));
        }, typeof(Player), typeof(NetworkPlayer), typeof(HasControl), typeof(InputHandler), typeof(PlayerDeath), typeof(WeaponHandler),
            typeof(InteractionHandler), typeof(Skydiving), typeof(CharacterGearHandler), typeof(PlayerMaterialSwapper));
        return player;
    }
}
