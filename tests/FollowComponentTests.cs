using FMODUnity;
using TABG;
using UnityEngine;
using Xunit;

// Plays the scene's and the inspector's part for the small-component tests; its Frames and Near serve
// the other tests too.
static class CoreRig
{
    public static GameObject Child(GameObject parent, string name, Vector3 localPosition)
    {
        GameObject go = new GameObject(name);
        // false keeps the given values local, so localPosition is relative to the parent.
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = localPosition;
        return go;
    }

    // A character as its prefab holds it, initialized as NetworkPlayer.GetControl does for a
    // remote one; local also makes it Player.localPlayer.
    public static Player Character(Vector3 at, bool local = true)
    {
        GameObject root = new GameObject("Player");
        // Kept inactive while the parts and components go on, so none of them wakes before the
        // whole body and its stats are in place.
        root.SetActive(false);
        root.transform.position = at;
        root.AddComponent<HasControl>();
        root.AddComponent<PlayerDeath>();
        Child(root, "Hip", Vector3.zero).AddComponent<Hip>();
        Child(root, "Torso", new Vector3(0f, 0.5f, 0f)).AddComponent<Torso>();
        Child(root, "Head", new Vector3(0f, 1f, 0f)).AddComponent<Head>();
        Child(root, "TabsUnit", Vector3.zero);
        Child(root, "Aim", Vector3.zero).AddComponent<RotateByMouseInput>().gameObject.AddComponent<MouseYLook>();
        GameObject cam = Child(root, "Camera", new Vector3(0f, 1f, -2f));
        cam.AddComponent<Camera>();
        cam.AddComponent<StudioListener>();
        cam.AddComponent<PlayerCamera>();
        Player player = root.AddComponent<Player>();
        player.stats = new CharacterStatMods();
        root.SetActive(true);
        // Called only after activation, once every component has woken.
        player.Initialize(false);
        if (local)
            Player.localPlayer = player;
        return player;
    }

    public static void Frames(int count, float dt = 1f / 60f)
    {
        // Each step is one engine frame of dt seconds; the default is 1/60 s.
        for (int i = 0; i < count; i++)
            EngineHost.RunFrame(dt);
    }

    public static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
    {
        // Compares by distance, so the tolerance is a radius around expected.
        Assert.True(Vector3.Distance(expected, actual) < tolerance, "expected " + expected + " got " + actual);
    }
}

public class FollowComponentTests
{
    public FollowComponentTests()
    {
        EngineHost.Reset();
        // localPlayer is static and outlives a test, so each test starts without one.
        Player.localPlayer = null;
    }

    [Fact]
    public void LocalFollowersWaitForTheLocalPlayerThenTrackItsHipAndCameraFromTheNextFrame()
    {
        // These followers exist before any local player; the two empty frames below must leave
        // them where they are.
        FollowLocalPlayer flat = new GameObject("flat").AddComponent<FollowLocalPlayer>();
        flat.lockY = true;
        flat.transform.position = new Vector3(0f, 7f, 0f);
        FollowLocalPlayer full = new GameObject("full").AddComponent<FollowLocalPlayer>();
        FollowLocalPlayerCamera camPos = new GameObject("camPos").AddComponent<FollowLocalPlayerCamera>();
        camPos.pos = true;
        FollowLocalPlayerCamera camRot = new GameObject("camRot").AddComponent<FollowLocalPlayerCamera>();
        camRot.rot = true;
        CoreRig.Frames(2);
        Player player = CoreRig.Character(new Vector3(1f, 2f, 3f));
        Transform cam = player.m_playerCamera.transform;
        cam.rotation = Quaternion.Euler(0f, 90f, 0f);
        EngineHost.RunFrame();
        // The frame right after the character appears moves nothing yet: flat keeps y 7 and full
        // stays at zero though the hip is at (1, 2, 3).
        CoreRig.Near(new Vector3(0f, 7f, 0f), flat.transform.position);
        CoreRig.Near(Vector3.zero, full.transform.position);

        player.transform.position = new Vector3(4f, 5f, 6f);
        EngineHost.RunFrame();
        // From the next frame on, flat takes x and z of the hip at (4, 5, 6) and keeps its own y
        // of 7.
        CoreRig.Near(new Vector3(4f, 7f, 6f), flat.transform.position);
        CoreRig.Near(new Vector3(4f, 5f, 6f), full.transform.position);
        // The camera's local (0, 1, -2) under the root at (4, 5, 6) gives (4, 6, 4); pos alone
        // leaves the facing at forward.
        CoreRig.Near(new Vector3(4f, 6f, 4f), camPos.transform.position);
        CoreRig.Near(Vector3.forward, camPos.transform.forward);
        // Yaw 90 turns forward (0, 0, 1) into right (1, 0, 0); rot alone leaves the position at
        // zero.
        CoreRig.Near(Vector3.right, camRot.transform.forward);
        CoreRig.Near(Vector3.zero, camRot.transform.position);
    }

