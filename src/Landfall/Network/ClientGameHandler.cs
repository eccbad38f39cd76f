/*
 * Tracks the client's view of the match phase and turns server game-state messages into UI updates
 * and game-mode events. Each message is a byte array whose first byte is the new state, followed
 * by fields that depend on that state. GameStateChanged reads those fields in order and calls into
 * the server handler and the static GM_ singletons. Run uses Time.deltaTime to count down the
 * countdown and voting timers while those states are current. The state and UI handler are static,
 * so every instance and caller shares them.
 */
using ENet;
using Steamworks;
using UnityEngine;
using System.IO;

namespace Landfall.Network
{
/// <summary>
/// Bundle of ring timing values, built by SetRingSettings and handed to the server handler to spawn
/// the ring.
/// </summary>
public class RingSettings
{
    public float SpawnWaitTime { get; private set; }
    public float BaseTime { get; private set; }
    public float[] Sizes { get; private set; }
    public float[] Speeds { get; private set; }

    public RingSettings(float waitUntilSpawn, float[] sizes, float[] speeds, float baseTime)
    {
        this.SpawnWaitTime = waitUntilSpawn;
        this.Sizes = sizes;
        this.Speeds = speeds;
        this.BaseTime = baseTime;
    }
}

public class ClientGameHandler
{
	public static GameState CurrentGameState { get; private set; }

	public static GameUIHandler UIHandler { get; private set; }

	/// <summary>
	/// Default only; StartCountDown replaces it with the length the server sends.
	/// </summary>
	float COUNT_DOWN = 20;

	public static void AssignGameUIHandler(GameUIHandler handler)
	{
		UIHandler = handler;
	}

	float m_CountDownTick;
	float m_VotingTick;

	PhotonServerHandler m_ServerHandler;
	MarkerHandler m_MarkerHandler;
	RingSettings m_RingSettings;

	public ClientGameHandler(PhotonServerHandler serverHandler)
    {
		m_ServerHandler = serverHandler;
		// Each new handler resets the shared static state to the lobby phase.
		CurrentGameState = GameState.WaitingForPlayers;
		m_MarkerHandler = GameObject.FindObjectOfType<MarkerHandler>();
	}

	public void Run()
    {
        if (CurrentGameState == GameState.CountDown)
        {
            // Counts down the remaining seconds each frame; only StartCountDown or ForceTick
            // resets the value.
            m_CountDownTick -= Time.deltaTime;
            if (UIHandler != null)
            {
                UIHandler.OnCountdownTick(m_CountDownTick);
            }
        }
        
        if (CurrentGameState == GameState.Voting) 
        {
            m_VotingTick -= Time.deltaTime;
            if (UIHandler != null)
            {
                UIHandler.OnCustomTick("VOTING ENDS IN: ", m_VotingTick);
            }
        }
    }

	public void GameStateChanged(byte[] gamestateData)
	{
        // Switch to new game state
        GameState gameState;
		using (MemoryStream stream = new MemoryStream(gamestateData))
		{
			using (BinaryReader reader = new BinaryReader(stream))
			{
				gameState = (GameState)reader.ReadByte();
				LandLog.Log("Game State Changed! Old" + CurrentGameState + " NEW: " + gameState);

				GameMode gameMode = PhotonServerHandler.instance.CurrentGameMode;
				switch (gameState)
				{
					case GameState.WaitingForPlayers:
                        // CurrentGameState still holds the previous state here, because it is only
                        // overwritten after the switch. Coming back from a countdown hides the
                        // countdown UI.
                        if (CurrentGameState == GameState.CountDown) 
                        {
                            StopCountDown();
                        }

                        if (UIHandler != null)
						{
							if (m_ServerHandler.CurrentGameMode == GameMode.Deception)
							{
								UIHandler.OnShowRoomCode();
							}
							else
							{
								UIHandler.OnWaitingForPlayers();
							}
						}

						GM_CustomEvent.instance?.DoCustomEventWithTag("EnterLobby");

						break;
					case GameState.CountDown:
						// The payload is a single float: the countdown length in seconds.
						float cd = reader.ReadSingle();
						
						StartCountDown(cd);

                        GM_RoundStart.instance?.DoRoundStart(string.Empty);


                        break;
					// The payload after the state byte is the start and end positions as six
					// floats, a time-of-day float and a modifier byte, 30 bytes in total.
					case GameState.Flying:
						// Read flying data
						Vector3 start;
						start.x = reader.ReadSingle();
						start.y = reader.ReadSingle();
						start.z = reader.ReadSingle();
                        Vector3 end;
						end.x = reader.ReadSingle();
						end.y = reader.ReadSingle();
						end.z = reader.ReadSingle();

						// Time of day
						m_ServerHandler.UpdateTimeOfDay(reader.ReadSingle());

						int modifierType = reader.ReadByte();
						MatchModifier modifier = TABGLootPresetDatabase.Instance.GetMatchModifier(modifierType);
						// Modifier index 0 shows no special-round banner.
						if (modifier != null && modifier.Index != 0 && UIHandler != null)
						{
                            UIHandler.GetComponentInChildren<SpecialRoundUI>().PlaySpecialRound(modifier.ModifierTitle, modifier.ModifierDescription, modifier.Icon);
						}

						StopCountDown();
						StartFlying(start, end);

						// Skip open doors state
						gameState = GameState.Started;
						ResultsStats.GameStarted((byte)m_ServerHandler.GetTeamsAlive());

						break;
					case GameState.OpenDoors:
						StopCountDown();
						OpenDoors();

						// Skip started state to avoid addition countdown
						gameState = GameState.Started;

						break;
					case GameState.Started:
						StopCountDown();

                        // In Bomb mode the server may append a round timer; the peek avoids
                        // reading past the end when it is absent. The timer is read as a 32-bit
                        // integer and widened to float.
                        if (gameMode == GameMode.Bomb && reader.PeekChar() != -1)
                        {
                            //Read the timer;
                            float time = reader.ReadInt32();
                            // Start round timer
                            GM_Timer.instance.SetTimer(time, "RoundTime");
                        }

                        GM_ActionStart.instance?.DoActionStart();
                        ResultsStats.GameStarted((byte)m_ServerHandler.GetTeamsAlive());

						break;
					case GameState.RoundOver:

						// Payload: the winning team index byte, then a RoundOverCause byte.
						byte winningTeam = reader.ReadByte();
						RoundOverCause cause = (RoundOverCause)reader.ReadByte();
						LandLog.LogError("Round Over Team: " + winningTeam.ToString() + " Win!");
						// Inform the components that match is over and handle win/ lose
						m_ServerHandler.RoundOver(cause);

						GM_Timer.instance.SetTimer(0, "RoundOver");

						// Win or lose is decided by comparing the local player's group index with
						// the winning team byte.
						if (m_ServerHandler.LocalPlayer.GroupIndex == winningTeam)
						{
							GM_WinRound.instance?.DoWinRound(string.Empty);
						}
						else
						{
							GM_LoseRound.instance?.DoLoseRound(string.Empty);
						}
						break;
					
					case GameState.Ended:

						// The payload is one byte: the index of the team that won the match.
						byte teamThatWon = reader.ReadByte();
						// Inform the components that match is over and handle win/ lose
						m_ServerHandler.EndGame(teamThatWon);

						if (m_ServerHandler.LocalPlayer.GroupIndex == teamThatWon)
						{
							GM_WinGame.instance?.DoWinGame(string.Empty);
						}
						else
						{
							GM_LoseGame.instance?.DoLoseGame(string.Empty);
						}
						break;
				}
			}
		}
        // Set new game state
        CurrentGameState = gameState;
    }

