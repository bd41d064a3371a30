/*
 * Implements an OpenID Connect authorization-code sign-in against the provider whose base URL is
 * the "apiClaveUnica" setting, and swaps the result for this API's own JWT. The GET action sends
 * the browser to the provider's authorize endpoint with the caller's state. The provider then
 * returns to the front end's "/clave-unica" page, and the front end posts the code and state to
 * the POST action. That action exchanges the code for an access token, reads the user's RolUnico,
 * and matches it to a Person row. It refuses deleted or locked-out users and then builds a token
 * carrying the user's Identity roles. Both actions build redirect_uri from the same "front"
 * setting, because OAuth requires the token request to repeat the value sent to the authorize
 * endpoint.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using SistemaDeFarmaciasAPI.Contexts;
using SistemaDeFarmaciasAPI.Entities;
using SistemaDeFarmaciasAPI.ExtraModels;
using SistemaDeFarmaciasAPI.Models;
using SistemaDeFarmaciasAPI.Services;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace SistemaDeFarmaciasAPI.Controllers
{
    /// <summary>
    /// Controlador Clave Unica
    /// </summary>
    [Route("api/clave-unica")]
    [ApiController]
    public class ClaveUnica : ControllerBase
    {
        private readonly ILogger<ClaveUnica> _logger;
        private readonly IConfiguration _configuration;
        private readonly ApplicationDbContext _context;
        private IHostingEnvironment Environment;
        private readonly UserManager<IdentityUser> _userManager;

        public ClaveUnica(ILogger<ClaveUnica> logger, UserManager<IdentityUser> userManager,
            IConfiguration configuration, ApplicationDbContext context, IHostingEnvironment _environment)
        {
            _logger = logger;
            _configuration = configuration;
            _context = context;
            Environment = _environment;
            _userManager = userManager;
        }

        [HttpGet]
        public async Task<ActionResult<UserToken>> login([FromQuery] string state)
        {
            String url = _configuration.GetValue<string>("apiClaveUnica") + "/openid/authorize/?";
            String redirect_uri = _configuration.GetValue<string>("front") + "/clave-unica";
            String client_id = _configuration.GetValue<string>("client_id");
            _logger.LogDebug("DEBUG: " + url);
            _logger.LogDebug("DEBUG: " + client_id);
            _logger.LogDebug("DEBUG: " + redirect_uri);
            _logger.LogDebug("DEBUG: " + state.ToString());
            // The base url already ends in "?", so the first parameter has no "&". Each value is
            // escaped on its own, so the scope "openid run name" goes out as
            // "openid%20run%20name". A state of "a b" goes out as "a%20b" and comes back to the
            // front end unchanged.
            String rl = url + "client_id=" + Uri.EscapeDataString(client_id) + "&response_type=code&scope=" + Uri.EscapeDataString("openid run name") + "&redirect_uri=" + Uri.EscapeDataString(redirect_uri) + "&state=" + Uri.EscapeDataString(state.ToString());
            return Redirect(rl);
        }

        [HttpPost]
        public async Task<ActionResult<UserToken>> token(string code, string state)
        {
            try
            {
                _logger.LogInformation("Code: " + code);
                _logger.LogInformation("State: " + state);

                String apiClaveUnica = _configuration.GetValue<string>("apiClaveUnica");
                String client_id = _configuration.GetValue<string>("client_id");
                String client_secret = _configuration.GetValue<string>("client_secret");
                String redirect_uri = _configuration.GetValue<string>("front") + "/clave-unica";
                // Passes the same redirect_uri that login sent, and uses the client secret, which
                // only this server-side step needs.
                TokenResponse token = ClaveUnicaService.getToken(apiClaveUnica, code, state, client_id, client_secret, redirect_uri, _logger);

                // Reads the signed-in user's identity from the provider, using the access token
                // just obtained.
                UserClaveUnica userClaveUnica = ClaveUnicaService.getUserInfo(apiClaveUnica, token.access_token, _logger);

                // The Person is found by comparing rut with RolUnico.numero + RolUnico.DV, so
                // stored ruts must be in whatever single format that expression yields.
                var person = await _context.Person.FirstOrDefaultAsync(p => p.rut == userClaveUnica.RolUnico.numero + userClaveUnica.RolUnico.DV);
                if (person == null)
                {
                    return NotFound(new {success = false, message = "Usuario no encontrado en nuestros sistemas"});
                }
                // A listing in EDeletedUsers refuses login even when the Identity user still
                // exists. This check comes before the Identity lookup.
                var deletedUser = await _context.EDeletedUsers.FirstOrDefaultAsync(d => d.IdUser == person.userId);
                if (deletedUser != null)
                {
                    return Unauthorized(new {success = false, message = "Usuario eliminado"});
                }
                var user = await _userManager.FindByIdAsync(person.userId);
                if (user == null)
                {
                    return NotFound(new {success = false, message = "Usuario no encontrado en nuestros sistemas"});
                }
                // Any LockoutEnd value counts as disabled, whatever date it holds.
                if (user.LockoutEnd != null)
                {
                    return Unauthorized(new {success = false, message = "Usuario deshabilitado"});
                }
                IList<string> roles = await _userManager.GetRolesAsync(user);

                // The issued token carries every role the user holds, signed with the JWT_KEY
                // setting.
                UserToken userToken = AuthenticationServices.BuildTokenAdmin(roles, user.Id, _configuration["JWT_KEY"]);

                return Ok(userToken);
            }
            catch (Exception e)
            {
                // A failure in the token exchange, the user-info call or the lookups ends here and
                // returns 400 with the exception message.
                _logger.LogError(e.Message);
                return BadRequest(e.Message);
            }
        }
        [HttpGet("logout")]
        public async Task<ActionResult> Logout()
        {
            try
            {
                String apiClaveUnica = _configuration["apiClaveUnica"] + "/api/v1/accounts/app/logout";

                // The session lives in the user's browser, so the browser goes to the logout page.
                return Redirect(apiClaveUnica);

            }
            catch (Exception e)
            {
                _logger.LogError(e.Message);
                return BadRequest(e.Message);
            }
        }
    }
}
