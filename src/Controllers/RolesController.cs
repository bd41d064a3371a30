/*
 * Exposes Identity roles and the actions assigned to them, all behind Bearer authentication. A
 * role is found through RoleManager, either by a name in the route or by the role read from the
 * caller's claims. That role's Id then filters EActionRole rows from the database.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using SistemaDeFarmaciasAPI.Contexts;
using SistemaDeFarmaciasAPI.Entities;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace SistemaDeFarmaciasAPI.Controllers
{
    [Route("api/roles")]
    [ApiController]
    public class RolesController : ControllerBase
    {
        private readonly ApplicationDbContext _context;
        private readonly RoleManager<IdentityRole> _roleManager;
        private readonly IConfiguration _configuration;
        public RolesController(ApplicationDbContext context, RoleManager<IdentityRole> roleManager, IConfiguration configuration)
        {
            _context = context;
            _configuration = configuration;
            _roleManager = roleManager;
        }
        
        [Authorize(AuthenticationSchemes = "Bearer")]
        [HttpGet]
        public async Task<ActionResult<object>> GetProfiles()
        {
            // Returns every role, with no paging or filtering.
            return _roleManager.Roles.ToList();
        }

        [Authorize(AuthenticationSchemes = "Bearer")]
        [HttpGet("n/{name}/actions")]
        public async Task<ActionResult<object>> GetProfileAction(string name)
        {
            var role = await _roleManager.FindByNameAsync(name);
            // An unknown role name gives 404 rather than an empty list.
            if (role == null)
            {
                return NotFound();
            }
            return _context.EActionRole.Where(c => c.IdRole == role.Id).ToList();
        }


        [Authorize(AuthenticationSchemes = "Bearer")]
        [HttpGet("actions")]
        public async Task<ActionResult<object>> GetProfileActionSesion()
        {
            // AuthenticationServices.GetRole takes the role name from the signed-in user's claims
            // identity. If that name matches no stored role, the result is 404.
            var r = Services.AuthenticationServices.GetRole(HttpContext.User.Identity as System.Security.Claims.ClaimsIdentity);
            var role = await _roleManager.FindByNameAsync(r);
            if (role == null)
            {
                return NotFound();
            }
            return _context.EActionRole.Where(c => c.IdRole == role.Id).ToList();
        }
    }
}
