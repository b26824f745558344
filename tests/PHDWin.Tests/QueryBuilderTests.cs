/*
 * Tests the visual query builder: parsing SQL into the designer's tables, relations and field
 * records, building the text of a column, and reading, saving and cloning connections. Database()
 * builds an in-memory schema of two dbo tables, and ParseSql resolves table and column names
 * against it. Statements the designer cannot show, and names that are not in the schema, are
 * expected to throw QueryBuilderException.
 */
using System.Collections.Generic;
using System.Linq;
using VisualQueryBuilder;
using VisualQueryBuilder.Entities;
using VisualQueryBuilder.Enums;
using VisualQueryBuilder.Managers;
using VisualQueryBuilder.SqlQueryParser;
using Xunit;

namespace PHDWin.Tests
{
    public class QueryBuilderTests
    {
        private static DataBaseEntity Database()
        {
            var database = new DataBaseEntity { Name = "Import", Tables = new List<TableEntity>() };
            foreach (var (table, columns) in new[] { ("Wells", new[] { "Id", "Name", "State" }), ("Prod", new[] { "WellId", "Qty" }) })
                database.Tables.Add(new TableEntity { Name = table, TableSchema = "dbo", DataBase = database, Columns = columns.Select(c => new ColumnEntity { Name = c }).ToList() });
            // Each column is created before its table object exists, so the link from each column
            // back to its table is set in this second pass.
            foreach (var table in database.Tables)
                table.Columns.ForEach(c => c.Table = table);
            return database;
        }

        [Fact]
        public void ParseSql_ReadsTablesJoinsFieldsConditionsGroupingAndOrderIntoTheDesigner()
        {
            // The manager collects the tables and relations the parser finds, while the result
            // holds the field records and query options.
            var manager = new DataSourcesManager();
            ParserResult result = QueryParser.ParseSql(
                "SELECT TOP 5 w.Name AS WellName, SUM(p.Qty) FROM dbo.Wells w JOIN Prod p ON w.Id = p.WellId WHERE w.State = 'TX' GROUP BY w.Name ORDER BY w.Name DESC",
                ConnectionType.SqlServer, manager, Database());

            // Aliases are kept in FROM then JOIN order.
            Assert.Equal(new[] { "w", "p" }, manager.Tables.Select(t => t.TableAlias));
            Relation join = Assert.Single(manager.Relations);
            // The ON clause becomes a single relation from w.Id to p.WellId.
            Assert.Equal(("Id", "WellId"), (join.Source.Name, join.Destination.Name));
            // TOP 5 becomes RecordCount 5, and GROUP BY switches on GroupRecords.
            Assert.Equal(5, result.RecordCount);
            Assert.True(result.GroupRecords);
            BuilderFieldRecord name = result.Fields.Single(f => f.ColumnName == "Name");
            // w.Name keeps its alias, is marked for grouping, and takes DESC from ORDER BY.
            Assert.Equal(("WellName", true, OrderByEnumeration.DESC), (name.Alias, name.Output_GroupBy, name.OrderByEnumVal));
            Assert.Equal(ClauseType.Sum, result.Fields.Single(f => f.ColumnName == "Qty").ClauseType);
            // The WHERE column is added as a field that holds the condition text but is not
            // output.
            BuilderFieldRecord state = result.Fields.Single(f => f.ColumnName == "State");
            Assert.Equal(("= 'TX'", false), (state.ClauseValue, state.Output));
        }

        [Fact]
        public void ColName_WrapsAnAggregateAroundTheQuotedColumn()
        {
            var record = new BuilderFieldRecord { ColName = "Qty", TableAlias = "p", ClauseType = ClauseType.Sum };
            // The alias and the column are each wrapped in double quotes, and then SUM( ) is put
            // around them.
            Assert.Equal("SUM(\"p\".\"Qty\")", record.ColName);
        }

        [Fact]
        public void ConnectionString_KeepsAPasswordWithEqualsSignAndAcceptsATrailingSemicolon()
        {
            // Only the first = in a pair separates key from value, so a=b stays the whole
            // password. The trailing ; must not break parsing.
            var model = new VisualQueryBuilder.Model.ConnectionModel { ConnectionString = "Data Source=srv;User ID=u;Password=a=b;" };
            Assert.Equal(("srv", "a=b"), (model.DataSource, model.Password));
        }

        [Fact]
        public void Save_WritesThePasswordOnlyForAConnectionSavedWithIt()
        {
            // The temp file is deleted before the asserts run, so a failing assert still leaves no
            // file behind.
            string file = System.IO.Path.GetTempFileName();
            var manager = new ConnectionsManager();
            // Only the first connection sets PersistSecurityInfo. After the round trip the second
            // comes back with an empty password.
            manager.Connections.Add(new VisualQueryBuilder.Model.ConnectionModel { ConnectionType = ConnectionType.SqlServer, DataSource = "srv", Login = "a", Password = "pa", PersistSecurityInfo = true });
            manager.Connections.Add(new VisualQueryBuilder.Model.ConnectionModel { ConnectionType = ConnectionType.SqlServer, DataSource = "srv", Login = "b", Password = "pb" });
            manager.Save(file);
            var saved = ConnectionsManager.FromFile(file).Connections;
            System.IO.File.Delete(file);
            Assert.Equal(new[] { "pa", "" }, saved.Select(c => c.Password));
        }

        [Fact]
        public void Clone_KeepsTheSchema()
        {
            var model = new VisualQueryBuilder.Model.ConnectionModel { Schema = "dbo" };
            Assert.Equal("dbo", ((VisualQueryBuilder.Model.ConnectionModel)model.Clone()).Schema);
        }

        [Fact]
        public void ParseSql_RefusesWhatTheDesignerCannotShow()
        {
            // Three refusals: a statement other than SELECT, a column the schema lacks (Depth),
            // and a WHERE with two conditions on one column.
            Assert.Throws<QueryBuilderException>(() => QueryParser.ParseSql("UPDATE Wells SET Name = 'x'", ConnectionType.SqlServer, new DataSourcesManager(), Database()));
            Assert.Throws<QueryBuilderException>(() => QueryParser.ParseSql("SELECT Depth FROM Wells", ConnectionType.SqlServer, new DataSourcesManager(), Database()));
            Assert.Throws<QueryBuilderException>(() => QueryParser.ParseSql("SELECT Name FROM Wells WHERE State = 'TX' AND State = 'OK'", ConnectionType.SqlServer, new DataSourcesManager(), Database()));
        }
    }
}
