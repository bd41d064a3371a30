/*
 * Issues and reads the signed bearer tokens for admins and collaborators. BuildTokenAdmin packs a
 * uid, a random jti and one roleName claim per role into an HMAC-SHA256 token valid for twelve
 * hours. GetUID and GetRole pull those claims back out of an authenticated identity and throw
 * AuthException when one is absent.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.IdentityModel.Tokens;
using SistemaDeFarmaciasAPI.Exceptions;
using SistemaDeFarmaciasAPI.ExtraModels;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;

namespace SistemaDeFarmaciasAPI.Services
{
    public class AuthenticationServices
    {
        public static void TokenGenerator()
        {
        }

        /// <summary>
        /// Funcion que obtiene el "User" del token de un Admin o Colaborador
        /// </summary>
        /// <param name="identity">El token de sesión del usuario</param>
        /// <returns>La "User" del token</returns>
        public static string GetUID(ClaimsIdentity identity)
        {
            var uid = identity.FindFirst("uid")?.Value;
            if (uid is null)
            {
                throw new AuthException("No se puede obtener el claim uid");
            }
            return uid;
        }

        /// <summary>
        /// Only the first roleName claim is returned, so a token built with roles LocalAdmin and
        /// SuperAdmin yields LocalAdmin, and a token built with an empty role list makes this
        /// throw.
        /// </summary>
        public static string GetRole(ClaimsIdentity identity)
        {
            var role = identity.FindFirst("roleName")?.Value;
            if (role is null)
            {
                throw new AuthException("No se puede obtener el claim role");
            }
            return role;
        }

        public static UserToken BuildTokenAdmin(IList<string> roles, string uid, string JwtKey)
        {
  

            var claims = new List<Claim>()
            {
                new Claim("uid", uid),
                new Claim("jti", Guid.NewGuid().ToString())

            };

            foreach (var role in roles)
            {
                claims.Add(new Claim("roleName", role));
            }

  
            // The signing key is the UTF-8 bytes of JwtKey, so the same string must be used
            // wherever these tokens are validated.
            var key = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(JwtKey));
            var creds = new SigningCredentials(key, SecurityAlgorithms.HmacSha256);

            // The expiry is computed once and used both inside the token and in the returned
            // UserToken, so the two always agree.
            var expiration = DateTime.UtcNow.AddHours(12);
            JwtSecurityToken token = new JwtSecurityToken(issuer: null, audience: null, claims: claims, expires: expiration,
               signingCredentials: creds);

            return new UserToken()
            {
                token = new JwtSecurityTokenHandler().WriteToken(token),
                expiration = expiration
            };
        }

    }
}
