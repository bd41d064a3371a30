/*
 * Supports editing one medication's price and stock for a pharmacy. GetPrecioFarmacia merges the
 * catalogue record and the pharmacy price record into the response shown to the user.
 * UpdatePrecioFarmacia applies the submitted values to the price record in place and reports
 * whether anything changed. NewHistorialPrecio snapshots the resulting record into a price-history
 * row. None of these methods save anything; the caller persists the modified entities.
 */
using SistemaDeFarmaciasAPI.DTOs;
using SistemaDeFarmaciasAPI.Entities;
using SistemaDeFarmaciasAPI.Exceptions;
using SistemaDeFarmaciasAPI.Models;
using SistemaDeFarmaciasAPI.Util;
using System;

namespace SistemaDeFarmaciasAPI.Services
{
    public class CargaIndividualService
    {

        /// <summary>
        /// recupera la información del medicamento para ser presentado en la carga individual.
        /// </summary>
        /// <exception cref="NotFoundException"></exception>
        public static object GetPrecioFarmacia(EMedicamento medicamento, EPrecioFarmacia precioFarmacia)
        {
            // If either record is null, this throws NotFoundException with the not-found message
            // before any field is read.
            if (medicamento == null || precioFarmacia == null) throw new NotFoundException(Constants.CARGA_INDIVIDUAL_SERVICE_MEDICAMENTO_NO_ENCONTRADO);
            object precioFarmaciaResponse = new IndividualMedicamento
            {
                cod_tfc = medicamento.cod_tfc,
                cod_interno_farmacia = precioFarmacia.codigo_interno_farmacia,
                cod_gtin = precioFarmacia.codigo_barra_framacia,
                cod_farmacia = precioFarmacia.cod_farmacia,
                nombre = medicamento.nombre,
                presentacion = medicamento.presentacion,
                precio = precioFarmacia.precio,
                stock = precioFarmacia.stock,
            };
            return precioFarmaciaResponse;
        }

        /// <summary>
        /// Actualiza la informacion del medicamento y retorna un valor booleano indicando
        /// si hubo modificaciones o no y además un objeto con el detalle de 
        /// lo ocurrido.
        /// </summary>
        public static (object msg, bool success) UpdatePrecioFarmacia(CargaIndividualMedicamento cargaIndividualMedicamento, EPrecioFarmacia precioFarmacia)
        {
            var isUpdated = false;
            // An empty string keeps the stored value; any other text is parsed, and non-numeric
            // text makes Convert.ToInt32 throw FormatException. Example: with stored precio 1000
            // and stock 5, input precio "" and stock "7" leaves precio at 1000 and sets stock to
            // 7.
            var precio = cargaIndividualMedicamento.precio == ""
                            ? precioFarmacia.precio
                            : Convert.ToInt32(cargaIndividualMedicamento.precio);
            var stock = cargaIndividualMedicamento.stock == ""
                            ? precioFarmacia.stock
                            : Convert.ToInt32(cargaIndividualMedicamento.stock);

            if (precioFarmacia.precio != precio)
            {
                precioFarmacia.precio = precio;
                precioFarmacia.fecha_actualizacion = DateTime.Now;
                isUpdated = true;
            }

            // A stock change stamps both update dates, while a price-only change stamps just
            // fecha_actualizacion. In the example above, both dates become now and isUpdated is
            // true, so the success message is returned.
            if (precioFarmacia.stock != stock)
            {
                precioFarmacia.stock = stock;
                precioFarmacia.fecha_actualizacion = DateTime.Now;
                precioFarmacia.fecha_actualizacion_stock = DateTime.Now;
                isUpdated = true;
            }

            if (isUpdated == false)
            {
                return (new { success = false, message = Constants.CARGA_INDIVIDUAL_SERVICE_NO_CHANGES }, isUpdated);
            }
            return (new { success = true, message = Constants.CARGA_INDIVIDUAL_SERVICE_SUCCESS }, isUpdated);
        }


        /// <summary>
        /// Crea la clase sobre el registro del historial de precios.
        /// </summary>
        public static EHistorialPrecio NewHistorialPrecio(EPrecioFarmacia precioFarmacia, EMedicamento medicamento, int idPerson)
        {
            // Values are read from precioFarmacia as it stands at the call, so calling this after
            // UpdatePrecioFarmacia records the new price, stock and date. precio_unidad copies
            // precio, and tipo_actualizacion stays null.
            var historial = new EHistorialPrecio
            {
                cod_tfc = precioFarmacia.cod_tfc,
                cod_farmacia = precioFarmacia.cod_farmacia,
                cod_isp = medicamento.cod_isp,
                cod_gtin = precioFarmacia.codigo_barra_framacia,
                fecha_actualizacion = precioFarmacia.fecha_actualizacion,
                precio = precioFarmacia.precio,
                precio_unidad = precioFarmacia.precio,
                stock = precioFarmacia.stock,
                stock_min = precioFarmacia.stock_min,
                stock_max = precioFarmacia.stock_max,
                tipo_actualizacion = null,
                personId = idPerson
            };

            return historial;
        }
    }
    
}