	void StartFlying(Vector3 start, Vector3 end)
	{
		m_ServerHandler.StartFlying(start, end);
	}

	void OpenDoors()
	{
		LandLog.Log("Opening Doors...");
		m_ServerHandler.OpenDoors();
	}

	void StartCountDown(float cd)
	{
		// Stores the server-sent length and restarts the tick from it; the UI receives the full
		// length to start its display.
		COUNT_DOWN = cd;

		m_CountDownTick = COUNT_DOWN;
		if (UIHandler != null)
		{
			UIHandler.OnCountdownStart(m_CountDownTick);
		}
	}

	/// <summary>
	/// Only tells the UI to stop. m_CountDownTick keeps its value, but Run stops decrementing it
	/// once the state leaves CountDown.
	/// </summary>
	void StopCountDown()
	{
		if (UIHandler != null)
		{
			UIHandler.OnCountdownStop();
		}
	}

	/// <summary>
	/// Sets the countdown to the given value and restarts the UI display from it, without changing
	/// the state.
	/// </summary>
	public void ForceTick(float tick)
    {
		m_CountDownTick = tick;
		if (UIHandler != null)
		{
			UIHandler.OnCountdownStart(m_CountDownTick);
		}
	}

	public void Restart()
    {
		UIHandler.ResetUI();
    }

	/// <summary>
	/// The arrays are stored as passed, not copied, and the ring spawn is requested immediately.
	/// </summary>
	public void SetRingSettings(float timeBeforeFirstRing, float[] ringTimes, float[] ringSpeeds, float baseTime)
    {
		m_RingSettings = new RingSettings(timeBeforeFirstRing, ringTimes, ringSpeeds, baseTime);
		m_ServerHandler.SpawnRingIn(m_RingSettings);
    }

	/// <summary>
	/// Sets the state directly, with no payload to read. Only WaitingForPlayers refreshes the UI;
	/// the other listed states just record the value.
	/// </summary>
	public void ForceGameState(GameState currentGameState)
    {
		CurrentGameState = currentGameState;
		switch (CurrentGameState)
		{
			case GameState.WaitingForPlayers:
				if (UIHandler != null)
				{
					if(m_ServerHandler.CurrentGameMode == GameMode.Deception)
                    {
						UIHandler.OnShowRoomCode();
					}
					else
                    {
						UIHandler.OnWaitingForPlayers();
					}
				}
				break;

			case GameState.CountDown:
			case GameState.Flying:
			case GameState.Started:
			case GameState.Ended:
				break;
		}
	}

	public void OnMarkerAdded(TABGPlayerClient player, Vector3 pos, Vector3 normal, MarkerType type)
    {
		// Marker types other than Ping and Marker are ignored.
		switch (type)
		{
			case MarkerType.Ping:
				m_MarkerHandler.AddNetworkPingMarker(player, pos, normal);
				break;

			case MarkerType.Marker:
				m_MarkerHandler.AddNetworkMarker(player, pos, normal);
				break;
		}
	}

    public void OnMarkerRemoved(byte index)
    {
        m_MarkerHandler.RemoveNetworkMarker(index);
    }

	public void ConnectionProblem()
    {
        // Unity's object bool check also treats a destroyed UI handler as absent.
        if (UIHandler)
        {
            UIHandler.OnConnectionProblem();
        }
    }

	public void ConnectionProblemSolved()
    {
        if (UIHandler)
        {
            UIHandler.OnConnectionProblemSolved();
        }
    }
}
}
