/*
 * Manages the links between a person and farmacias, stored as EPersonFarmacias rows that pair a
 * personId with a cod_farmacia. Routes take an Identity user id, which is resolved to a Person row
 * before any link is read or written. PuedeGestionar lets callers act on their own id, or on any
 * id when they hold the super-admin role. Reads return the linked EFarmacia rows with their
 * navigation collections cleared. Writes that fail because the same pair already exists are
 * answered with 409.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using SistemaDeFarmaciasAPI.Contexts;
using SistemaDeFarmaciasAPI.Entities;
using SistemaDeFarmaciasAPI.ExtraModels;
using SistemaDeFarmaciasAPI.Services;
using SistemaDeFarmaciasAPI.Util;

namespace SistemaDeFarmaciasAPI.Controllers
{
    [Route("api/personas")]
    [ApiController]
    [Authorize(AuthenticationSchemes = "Bearer")]
    public class EPersonFarmaciasController : ControllerBase
    {
        private readonly ApplicationDbContext _context;

        public EPersonFarmaciasController(ApplicationDbContext context)
        {
            _context = context;
        }

        [HttpGet("{id}/farmacias")]
        public async Task<ActionResult<List<EFarmacia>>> GetFarmacias(string id)
        {
            // The permission check runs before any lookup, and a refusal is returned as 400, not
            // 403.
            if (!PuedeGestionar(id))
            {
                return BadRequest("No posee los permisos necesarios.");
            }
            try
            {
                var person = await _context.Person.Where(s => s.userId == id).FirstOrDefaultAsync();
                if (person == null)
                {
                    return NotFound(new { success = false, message = "Usario no encontrado" });
                }

                var farmacias = new List<EFarmacia>();

                // Fetches all links for the person, then looks up one farmacia per link in the
                // loop, so n links cost n+1 queries.
                List<EPersonFarmacias> listaFarmacias = await _context.EPersonFarmacias.Where(u => u.personId == person.Id).ToListAsync();


                foreach (var pF in listaFarmacias)
                {
                    var farmacia = await _context.EFarmacia.FirstOrDefaultAsync(p => p.codigo == pF.cod_farmacia);
                    
                    // Clearing these collections keeps related rows out of the serialized JSON.
                    // Nothing is saved afterwards, so the database is untouched.
                    farmacia.EPersonFarmacias = null;
                    farmacia.ECargas = null;
                    farmacia.EPrecioFarmacias = null;
                    farmacias.Add(farmacia);
                }

                return farmacias;
            }
            catch (Exception e)
            {
                return BadRequest(e.Message);
            }
        }
        [HttpGet("farmacias")]
        public async Task<ActionResult<List<EFarmacia>>> GetFarmaciasSesion()
        {
            try
            {
                // The id comes from the caller's own token claims, so this action needs no
                // PuedeGestionar check.
                string uid = AuthenticationServices.GetUID(HttpContext.User.Identity as System.Security.Claims.ClaimsIdentity);


                var person = await _context.Person.Where(s => s.userId == uid).FirstOrDefaultAsync();
                if (person == null)
                {
                    return NotFound(new { success = false, message = "Usario no encontrado" });
                }

                var farmacias = new List<EFarmacia>();

                List<EPersonFarmacias> listaFarmacias = await _context.EPersonFarmacias.Where(u => u.personId == person.Id).ToListAsync();


                foreach (var pF in listaFarmacias)
                {
                    var farmacia = await _context.EFarmacia.FirstOrDefaultAsync(p => p.codigo == pF.cod_farmacia);
                    
                    farmacia.EPersonFarmacias = null;
                    farmacia.ECargas = null;
                    farmacia.EPrecioFarmacias = null;
                    farmacias.Add(farmacia);
                }
                return farmacias;
            }
            catch (Exception e)
            {
                return BadRequest(e.Message);
            }
        }

        [HttpPost("{id}/farmacias")]
        public async Task<ActionResult<EPersonFarmacias>> PostEPersonFarmacias(string id, EPersonFarmacias ePersonFarmacias)
        {
            if (!PuedeGestionar(id))
            {
                return BadRequest("No posee los permisos necesarios.");
            }
            var person = await _context.Person.Where(s => s.userId == id).FirstOrDefaultAsync();
            if (person == null)
            {
                return NotFound(new { success = false, message = "Usario no encontrado" });
            }
            // The personId resolved from the route replaces any value sent in the body, so callers
            // cannot link a different person through this route.
            ePersonFarmacias.personId = person.Id;
            _context.EPersonFarmacias.Add(ePersonFarmacias);
            try
            {
                await _context.SaveChangesAsync();
            }
            catch (DbUpdateException)
            {
                // After a failed save, the code checks whether the same (cod_farmacia, personId)
                // pair already exists. If it does, the failure is treated as a duplicate and
                // answered with 409; any other failure is rethrown.
                if (EPersonFarmaciasExists(ePersonFarmacias.cod_farmacia, ePersonFarmacias.personId))
                {
                    return Conflict(new { success = false, message = "La farmacia ya se encuentra asociada al usuario" });

                }
                else
                {
                    throw;
                }
            }

            return Ok();
        }

        [HttpPost("farmacias")]
        public async Task<ActionResult<EPersonFarmacias>> PostEPersonFarmacias(EPersonFarmacias ePersonFarmacias)
        {
            // This overload takes personId from the body and resolves it back to a user id for the
            // permission check. If no Person matches, userId is null.
            var userId = await _context.Person.Where(p => p.Id == ePersonFarmacias.personId).Select(p => p.userId).FirstOrDefaultAsync();
            if (!PuedeGestionar(userId))
            {
                return BadRequest("No posee los permisos necesarios.");
            }
            _context.EPersonFarmacias.Add(ePersonFarmacias);
            try
            {
                await _context.SaveChangesAsync();
            }
            catch (DbUpdateException)
            {
                if (EPersonFarmaciasExists(ePersonFarmacias.cod_farmacia, ePersonFarmacias.personId))
                {
                    return Conflict();
                }
                else
                {
                    throw;
                }
            }

            // The Location header points at GetFarmacias for the owning user id, not at the new
            // link itself.
            return CreatedAtAction("GetFarmacias", new { id = userId }, ePersonFarmacias);
        }

        [HttpDelete("{id}/farmacias/{codigoFarmacia}")]
        public async Task<IActionResult> DeleteEPersonFarmacias(string id, string codigoFarmacia)
        {
            if (!PuedeGestionar(id))
            {
                return BadRequest("No posee los permisos necesarios.");
            }
            var person = await _context.Person.Where(s => s.userId == id).FirstOrDefaultAsync();
            if (person == null)
            {
                return NotFound(new { success = false, message = "Usario no encontrado" });
            }
            // Marks a stub entity holding only cod_farmacia and personId as Deleted, without
            // loading the row first. EF Core deletes by the entity's key, and when no row is
            // affected it throws DbUpdateConcurrencyException, which is answered with 404.
            EPersonFarmacias ePersonFarmacias = new EPersonFarmacias
            {
                cod_farmacia = codigoFarmacia,
                personId = person.Id
            };
            _context.EPersonFarmacias.Remove(ePersonFarmacias);
            try
            {
                await _context.SaveChangesAsync();
            }
            catch (DbUpdateConcurrencyException)
            {
                return NotFound(new { success = false, message = "La farmacia no se encuentra asociada al usuario" });
            }

            return NoContent();
        }

        /// <summary>
        /// The parameter id is a farmacia code, not a user id. The check runs as a synchronous Any
        /// query.
        /// </summary>
        private bool EPersonFarmaciasExists(string id, int personId)
        {
            return _context.EPersonFarmacias.Any(e => e.cod_farmacia == id && e.personId == personId);
        }

        // Los vínculos de otro usuario solo los ve y cambia un SuperAdmin.
        private bool PuedeGestionar(string userId)
        {
            // Compares the target user id with the caller's UID from the token claims. A caller in
            // the super-admin role passes for any id.
            return userId == AuthenticationServices.GetUID(HttpContext.User.Identity as System.Security.Claims.ClaimsIdentity) || User.IsInRole(Constants.ROLE_SUPER_ADMIN);
        }
    }
}