    [Fact]
    public void CameraSpringLagsBehindAMoveAndSettlesOnThePoseWhileFullHelpSnaps()
    {
        FollowLocalPlayerCameraSpring spring = new GameObject("spring").AddComponent<FollowLocalPlayerCameraSpring>();
        FollowLocalPlayerCameraSpring snap = new GameObject("snap").AddComponent<FollowLocalPlayerCameraSpring>();
        snap.help = 1f;
        Transform cam = CoreRig.Character(Vector3.zero).m_playerCamera.transform;
        EngineHost.RunFrame();
        // The camera starts at its local (0, 1, -2) and moves 5 along x.
        cam.position += new Vector3(5f, 0f, 0f);
        cam.rotation = Quaternion.Euler(0f, 90f, 0f);
        EngineHost.RunFrame();
        CoreRig.Near(cam.position, snap.transform.position);
        // One frame in, the spring lies strictly between the old x of 0 and the new x of 5.
        Assert.InRange(spring.transform.position.x, 0.1f, 4.9f);

        // 120 frames of 1/60 s are two seconds, enough to settle within 0.01.
        CoreRig.Frames(120);
        CoreRig.Near(cam.position, spring.transform.position, 0.01f);
        CoreRig.Near(Vector3.right, spring.transform.forward, 0.01f);
    }

    [Fact]
    public void PlayerCameraKeepsASetPosForItsFrameThenReturnsToItsParentsOrigin()
    {
        Player player = CoreRig.Character(new Vector3(1f, 0f, 0f));
        PlayerCamera cam = player.m_playerCamera;
        cam.SetPos(new Vector3(5f, 2f, 0f));
        EngineHost.RunFrame();
        CoreRig.Near(new Vector3(5f, 2f, 0f), cam.transform.position);
        EngineHost.RunFrame();
        // The prefab offset (0, 1, -2) is not restored: the camera sits on its parent's origin.
        CoreRig.Near(cam.transform.parent.position, cam.transform.position);
    }

    [Fact]
    public void ParentPlayerFollowerSticksToTheChosenBodyPart()
    {
        Player player = CoreRig.Character(Vector3.zero);
        // The local (0, 9, 0) is overridden; the default target part is the hip.
        FollowParentPlayer hip = CoreRig.Child(player.gameObject, "hipMarker", new Vector3(0f, 9f, 0f)).AddComponent<FollowParentPlayer>();
        FollowParentPlayer torso = CoreRig.Child(player.gameObject, "torsoMarker", new Vector3(0f, 9f, 0f)).AddComponent<FollowParentPlayer>();
        torso.targetPart = FollowParentPlayer.TargetPart.Torso;
        player.m_hip.transform.position = new Vector3(2f, 0f, 0f);
        EngineHost.RunFrame();
        CoreRig.Near(new Vector3(2f, 0f, 0f), hip.transform.position);
        // The torso keeps its local (0, 0.5, 0) under the root at zero.
        CoreRig.Near(new Vector3(0f, 0.5f, 0f), torso.transform.position);
    }

    [Fact]
    public void TargetFollowersApplyTheirOffsetAxesAndScale()
    {
        Transform target = new GameObject("target").transform;
        target.position = new Vector3(1f, 0f, 0f);
        target.rotation = Quaternion.Euler(0f, 90f, 0f);
        target.localScale = new Vector3(2f, 2f, 2f);
        FollowObjectTest rotated = new GameObject("rotated").AddComponent<FollowObjectTest>();
        FollowObjectTest scaled = new GameObject("scaled").AddComponent<FollowObjectTest>();
        rotated.target = scaled.target = target;
        rotated.offset = scaled.offset = Vector3.forward;
        rotated.dir = true;
        GameObject parent = new GameObject("parent");
        FollowPosition noY = CoreRig.Child(parent, "noY", new Vector3(0f, 1f, 0f)).AddComponent<FollowPosition>();
        noY.target = target;
        noY.y = false;
        FollowScale size = new GameObject("size").AddComponent<FollowScale>();
        size.target = target;
        size.m = 1.5f;
        EngineHost.RunFrame();
        // With dir the offset is turned by the target's 90° yaw only: (1, 0, 0) + (1, 0, 0) = (2,
        // 0, 0).
        CoreRig.Near(new Vector3(2f, 0f, 0f), rotated.transform.position);
        // Without dir the target's scale of 2 applies as well: 1 + 2 × 1 = 3 along x.
        CoreRig.Near(new Vector3(3f, 0f, 0f), scaled.transform.position);
        // x and z come from the target; y stays the local 1 under the parent at zero.
        CoreRig.Near(new Vector3(1f, 1f, 0f), noY.transform.position);
        // The frame leaves the scale alone; only UpdateMe applies it, as checked below.
        CoreRig.Near(Vector3.one, size.transform.localScale);

        parent.transform.position = new Vector3(0f, 10f, 0f);
        target.position = new Vector3(5f, 3f, 5f);
        EngineHost.RunFrame();
        // y keeps its local 1, so raising the parent to 10 gives 11.
        CoreRig.Near(new Vector3(5f, 11f, 5f), noY.transform.position);
        size.UpdateMe();
        // Target scale 2 times m 1.5 gives 3.
        CoreRig.Near(new Vector3(3f, 3f, 3f), size.transform.localScale);
    }

