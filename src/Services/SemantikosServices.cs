/*
 * Reads medicines from the Semantikos Oracle database with a query the caller supplies, turning
 * each row into an EMedicamento. Columns are read by name, so the query must return ConceptID,
 * Termino_Preferido, Estado, Laboratorio_Comercial and FFE; a missing column makes the whole read
 * fail. The connection, command and reader are all disposed before the list is returned.
 */
using System;
using System.Collections.Generic;
using Oracle.ManagedDataAccess.Client;
using SistemaDeFarmaciasAPI.Entities;

namespace SistemaDeFarmaciasAPI.Services
{
    public class SemantikosServices
    {
        /// <summary>
        /// Ejecuta la consulta en la BD Semantikos y mapea cada fila a un EMedicamento por el nombre de sus columnas.
        /// </summary>
        public static List<EMedicamento> GetMedicamentos(string connstr, string querySql)
        {
            var medicamentos = new List<EMedicamento>();
            // Taken once, before the connection opens, so every medicine from one call carries the
            // same fecha_actualizacion.
            var now = DateTime.Now;
            using (var connection = new OracleConnection(connstr))
            {
                connection.Open();
                using (var command = new OracleCommand(querySql, connection))
                using (var reader = command.ExecuteReader())
                {
                    // The whole result is held in memory; a query with no rows gives an empty
                    // list, not null.
                    while (reader.Read())
                    {
                        medicamentos.Add(new EMedicamento
                        {
                            cod_tfc = Text(reader["ConceptID"]),
                            nombre = Text(reader["Termino_Preferido"]),
                            estado = Text(reader["Estado"]),
                            laboratorio = Text(reader["Laboratorio_Comercial"]),
                            presentacion = Text(reader["FFE"]),
                            fecha_actualizacion = now
                        });
                    }
                }
            }
            return medicamentos;
        }

        /// <summary>
        /// A database NULL becomes null rather than an empty string; any other value goes through
        /// ToString, so a numeric ConceptID becomes its digits.
        /// </summary>
        private static string Text(object value) => value == DBNull.Value ? null : value.ToString();
    }
}
