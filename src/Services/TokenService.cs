/*
 * Issues HMAC-SHA256-signed JWTs for a user and renews them from an existing pair. Bearer and
 * refresh tokens carry the same four user claims. They differ only in lifetime (15 minutes against
 * 30 days) and audience. Renewal checks both tokens' signatures against the configured signing key
 * and requires the refresh token to be unexpired. Both tokens must name the same NameIdentifier;
 * the user is then reloaded by that name and a fresh pair is issued.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using TestAPI.Controllers.Models.Responses;
using TestAPI.Data;
using TestAPI.Domain.Models;
using TestAPI.Domain.Models.Database;
using TestAPI.Services.Interfaces;

namespace TestAPI.Services
{
    public class TokenService : ITokenService
    {

        /// <summary>
        /// Read once at construction; Issuer, Audience and SigningKey feed both token creation and
        /// validation.
        /// </summary>
        private readonly TokenOptions _tokenOptions;
        private readonly DatabaseContext _dbContext;

        public TokenService(IOptions<TokenOptions> tokenOptions, DatabaseContext dbContext)
        {
            _tokenOptions = tokenOptions.Value;
            _dbContext = dbContext;
        }

        public async Task<string> GenerateBearerTokenAsync(User user)
        {
            // The bearer token lives 15 minutes, but RefreshBearerTokenAsync still accepts it
            // after expiry because its lifetime is not checked there.
            var expiry = DateTimeOffset.Now.AddMinutes(15);

            var userClaims = GetClaimsForUser(user);

            // CreateToken is synchronous, so Task.Run moves the signing work to a thread-pool
            // thread.
            return await Task.Run(() => CreateToken(expiry, userClaims, _tokenOptions.Audience));
        }

        public async Task<string> GenerateRefreshTokenAsync(User user)
        {
            var expiry = DateTimeOffset.Now.AddDays(30);

            var userClaims = GetClaimsForUser(user);

            // A refresh token is meant for this service alone, not for the bearer audience.
            return await Task.Run(() => CreateToken(expiry, userClaims, _tokenOptions.Issuer + "/refresh"));
        }
        /// <summary>
        /// The signing key is the configured SigningKey's ASCII bytes, and the issuer always comes
        /// from options while the audience is chosen by the caller. notBefore is the current local
        /// time, so the token is usable at once.
        /// </summary>
        private string CreateToken(DateTimeOffset expiryDate, IEnumerable<Claim> claims, string audience)
        {
            var symmetricKey = new SymmetricSecurityKey(Encoding.ASCII.GetBytes(_tokenOptions.SigningKey));
            var credentials = new SigningCredentials(symmetricKey, SecurityAlgorithms.HmacSha256);
            var jwtToken = new JwtSecurityToken(_tokenOptions.Issuer,
                audience,
                claims,
                notBefore: DateTime.Now,
                expires: expiryDate.DateTime,
                signingCredentials: credentials);

            // Serializes to the compact header.payload.signature string.
            return new JwtSecurityTokenHandler().WriteToken(jwtToken);
        }
        /// <summary>
        /// Returns null as soon as any check fails, and touches the database only after both tokens
        /// have passed.
        /// </summary>
        public async Task<TokenInfo?> RefreshBearerTokenAsync(TokenInfo oldToken)
        {
            // The access token is checked only for signature and form, while the refresh token
            // must also be within its lifetime.
            var principal = GetPrincipalFromToken(oldToken.AccessToken);
            var refreshPrincipal = GetPrincipalFromToken(oldToken.RefreshToken, validateLifetime: true);

            if (principal == null || refreshPrincipal == null)
            {
                return null;
            }

            var principalId = principal.FindFirst(ClaimTypes.NameIdentifier)?.Value;
            var refreshPrincipalId = refreshPrincipal.FindFirst(ClaimTypes.NameIdentifier)?.Value;

            // Tokens issued for two different user names yield null, as does a token without a
            // NameIdentifier claim.
            if (principalId == null || refreshPrincipalId == null || principalId != refreshPrincipalId)
            {
                return null;
            }

            // Get user from database
            var user = await _dbContext.Users
                .FirstOrDefaultAsync(u => u.UserName == refreshPrincipalId);

            if (user == null)
            {
                return null;
            }

            var newToken = new TokenInfo();

            // Both new tokens are built from the freshly loaded user, so a changed role or email
            // shows up in the new claims.
            newToken.AccessToken = await GenerateBearerTokenAsync(user);
            newToken.RefreshToken = await GenerateRefreshTokenAsync(user);

            return newToken;
        }

        /// <summary>
        /// NameIdentifier holds UserName, which renewal uses for the database lookup, and a null
        /// Email becomes an empty claim value.
        /// </summary>
        private List<Claim> GetClaimsForUser(User user)
        {
            return new List<Claim>
           {
               new Claim(ClaimTypes.Email, user.Email ?? string.Empty),
               new Claim(ClaimTypes.NameIdentifier, user.UserName),
               new Claim(ClaimTypes.Role, user.Role.ToString()),
               new Claim(ClaimTypes.Sid, user.Id.ToString())
           };
        }

        //Method for creating a ClaimsPrincipal from a JWT token
        private ClaimsPrincipal? GetPrincipalFromToken(string token)
        {
            return GetPrincipalFromToken(token, validateLifetime: false);
        }

        /// <summary>
        /// Issuer and audience are not checked, so a token of either audience passes if its
        /// signature matches the UTF-8 bytes of SigningKey.
        /// </summary>
        private ClaimsPrincipal? GetPrincipalFromToken(string token, bool validateLifetime)
        {
            var tokenHandler = new JwtSecurityTokenHandler();
            var tokenValidationParameters = new TokenValidationParameters
            {
                ValidateIssuer = false,
                ValidateAudience = false,
                ValidateIssuerSigningKey = true,
                ValidateLifetime = validateLifetime,
                IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(_tokenOptions.SigningKey))
            };

            try
            {
                // Only SecurityTokenException and ArgumentException turn into null; any other
                // exception propagates to the caller.
                return tokenHandler.ValidateToken(token, tokenValidationParameters, out _);
            }
            catch (Exception exception) when (exception is SecurityTokenException or ArgumentException)
            {
                // An expired, forged or malformed token is rejected.
                return null;
            }
        }
    }
}