    [Fact]
    public void PickupStripFollowsWithAWorldOffsetAndGoesWithThePickup()
    {
        GameObject prefabs = new GameObject("prefabs");
        // The inactive parent keeps the prefab itself from running.
        prefabs.SetActive(false);
        FollowTransformWithOffset stripPrefab = CoreRig.Child(prefabs, "strip", Vector3.zero).AddComponent<FollowTransformWithOffset>();
        stripPrefab.m_worldOffset = new Vector3(0f, 2f, 0f);
        Pickup pickup = new GameObject("pickup").AddComponent<Pickup>();
        pickup.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
        SceneBuilder.Set(pickup, "m_Strip", stripPrefab);
        pickup.SpawnStrip();
        FollowTransformWithOffset strip = Object.FindObjectOfType<FollowTransformWithOffset>();
        // The world offset is added without the pickup's 90° roll: (0, 2, 0), not turned onto x.
        CoreRig.Near(new Vector3(0f, 2f, 0f), strip.transform.position);

        pickup.transform.position = new Vector3(3f, 0f, 0f);
        EngineHost.RunFrame();
        CoreRig.Near(new Vector3(3f, 2f, 0f), strip.transform.position);
        Object.Destroy(pickup.gameObject);
        CoreRig.Frames(2);
        // Destroy is deferred; two frames later the spawned copy is gone and the prefab remains.
        Assert.True(strip == null);
        Assert.True(stripPrefab != null);
    }

    [Fact]
    public void UpNormalLeansHalfwayToTheGroundAndTurnsToATarget()
    {
        GameObject parent = new GameObject("vehicle");
        Raycast ray = CoreRig.Child(parent, "ray", Vector3.zero).AddComponent<Raycast>();
        FollowUpNormal follower = CoreRig.Child(parent, "follower", Vector3.zero).AddComponent<FollowUpNormal>();
        ray.normal = Vector3.right;
        // Thirty half-second frames give the lean time to settle.
        CoreRig.Frames(30, 0.5f);
        // (1, 2, 0) points the same way as world up plus half the normal: (0, 1, 0) + 0.5 × (1, 0,
        // 0) = (0.5, 1, 0).
        CoreRig.Near(new Vector3(1f, 2f, 0f).normalized, follower.transform.up);

        follower.target = new GameObject("target").transform;
        follower.target.position = new Vector3(0f, 0f, -4f);
        EngineHost.RunFrame(0.25f);
        // Seen from the origin, the target at (0, 0, -4) lies along -z.
        CoreRig.Near(-Vector3.forward, follower.transform.forward);
    }

    [Fact]
    public void HeadFeatureFindsTheHeadByPathAndFollowsItsAxesInUnscaledTime()
    {
        GameObject root = new GameObject("character");
        Transform head = CoreRig.Child(root, "Animation", Vector3.zero).transform;
        // The head is looked up by this exact path under Animation.
        foreach (string part in new[] { "Body(Clone)", "Rigidbodies", "Head" })
            head = CoreRig.Child(head.gameObject, part, Vector3.zero).transform;
        head.position = new Vector3(4f, 2f, 6f);
        FeatureFindAndFollowHead feature = CoreRig.Child(root, "hat", new Vector3(0f, -1f, 0f)).AddComponent<FeatureFindAndFollowHead>();
        feature.offset = new Vector3(1f, 1f, 0f);
        feature.dirMultipliers = new Vector3(1f, 0f, 1f);
        feature.speed = 10f;
        // Scaled time stands still, so any movement here comes from unscaled time.
        Time.timeScale = 0f;
        EngineHost.RunFrame(0.1f);
        // Head (4, 2, 6) plus offset (1, 1, 0) is (5, 3, 6); the y multiplier of 0 keeps the hat's
        // own y of -1. At speed 10 the hat arrives within the one 0.1 s frame.
        CoreRig.Near(new Vector3(5f, -1f, 6f), feature.transform.position);

        GameObject rigidbodies = head.parent.gameObject;
        // The head goes at once; the new Head at local (-3, 0, 0) has to be found again by the
        // path.
        Object.DestroyImmediate(head.gameObject);
        CoreRig.Child(rigidbodies, "Head", new Vector3(-3f, 0f, 0f));
        EngineHost.RunFrame(0.1f);
        // (-3, 0, 0) + (1, 1, 0), with y held at -1, gives (-2, -1, 0).
        CoreRig.Near(new Vector3(-2f, -1f, 0f), feature.transform.position);
    }
}
