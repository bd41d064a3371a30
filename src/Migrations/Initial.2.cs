using Microsoft.EntityFrameworkCore.Migrations;

namespace SistemaDeFarmaciasAPI.Migrations
{
    public partial class Initial : Migration
    {
        private sealed partial class aw
        {
            internal void ss(Microsoft.EntityFrameworkCore.Migrations.Operations.Builders.CreateTableBuilder<aj<Microsoft.EntityFrameworkCore.Migrations.Operations.Builders.OperationBuilder<Microsoft.EntityFrameworkCore.Migrations.Operations.AddColumnOperation>, Microsoft.EntityFrameworkCore.Migrations.Operations.Builders.OperationBuilder<Microsoft.EntityFrameworkCore.Migrations.Operations.AddColumnOperation>, Microsoft.EntityFrameworkCore.Migrations.Operations.Builders.OperationBuilder<Microsoft.EntityFrameworkCore.Migrations.Operations.AddColumnOperation>, Microsoft.EntityFrameworkCore.Migrations.Operations.Builders.OperationBuilder<Microsoft.EntityFrameworkCore.Migrations.Operations.AddColumnOperation>, Microsoft.EntityFrameworkCore.Migrations.Operations.Builders.OperationBuilder<Microsoft.EntityFrameworkCore.Migrations.Operations.AddColumnOperation>, Microsoft.EntityFrameworkCore.Migrations.Operations.Builders.OperationBuilder<Microsoft.EntityFrameworkCore.Migrations.Operations.AddColumnOperation>, Microsoft.EntityFrameworkCore.Migrations.Operations.Builders.OperationBuilder<Microsoft.EntityFrameworkCore.Migrations.Operations.AddColumnOperation>, Microsoft.EntityFrameworkCore.Migrations.Operations.Builders.OperationBuilder<Microsoft.EntityFrameworkCore.Migrations.Operations.AddColumnOperation>, Microsoft.EntityFrameworkCore.Migrations.Operations.Builders.OperationBuilder<Microsoft.EntityFrameworkCore.Migrations.Operations.AddColumnOperation>, Microsoft.EntityFrameworkCore.Migrations.Operations.Builders.OperationBuilder<Microsoft.EntityFrameworkCore.Migrations.Operations.AddColumnOperation>, Microsoft.EntityFrameworkCore.Migrations.Operations.Builders.OperationBuilder<Microsoft.EntityFrameworkCore.Migrations.Operations.AddColumnOperation>>> table)
            {
                table.PrimaryKey("PK_EPrecioFarmacia", x => new { x.cod_tfc, x.cod_farmacia });
                table.ForeignKey(
                    name: "FK_EPrecioFarmacia_EFarmacia_cod_farmacia",
                    column: x => x.cod_farmacia,
                    principalTable: "EFarmacia",
                    principalColumn: "codigo",
                    onDelete: ReferentialAction.Cascade);
                table.ForeignKey(
                    name: "FK_EPrecioFarmacia_EMedicamento_cod_tfc",
                    column: x => x.cod_tfc,
                    principalTable: "EMedicamento",
                    principalColumn: "cod_tfc",
                    onDelete: ReferentialAction.Cascade);
            }

            internal void sw(Microsoft.EntityFrameworkCore.Migrations.Operations.Builders.CreateTableBuilder<al<Microsoft.EntityFrameworkCore.Migrations.Operations.Builders.OperationBuilder<Microsoft.EntityFrameworkCore.Migrations.Operations.AddColumnOperation>, Microsoft.EntityFrameworkCore.Migrations.Operations.Builders.OperationBuilder<Microsoft.EntityFrameworkCore.Migrations.Operations.AddColumnOperation>>> table)
            {
                table.PrimaryKey("PK_EPersonFarmacias", x => new { x.cod_farmacia, x.personId });
                table.ForeignKey(
                    name: "FK_EPersonFarmacias_EFarmacia_cod_farmacia",
                    column: x => x.cod_farmacia,
                    principalTable: "EFarmacia",
                    principalColumn: "codigo",
                    onDelete: ReferentialAction.Cascade);
                table.ForeignKey(
                    name: "FK_EPersonFarmacias_Person_personId",
                    column: x => x.personId,
                    principalTable: "Person",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Cascade);
            }
        }
    }
}
