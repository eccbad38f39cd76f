// Stand-in for the Epic Online Services C# SDK's Epic.OnlineServices.Connect interface: an external-account login gives a product user and an id token.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Epic.OnlineServices.Platform;

namespace Epic.OnlineServices.Connect
{
    public struct Credentials
    {
        public Utf8String Token { get; set; }

        public ExternalCredentialType Type { get; set; }
    }

    public struct LoginOptions
    {
        public Credentials? Credentials { get; set; }
    }

    public struct LoginCallbackInfo
    {
        public Result ResultCode { get; set; }

        public object ClientData { get; set; }

        public ProductUserId LocalUserId { get; set; }
    }

    public delegate void OnLoginCallback(ref LoginCallbackInfo data);

    public struct CopyIdTokenOptions
    {
        public ProductUserId LocalUserId { get; set; }
    }

    public struct IdToken
    {
        public ProductUserId ProductUserId { get; set; }

        public Utf8String JsonWebToken { get; set; }
    }

    public sealed class ConnectInterface
    {
        private readonly PlatformInterface m_platform;
        private readonly Options m_options;
        private readonly Dictionary<ProductUserId, string> m_tokens = new Dictionary<ProductUserId, string>();

        internal ConnectInterface(PlatformInterface platform, Options options)
        {
            m_platform = platform;
            m_options = options;
        }

        // The product user is the same for the same external credential: a digest of its token.
        public void Login(ref LoginOptions options, object clientData, OnLoginCallback completionDelegate)
        {
            var info = new LoginCallbackInfo { ClientData = clientData, ResultCode = Result.InvalidAuth };
            // Only the token's bytes are read and the credential type is ignored, whereas EOS
            // verifies the token with the provider that type names.
            byte[] token = options.Credentials?.Token?.Bytes;
            if (token != null && token.Length > 0)
            {
                string id = Convert.ToHexString(SHA256.HashData(token), 0, 16).ToLowerInvariant();
                info.LocalUserId = ProductUserId.FromString(id);
                info.ResultCode = Result.Success;
                m_tokens[info.LocalUserId] = IssueToken(id);
            }
            m_platform.Queue(() => completionDelegate?.Invoke(ref info));
        }

        public Result CopyIdToken(ref CopyIdTokenOptions options, out IdToken? outIdToken)
        {
            outIdToken = null;
            if (options.LocalUserId == null || !m_tokens.TryGetValue(options.LocalUserId, out string jwt))
            {
                return Result.NotFound;
            }
            outIdToken = new IdToken { ProductUserId = options.LocalUserId, JsonWebToken = jwt };
            return Result.Success;
        }

        // An unsigned JWT carrying the claims the EOS id token has: the product user and the deployment.
        private string IssueToken(string productUserId)
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var claims = new Dictionary<string, object>
            {
                ["sub"] = productUserId,
                ["pfpid"] = m_options.ProductId?.ToString(),
                ["pfsid"] = m_options.SandboxId?.ToString(),
                ["pfdid"] = m_options.DeploymentId?.ToString(),
                ["iat"] = now,
                ["exp"] = now + 3600
            };
            return Base64Url("{\"alg\":\"none\",\"typ\":\"JWT\"}") + "." + Base64Url(JsonSerializer.Serialize(claims)) + ".";
        }

        private static string Base64Url(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}
