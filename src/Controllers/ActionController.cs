/*
 * Provides HTTP endpoints to list, fetch, insert and delete rows of the EAction table through
 * ApplicationDbContext. The GET routes carry no Authorize attribute. PUT and DELETE require a
 * Bearer token in the super-admin role. Each write is committed by its own SaveChanges call. Every
 * handler writes any unexpected exception to the console and rethrows it, so the request fails
 * through the normal ASP.NET Core pipeline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.IdentityModel.Tokens;
using SistemaDeFarmaciasAPI.Contexts;
using SistemaDeFarmaciasAPI.DTOs;
using SistemaDeFarmaciasAPI.Entities;
using SistemaDeFarmaciasAPI.Util;

namespace SistemaDeFarmaciasAPI.Controllers
{
    [Route("api/actions")]
    [ApiController]
    public class ActionController : ControllerBase
    {
        private readonly ApplicationDbContext _context;
        private readonly RoleManager<IdentityRole> _roleManager;
        private readonly IConfiguration _configuration;

        public ActionController(ApplicationDbContext context, RoleManager<IdentityRole> roleManager, IConfiguration configuration)
        {
            _context = context;
            _configuration = configuration;
            _roleManager = roleManager;
        }

        // GET: api/actions
        [HttpGet]
        public async Task<ActionResult<object>> GetActions()
        {
            try
            {
                // Loads the whole table in one query with no paging or filtering; an empty table
                // yields an empty list.
                List<EAction> actions = _context.EAction.ToList();

                return actions;
            }
            catch (Exception ex)
            {
                Console.Write(ex);
                throw (ex);
            }
        }

        // GET: api/actions/2
        [HttpGet("{id}")]
        public async Task<ActionResult<object>> GetAction(int id)
        {
            try
            {
                // FirstOrDefaultAsync yields null when no action has this Id, and that null is
                // returned as is rather than as NotFound.
                EAction r = await _context.EAction.Where(c => c.Id == id).FirstOrDefaultAsync();

                return r;
            }
            catch (Exception ex)
            {
                Console.Write(ex);
                throw (ex);
            }
        }

        // PUT: api/actions
        [HttpPut]
        [Authorize(AuthenticationSchemes = "Bearer", Roles = Constants.ROLE_SUPER_ADMIN)]
        public async Task<ActionResult<object>> SaveAction(EAction action)
        {
            try
            {
                // Marking the attached entity Added makes SaveChanges issue an INSERT with the
                // posted values; a key or constraint clash makes SaveChanges throw, which reaches
                // the general catch below.
                _context.Attach(action).State = EntityState.Added;
                _context.SaveChanges();

                return action;
            }
            catch (Exception ex)
            {
                Console.Write(ex);
                throw (ex);
            }
        }

        // DELETE: api/actions/2
        [HttpDelete("{id}")]
        [Authorize(AuthenticationSchemes = "Bearer", Roles = Constants.ROLE_SUPER_ADMIN)]
        public async Task<ActionResult<object>> DeleteAction(int id)
        {
            try
            {
                // A stub holding only the key is enough for EF Core to build the DELETE, so the
                // row is never loaded first.
                EAction temp = new EAction
                {
                    Id = id
                };
                _context.Attach(temp).State = EntityState.Deleted;
                _context.SaveChanges();

                // Only Id is set on the returned stub; every other property keeps its default.
                return temp;
            }
            catch (Microsoft.EntityFrameworkCore.DbUpdateConcurrencyException)
            {
                // EF Core raises DbUpdateConcurrencyException when the DELETE affects no rows, so
                // DELETE api/actions/99 with no row 99 becomes a 404 response.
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
