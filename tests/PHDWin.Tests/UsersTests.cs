using System;
using System.Reflection;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Users;
using Xunit;

namespace PHDWin.Tests
{
    public class UsersTests
    {
        [Fact]
        public void UserViewsRead_KeepsAViewWithoutContentAndReadsTheNextViewsContent()
        {
            // The table class needs a default DAL; its connection is never opened.
            phdSqlDalCl.CreatePhdSqlDal(new PhdSqlConnStrCl("127.0.0.1,1", "db", "u", "p"));
            var views = (UserViewsClass)Activator.CreateInstance(typeof(UserViewsClass), true);
            // Rows of the views select: the left join gives a view without content a ViewContentId
            // of 0 and NULL content columns.
            var ado = new TablesTests.RowsAdo(new[]
            {
                new object[] { 1, "Group", "Empty", (short)0, 5, "<Grid/>", 0, 0, 0, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value },
                new object[] { 2, "Group", "Wells", (short)0, 5, "<Grid/>", 0, 0, 9, 2, 4, 1, 7 },
            });
            views.PhdAdoClass = (IPhdAdo)ado.GetTransparentProxy();

            var list = (phdBaseListCl<UserViewsStruc>)typeof(UserViewsClass)
                .GetMethod("readRows", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(views, null);

            Assert.Equal(2, list.Count);
            Assert.Empty(list[0].ViewContent);
            Assert.Equal(7, list[1].ViewContent[0].ControlId);
        }
    }
}
