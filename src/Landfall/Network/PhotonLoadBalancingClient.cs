/*
 * Holds what a lobby client needs to connect: a connector and server IP given at construction, a
 * server handler attached later, and callbacks for lobby connection success or failure. Callers
 * attach these callbacks through the Add methods, which chain each one onto a multicast delegate.
 */
using ENet.Native;
using Steamworks;
using System;
using System.Runtime.CompilerServices;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Matchmaker;
using Unity.Services.Relay;
using UnityEngine;

namespace Landfall.Network
{
	public class PhotonLoadBalancingClient
	{
		public PhotonServerHandler PhotonServerHandler => m_ServerHandler;

		private const string APP_ID = "TABG TEST";
		public static readonly string APP_VERSION = "d391b46dac02d9144b108c201f91628c";

		private string m_IPAddress;
		private const int PORT = 5055;
		public string userId { get; private set; }

		private bool m_Connected;
		private float m_ConnectedSince;

		private PhotonServerHandler m_ServerHandler;
		private PhotonServerConnector m_ServerConnector;

		private System.Action m_OnConnectedToLobbyAction;

		private System.Action m_OnConnecionProblemAction;
		private System.Action<ConnectionError> m_OnConnectionToLobbyFailedAction;

		
		private float m_timedOutCounter = 0;
		private float m_maxTimedOutValue = 1f;
		private readonly float TIME_BEFORE_USER_CAN_HOST = 10f;

		private bool m_ConnectionProblem;

		public PhotonLoadBalancingClient(PhotonServerConnector connector, string ip)
		{
			m_ServerConnector = connector;
			m_IPAddress = ip;
		}

		/// <summary>
		/// Until this is called, PhotonServerHandler returns null.
		/// </summary>
		public void AssignServerHandler(PhotonServerHandler handler)
		{
			m_ServerHandler = handler;
		}

		public void AddOnConnectectionToLobbyFailed(System.Action<ConnectionError> a)
		{
			// Delegates combine with +=, so each call adds another subscriber, and adding the same
			// action twice makes it run twice per invocation.
			m_OnConnectionToLobbyFailedAction += a;
		}

		public void AddOnConnectedToLobbyAction(System.Action a)
		{
			m_OnConnectedToLobbyAction += a;
		}
	}
}
