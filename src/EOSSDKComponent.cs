using System;
using Epic.OnlineServices;
using Epic.OnlineServices.Connect;
using Epic.OnlineServices.Platform;
using Landfall.Network;
using UnityEngine;

/// <summary>
/// Runs the Epic SDK: signs the player in to Epic Connect with their Steam session ticket and
/// hands out the id token the game server checks. SDK callbacks are delivered from Update.
/// </summary>
public class EOSSDKComponent : MonoBehaviour
{
    private static PlatformInterface s_Platform;

    [SerializeField] private string m_ProductName = "TABG";
    [SerializeField] private string m_ProductId;
    [SerializeField] private string m_SandboxId;
    [SerializeField] private string m_DeploymentId;
    [SerializeField] private string m_ClientId;
    [SerializeField] private string m_ClientSecret;

    /// <summary>
    /// Null until the Connect login succeeds.
    /// </summary>
    public static ProductUserId LocalUser { get; private set; }

    public void InitEpicSDK(byte[] steamTicket)
    {
        if (s_Platform == null)
        {
            InitializeOptions initializeOptions = new InitializeOptions { ProductName = m_ProductName, ProductVersion = ServerConnector.APP_VERSION };
            PlatformInterface.Initialize(ref initializeOptions);
            Options options = new Options
            {
                ProductId = m_ProductId,
                SandboxId = m_SandboxId,
                DeploymentId = m_DeploymentId,
                ClientCredentials = new ClientCredentials { ClientId = m_ClientId, ClientSecret = m_ClientSecret }
            };
            s_Platform = PlatformInterface.Create(ref options);
        }
        // Epic takes a Steam session ticket as hex text.
        LoginOptions loginOptions = new LoginOptions
        {
            Credentials = new Credentials { Type = ExternalCredentialType.SteamSessionTicket, Token = Convert.ToHexString(steamTicket) }
        };
        s_Platform.GetConnectInterface().Login(ref loginOptions, null, OnLogin);
    }

    private static void OnLogin(ref LoginCallbackInfo info)
    {
        if (info.ResultCode != Result.Success)
        {
            LandLog.LogError("Epic login failed: " + info.ResultCode);
            return;
        }
        LocalUser = info.LocalUserId;
        LandLog.Log("Logged in to Epic: " + LocalUser);
    }

    private void Update()
    {
        s_Platform?.Tick();
    }

    public static Result GetUserToken(out IdToken? userToken)
    {
        CopyIdTokenOptions options = new CopyIdTokenOptions { LocalUserId = LocalUser };
        return s_Platform.GetConnectInterface().CopyIdToken(ref options, out userToken);
    }
}
