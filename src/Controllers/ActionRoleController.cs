/*
 * Manages the EActionRole link rows through ApplicationDbContext; each row pairs a string role id
 * with an int action id. The GET routes list every link or the links of one role. PUT inserts a
 * link, and DELETE removes one by its role id and action id. Both of these are limited to Bearer
 * callers in the super-admin role. Writes commit through their own SaveChanges call, and
 * unexpected exceptions are written to the console and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.IdentityModel.Tokens;
using SistemaDeFarmaciasAPI.Contexts;
using SistemaDeFarmaciasAPI.DTOs;
using SistemaDeFarmaciasAPI.Entities;
using SistemaDeFarmaciasAPI.Util;

namespace SistemaDeFarmaciasAPI.Controllers
{
    [Route("api/actions-role")]
    [ApiController]
    public class ActionRoleController : ControllerBase
    {
        private readonly ApplicationDbContext _context;
        private readonly RoleManager<IdentityRole> _roleManager;
        private readonly IConfiguration _configuration;

        public ActionRoleController(ApplicationDbContext context, RoleManager<IdentityRole> roleManager, IConfiguration configuration)
        {
            _context = context;
            _configuration = configuration;
            _roleManager = roleManager;
        }

        // GET: api/actions-role
        [HttpGet]
        public async Task<ActionResult<object>> GetActions()
        {
            try
            {
                // Returns every link row, unfiltered, in one query.
                List<EActionRole> r = _context.EActionRole.ToList();

                return r;
            }
            catch (Exception ex)
            {
                Console.Write(ex);
                throw (ex);
            }
        }

        // GET: api/actions-role/2
        [HttpGet("{id}")]
        public async Task<ActionResult<object>> GetAction(string id)
        {
            try
            {
                // The id parameter is matched against IdRole, so GET api/actions-role/2 returns
                // every link of role "2"; an unknown role gives an empty list rather than 404.
                List<EActionRole> r = _context.EActionRole.Where(c => c.IdRole == id).ToList();

                return r;
            }
            catch (Exception ex)
            {
                Console.Write(ex);
                throw (ex);
            }
        }

        // PUT: api/actions-role
        [HttpPut]
        [Authorize(AuthenticationSchemes = "Bearer", Roles = Constants.ROLE_SUPER_ADMIN)]
        public async Task<ActionResult<object>> SaveAction(EActionRole action)
        {
            try
            {
                // Added state forces an INSERT of the posted pair; if it breaks a key or
                // foreign-key constraint, SaveChanges throws and the general catch logs and
                // rethrows.
                _context.Attach(action).State = Microsoft.EntityFrameworkCore.EntityState.Added;
                _context.SaveChanges();

                return action;
            }
            catch (Exception ex)
            {
                Console.Write(ex);
                throw (ex);
            }
        }

        // DELETE: api/actions-role/2/1
        [HttpDelete("{id}/{idAction}")]
        [Authorize(AuthenticationSchemes = "Bearer", Roles = Constants.ROLE_SUPER_ADMIN)]
        public async Task<ActionResult<object>> DeleteAction(string id, int idAction)
        {
            try
            {
                // The stub carries just the two ids, so EF Core must be able to identify the row
                // from them; DELETE api/actions-role/2/1 builds IdRole "2" and IdAction 1.
                EActionRole temp = new EActionRole
                {
                    IdAction = idAction,
                    IdRole = id
                };
                _context.Attach(temp).State = Microsoft.EntityFrameworkCore.EntityState.Deleted;
                _context.SaveChanges();

                // The response echoes only the two ids taken from the route.
                return temp;
            }
            catch (Microsoft.EntityFrameworkCore.DbUpdateConcurrencyException)
            {
                // A missing pair means the DELETE affects zero rows, which EF Core reports as
                // DbUpdateConcurrencyException; that case is answered with 404.
                return NotFound();
            }
            catch (Exception ex)
            {
                Console.Write(ex);
                throw (ex);
            }
        }
    }
}
