/*
 * Serves two Bearer-authenticated endpoints that read and change one medicine's price at one
 * pharmacy. The GET loads the medicine and that pharmacy's price row and lets
 * CargaIndividualService shape the reply. The PUT finds the caller's Person from the token's "uid"
 * claim, loads both rows, has the service apply the new values and build a price-history entry,
 * and adds that entry only when the service reports success.
 */
using System;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using SistemaDeFarmaciasAPI.Contexts;
using SistemaDeFarmaciasAPI.Services;
using SistemaDeFarmaciasAPI.Exceptions;
using SistemaDeFarmaciasAPI.Models;
using SistemaDeFarmaciasAPI.Entities;
using System.Collections.Generic;
using SistemaDeFarmaciasAPI.DTOs.CargaIndividualDTOs;

namespace SistemaDeFarmaciasAPI.Controllers
{
    [Route("api/carga-individual")]
    [ApiController]
    [Authorize(AuthenticationSchemes = "Bearer")]
    public class CargaIndividualController : ControllerBase
    {
        private readonly ApplicationDbContext _context;

        public CargaIndividualController(ApplicationDbContext context)
        {
            _context = context;
        }

        [HttpGet]
        public async Task<ActionResult<IndividualMedicamento>> BuscarMedicamento(string cod_tfc, string cod_farmacia)
        {
            try
            {
                // FindAsync looks up by primary key, so the medicine may come back null; the null
                // value is passed on to the service unchanged.
                var medicamento = await _context.EMedicamento.FindAsync(cod_tfc);
                // A pharmacy with no price for this medicine yields null here rather than an
                // exception.
                var precio_farmacia = _context.EPrecioFarmacia.Where(p => (p.cod_tfc == cod_tfc) && (p.cod_farmacia == cod_farmacia)).FirstOrDefault();
                var resp = CargaIndividualService.GetPrecioFarmacia(medicamento, precio_farmacia);
                return Ok(resp);

            }
            catch (NotFoundException e)
            {
                // A NotFoundException raised while building the reply maps to 404 with a success
                // flag and message; any other exception becomes 400 below.
                return NotFound(new { success = false, message = e.Message });
            }
            catch (Exception e)
            {
                return BadRequest(e.Message);
            }
        }


        [HttpPut("cargar")]
        public async Task<ActionResult<IndividualMedicamento>> CargaIndividual(CargaIndividualMedicamento cargaIndividualMedicamento)
        {
            try
            {
                string uid = getUser();
                // If no Person has this userId, person stays null and the later person.Id access
                // throws into the 400 catch.
                Person person = _context.Person.Where(p => p.userId == uid).FirstOrDefault();
                var medicamento = await _context.EMedicamento.FindAsync(cargaIndividualMedicamento.cod_tfc);
                // Composite-key FindAsync takes the key values in the order the model defines the
                // key, here cod_tfc then cod_farmacia.
                var precio_farmacia = await _context.EPrecioFarmacia.FindAsync(cargaIndividualMedicamento.cod_tfc, cargaIndividualMedicamento.cod_farmacia);
                var resp = CargaIndividualService.UpdatePrecioFarmacia(cargaIndividualMedicamento, precio_farmacia);
                // The history entry is built before the success check, but it is only added to the
                // context when resp.success is true.
                var historial_precio = CargaIndividualService.NewHistorialPrecio(precio_farmacia, medicamento, person.Id);

                if (resp.success)
                {
                    _context.EHistorialPrecio.Add(historial_precio);
                }
                // The save runs whether or not the update succeeded, so any changes tracked on the
                // loaded price row are written either way.
                await _context.SaveChangesAsync();
                return Ok(resp.msg);
            }
            catch (Exception e)
            {
                return BadRequest(e.Message);
            }
        }
        private string getUser()
        {
            ClaimsIdentity identity = HttpContext.User.Identity as ClaimsIdentity;
            // FindFirst returns null when the token has no "uid" claim, so reading Value then
            // throws and the caller's catch turns it into a 400.
            string uid = identity.FindFirst("uid").Value;
            return uid;
        }
    }
}
