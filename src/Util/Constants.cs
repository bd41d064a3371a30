using SistemaDeFarmaciasAPI.DTOs;
using SistemaDeFarmaciasAPI.Entities;
using SistemaDeFarmaciasAPI.Models;


namespace SistemaDeFarmaciasAPI.Util
{
    /// <summary>
    /// Constantes de la api
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// Filtro para filtrar los locales
        /// </summary>
        public const string FILTRO_LOCAL_MUNICIPAL = "FARMACIA POPULAR"; //Filtro para listar las farmacias populares



        //Nombres de roles para usuarios
        public const string ROLE_SUPER_ADMIN = "SuperAdmin";        // Super Admin
        /// <summary>
        /// Role names must match the Identity roles and the roleName claim values placed in tokens.
        /// </summary>
        public const string ROLE_LOCAL_ADMIN = "LocalAdmin";        // Funcionario de Farmacia
        public const string ROLE_LEGAL_REPRESENTATIVE = "LegalRepresentative"; // Encargado Farmacia

        /// <summary>
        /// These messages are returned to the client inside response objects, so changing them
        /// changes the API output.
        /// </summary>
        public const string CARGA_INDIVIDUAL_SERVICE_STOCK_OUT_LIMIT = "El stock quedó fuera de los limites de minimo o máximo";
        public const string CARGA_INDIVIDUAL_SERVICE_NO_CHANGES = "No se han realizado modificaciones.";
        public const string CARGA_INDIVIDUAL_SERVICE_MEDICAMENTO_NO_ENCONTRADO = "No se ha encontrado el medicamento";
        public const string CARGA_INDIVIDUAL_SERVICE_SUCCESS = "El medicamento se ha modificado exitosamente.";
    }
}
