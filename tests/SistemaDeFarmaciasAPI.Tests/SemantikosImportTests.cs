/*
 * Builds the SQLite file at _api.SemantikosFile from the schema script plus a few rows, then calls
 * the medicines import endpoint and checks what EMedicamento holds afterwards. The inserted rows
 * are chosen so that some concepts, descriptions and relationships must be left out.
 */
using System.Linq;
using System.Net;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace SistemaDeFarmaciasAPI.Tests
{
    public class SemantikosImportTests : IClassFixture<ApiFactory>
    {
        private readonly ApiFactory _api;

        public SemantikosImportTests(ApiFactory api) => _api = api;

        [Fact]
        public async Task MedicinesOfCategory38AreImported()
        {
            // Pooling=False makes disposing this connection close the file rather than keep it in
            // a pool.
            using (var semantikos = new SqliteConnection($"Data Source={_api.SemantikosFile};Pooling=False"))
            {
                semantikos.Open();
                var command = semantikos.CreateCommand();
                // The relative path climbs five folders from the test working directory to the
                // stubs folder. The schema script runs first, in the same command as the inserts.
                command.CommandText = File.ReadAllText("../../../../../stubs/semantikos.sql") + @"
                    INSERT INTO STK_TAB_CONCEPT VALUES (1, '1000101', 38, NULL), (2, '1000102', 38, '2022-03-01'), (3, '2000201', 12, NULL);
                    INSERT INTO STK_TAB_DESCRIPTION VALUES (1, 'D1', 'Paracetamol 500 mg', 1, 2), (2, 'D2', 'Ibuprofeno 400 mg', 2, 2), (3, 'D3', 'Otro', 3, 2), (4, 'D4', 'Sinonimo', 1, 3);
                    INSERT INTO STK_TAB_HELPER_TABLE_ROW VALUES (1, 'Laboratorio Chile'), (2, 'Comprimido');
                    INSERT INTO STK_TAB_TARGET VALUES (1, NULL, 1), (2, NULL, 2);
                    INSERT INTO STK_TAB_RELATIONSHIP VALUES (1, 1, 1, 82, NULL), (2, 1, 2, 83, NULL), (3, 2, 1, 82, NULL), (4, 2, 2, 83, '2021-01-01');";
                command.ExecuteNonQuery();
            }

            Assert.Equal(HttpStatusCode.OK, (await _api.Client().GetAsync("/api/importaciones/medicamentos")).StatusCode);

            var medicamentos = await _api.WithContext(c => c.EMedicamento.OrderBy(m => m.cod_tfc).ToListAsync());
            // Traced through the rows, concept 3 (category 12) is absent and description 4 (type
            // 3) is not used as a name. Concept 2's only relationship with a non-null date column
            // is dropped, which leaves its presentacion null. The estado is "Vigente" where the
            // concept's date is NULL, and the date text otherwise.
            Assert.Equal(new[] { ("1000101", "Paracetamol 500 mg", "Vigente", "Laboratorio Chile", "Comprimido"), ("1000102", "Ibuprofeno 400 mg", "2022-03-01", "Laboratorio Chile", null) },
                medicamentos.Select(m => (m.cod_tfc, m.nombre, m.estado, m.laboratorio, m.presentacion)));
        }
    }
}
