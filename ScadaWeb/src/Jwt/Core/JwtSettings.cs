namespace Jwt.Core
{
    public class JwtSettings
    {
        /// <summary>
        /// Used as UTF-8 bytes for the HMAC-SHA256 signing key by both token generation and
        /// validation.
        /// </summary>
        public string SecretKey { get; set; }
        /// <summary>
        /// token是谁发的
        /// </summary>
        public string? Issuer { get; set; }
        /// <summary>
        /// token针对的
        /// </summary>
        public string? Audience { get; set; }
        /// <summary>
        /// access token的有效期 S
        /// </summary>
        public int Expires { get; set; }
        /// <summary>
        /// refresh Token的有效期 S
        /// </summary>
        public int RefreshExpires { get; set; }
        /// <summary>
        /// 是否保存Token
        /// </summary>
        public bool KeepData { get; set; }
    }
}
