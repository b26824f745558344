/*
 * Tests the SQL Server DAL factory phdSqlDalCl. Each test creates a DAL under a label, casts its
 * Command to SqlCommand and asserts on the connection and parameters it builds, without any query
 * reaching a server. Labels are held by the static factory across tests, and each test uses its
 * own label.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CreateDal;
using Xunit;

namespace PHDWin.Tests
{
    public class SqlDalTests
    {
        [Fact]
        public void CreatePhdSqlDal_BuildsASqlServerDalWithTheParametersItsCallersAdd()
        {
            // A fresh DAL starts with a closed connection, and its connection string carries the
            // server name given here.
            var ado = phdSqlDalCl.CreatePhdSqlDal("tests", new PhdSqlConnStrCl("srv", "my db"));
            var cmd = (SqlCommand)ado.Command;

            Assert.Equal(ConnectionState.Closed, ado.State);
            Assert.Contains("Data Source=srv", cmd.Connection.ConnectionString);
            // A null input value is stored as DBNull.Value. A string output parameter becomes
            // NChar with the size passed, here 60.
            ado.AddInputParameter<string>("x", null);
            ado.AddOutputParameter<string>("o", 60);
            Assert.Equal(DBNull.Value, cmd.Parameters["x"].Value);
            Assert.Equal(SqlDbType.NChar, cmd.Parameters["o"].SqlDbType);
            Assert.Equal(60, cmd.Parameters["o"].Size);
            Assert.Equal(ParameterDirection.Output, cmd.Parameters["o"].Direction);
            // Creating a DAL under the DefaultDal label through this labelled overload is expected
            // to throw a plain Exception.
            Assert.Throws<Exception>(() => phdSqlDalCl.CreatePhdSqlDal(phdSqlDalCl.DefaultDal, new PhdSqlConnStrCl("srv", "db")));
        }

        [Fact]
        public void IUD_Table_SendsTheRowsAsATableValuedParameterOfAStoredProcedure()
        {
            var ado = phdSqlDalCl.CreatePhdSqlDal("tests-iud", new PhdSqlConnStrCl("srv", "db"));
            var rows = new DataTable();
            rows.Columns.Add("id", typeof(int));

            // The assertion only requires the call to fail. The command it has built by then is
            // inspected below.
            Assert.ThrowsAny<InvalidOperationException>(() => ado.IUD_Table("dbo.spSave", "inTable", rows, false));
            var cmd = (SqlCommand)ado.Command;
            Assert.Equal(CommandType.StoredProcedure, cmd.CommandType);
            Assert.Equal("dbo.spSave", cmd.CommandText);
            Assert.Equal(SqlDbType.Structured, cmd.Parameters["inTable"].SqlDbType);
            Assert.Same(rows, cmd.Parameters["inTable"].Value);
            // With false as the last argument, no outAutoId parameter is added to the command.
            Assert.False(cmd.Parameters.Contains("outAutoId"));
        }

        [Fact]
        public void DestroyPhdSqlDal_WhileAnotherUserHoldsTheLabel_KeepsTheLabel()
        {
            // The label is created twice and then destroyed once, and it stays registered. Asking
            // for it again with an empty connection string still returns a DAL.
            phdSqlDalCl.CreatePhdSqlDal("tests-shared", new PhdSqlConnStrCl("srv", "db"));
            phdSqlDalCl.CreatePhdSqlDal("tests-shared", new PhdSqlConnStrCl("srv", "db"));
            phdSqlDalCl.DestroyPhdSqlDal("tests-shared");
            Assert.True(phdSqlDalCl.HasDalBeenCreated("tests-shared"));
            Assert.NotNull(phdSqlDalCl.CreatePhdSqlDal("tests-shared", ""));
        }
    }
}
