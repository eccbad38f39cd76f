using System.Linq;
using Landfall.Network;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The end of a match in Brawl: a lost round, a death that sends the local player to the boss fight
// and back, the lost game's result, and the podium the brawl's end shows before the menu.
public class InMatchEndTests
{
    [Fact]
    public void RoundOverBossFightEndGameAndPodium()
    {
        using (Match m = new Match(17700, GameMode.Brawl))
        {
            m.Join(5, 1, "Bob");
            m.Spawn(5, Vector3.zero);
            bool lostRound = false, lostGame = false;
            GM_LoseRound.instance.onEvent.AddListener(() => lostRound = true);
            GM_LoseGame.instance.onEvent.AddListener(() => lostGame = true);
            m.Send(EventCode.GameStateChanged, w => { w.Write((byte)GameState.RoundOver); w.Write((byte)1); w.Write((byte)RoundOverCause.Kill); });
            Assert.True(lostRound);

            // Killed by Bob with spectate index 254: after six seconds the local body is gone and the
            // boss arena spawns the player at its spawn point; the server's respawn brings them back
            // where they stood in the arena, and the arena goes off.
            GameObject arena = (GameObject)SceneBuilder.Get(Object.FindObjectOfType<BossParent>(), "m_Boss");
            m.Send(EventCode.PlayerDead, w => InMatchPlayerTests.Dead(w, 0, 5, 254, "Bob"));
            m.Frames(7, 1f);
            Assert.True(arena.activeSelf);
            Assert.True(BossFightHandler.IN_BOSS_FIGHT);
            Assert.True(m.Me.PlayerObject == null);
            Assert.Equal(new Vector3(0f, 900f, 0f), arena.GetComponent<BossFightHandler>().GetCurrentPlayerPosition());
            m.Spawn(0, Vector3.zero, code: EventCode.PlayerRespawnFromBoss);
            m.Frames(2);
            Assert.False(arena.activeSelf);
            Assert.False(BossFightHandler.IN_BOSS_FIGHT);
            Assert.Equal(new Vector3(0f, 900f, 0f), Player.localPlayer.m_hip.transform.position);

            // Bob's team wins the game: the local team places second.
            m.Send(EventCode.GameStateChanged, w => { w.Write((byte)GameState.Ended); w.Write((byte)1); });
            Assert.True(lostGame);
            Assert.Equal(2, ResultsStats.teamPlacement);
            Assert.Equal(ResultsStats.Result.Defeat, ResultsStats.reslut);

            // The brawl's end clears the field and shows Bob on the podium's first place, then the
            // battle camera faces the podium, then the menu loads.
            m.Handler.BrawlEnded(1, 1f);
            m.Frames(4, 1f);
            Transform podium = Object.FindObjectOfType<ScorePodiumHandler>().transform;
            Assert.Equal(new[] { true, false, false }, Enumerable.Range(0, 3).Select(i => podium.GetChild(i).gameObject.activeSelf));
            Assert.Equal("BOB", podium.GetChild(0).GetComponentInChildren<TextMeshPro>().text);
            Assert.Equal(podium.GetChild(0).position, Object.FindObjectsOfType<Player>().Single().transform.position);
            BattleCameraTAG battleCamera = Object.FindObjectOfType<BattleCameraTAG>();
            Assert.True(battleCamera.GetComponent<Camera>().enabled);
            m.Frames(5, 1f);
            Assert.Equal(new Vector3(0f, 502f, -10f), battleCamera.transform.position);
            m.Frames(6, 1f);
            Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        }
    }
}
