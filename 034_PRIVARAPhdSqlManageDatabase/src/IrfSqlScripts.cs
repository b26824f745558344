/*
 * Holds the T-SQL text that the tool sends to SQL Server as constants, and runs nothing itself.
 * One pair of strings builds a version report across databases. One batch lists the users logged
 * in to each Phd working database. One lists recovery models. One empties the lock tables in the
 * working databases. Each string is a complete batch except the version pieces, which only work
 * once joined together.
 */
using System.Linq;



namespace PRIVARA.PhdSql.ManageDatabase
{
  public static class irfSqlScripts
  {

    /// <summary>
    /// A full registry path under the current-user hive, kept as a plain string; nothing in this
    /// class reads or writes it.
    /// </summary>
    public const string irfRegistryKey = "HKEY_CURRENT_USER\\SOFTWARE\\PRIVARA Consultants IRF ss";

    /// <summary>
    /// A per-database fragment in which every #dbName# must be replaced before use, and which ends
    /// in "union all", so it cannot run alone. One copy per working database, followed by
    /// supportVersionNumbers, gives a complete statement. That tail ends with "order by 3, 4, 5",
    /// which sorts on the integer casts rather than the dotted text. For example, 1.9.0 sorts
    /// before 1.10.0, whereas sorting on the text column would place "1.10.0" first.
    /// </summary>
    public const string baseVersionnumberSql =
      "select '#dbName#', rtrim(pv.MajorVer) + '.' + rtrim(pv.MinorVer) + '.' + rtrim(pv.BuildNumber),\r\n" +
      "               cast(pv.MajorVer as int), cast(pv.MinorVer as int), cast(pv.BuildNumber as int)\r\n" +
      "       from #dbName#.dbo.PhdVersion pv\r\n" +
      "       union all ";

    // supporting dbs
    public const string supportVersionNumbers =
      "select 'PhdReports', rtrim(pv.MajorVer) + '.' + rtrim(pv.MinorVer) + '.' + rtrim(pv.BuildNumber),\r\n" +
      "       cast(pv.MajorVer as int), cast(pv.MinorVer as int), cast(pv.BuildNumber as int)\r\n" +
      "       from PhdReports.PhdRpt.PhdVersion pv\r\n" +
      "       union all\r\n" +
      "       select 'PhdDefaults', rtrim(pv.MajorVer) + '.' + rtrim(pv.MinorVer) + '.' + rtrim(pv.BuildNumber),\r\n" +
      "              cast(pv.MajorVer as int), cast(pv.MinorVer as int), cast(pv.BuildNumber as int)\r\n" +
      "       from phdDefaults.defaults.PhdVersion pv\r\n" +
      "       union all\r\n" +
      "       select 'PhdRules', rtrim(pv.MajorVer) + '.' + rtrim(pv.MinorVer) + '.' + rtrim(pv.BuildNumber),\r\n" +
      "              cast(pv.MajorVer as int), cast(pv.MinorVer as int), cast(pv.BuildNumber as int)\r\n" +
      "       from phdRules.imp.PhdVersion pv\r\n" +
      "       union all\r\n" +
      "       select 'PhdUsers', rtrim(pv.MajorVer) + '.' + rtrim(pv.MinorVer) + '.' + rtrim(pv.BuildNumber),\r\n" +
      "              cast(pv.MajorVer as int), cast(pv.MinorVer as int), cast(pv.BuildNumber as int)\r\n" +
      "       from phdUsers.PhdUser.PhdVersion pv\r\n" +
      "       order by 3, 4 , 5;";

    public const string loggedInScript =
      "-- exclude the four support databases because they do not\r\n" +
      "          -- have logged in users\r\n" +
      "          declare @excludeTables table(dbName sysname not null);\r\n" +
      "              insert into @excludeTables(dbName)\r\n" +
      "          values('PhdReports'), ('PhdDefaults'), ('PhdRules'), ('PhdUsers')\r\n" +
      "\r\n" +
      "         -- iterate over the list of databases and load any logged in users\r\n" +
      "         -- exclude any databases that do not contain the PHD prefix\r\n" +
      "         declare dbCursor cursor fast_forward read_only local for\r\n" +
      "         select d.name, d.recovery_model\r\n" +
      "         from sys.databases d\r\n" +
      "         where d.database_id > 4 and\r\n" +
      "               d.name like('phd%') and\r\n" +
      "               not exists(select et.dbName from @excludeTables et where et.dbName = d.name);\r\n" +
      "\r\n" +
      "         --table to hold the result set\r\n" +
      "         create table #loggedInTable(userId int not null, userName nchar(60) not null, dbName sysname not null);\r\n" +
      "\r\n" +
      "        declare @errMsg varchar(max), \r\n" +
      "                @recoveryModel smallint,\r\n" +
      "                @dbName sysname,\r\n" +
      "          @loggedInSql nvarchar(max), \r\n" +
      "          @loggedInSqlHolder nvarchar(max) =\r\n" +
      "          'insert into #loggedInTable (userId, userName, dbName)\r\n" +
      "           select liu.UserId, u.Label, @dbName\r\n" +
      "           from #dbName#.PhdUser.LoggedInUsers liu\r\n" +
      "           inner join phdUsers.PhdUser.Users u on\r\n" +
      "             u.UserId = liu.UserId; ';\r\n" +
      "\r\n" +
      "        begin try\r\n" +
      "      \r\n" +
      "          --open and read\r\n" +
      "          open dbCursor;\r\n" +
      "      \r\n" +
      "            fetch next from dbCursor into\r\n" +
      "              @dbName, @recoveryModel;\r\n" +
      "      \r\n" +
      "            while (@@FETCH_STATUS = 0) begin\r\n" +
      "      \r\n" +
      "              set @loggedInSql = replace(@loggedInSqlHolder, '#dbName#', @dbName);\r\n" +
      "              exec sys.sp_executesql @loggedInSql, N'@dbName nchar(60)', @dbname;\r\n" +
      "      \r\n" +
      "            fetch next from dbCursor into\r\n" +
      "              @dbName, @recoveryModel;\r\n" +
      "      \r\n" +
      "            end; -- while loop\r\n" +
      "        \r\n" +
      "          close dbCursor;\r\n" +
      "          deallocate dbCursor;\r\n" +
      "      \r\n" +
      "          --read the temp table for the results         \r\n" +
      "           select distinct lit.userId, lit.userName, lit.dbName         \r\n" +
      "           from #loggedInTable lit\r\n" +
      "          \r\n" +
      "        end try\r\n" +
      "      \r\n" +
      "        begin catch\r\n" +
      "      \r\n" +
      "          close dbCursor;\r\n" +
      "          deallocate dbCursor;\r\n" +
      "      \r\n" +
      "          set @errMsg = 'Cannot load the list of databases and users. Server Error -> ' + error_message();\r\n" +
      "          raiserror(@errMsg, 16, 1);\r\n" +
      "      \r\n" +
      "         end catch; ";

    // get a list of the recovery modes for all the PHD databases
    public const string recoveryModelScript =
      "select d.name, d.recovery_model\r\n" +
      "         from sys.databases d\r\n" +
      "         where d.database_id > 4 and \r\n" +
      "               d.name like('phd%')\r\n" +
      "         order by d.name; ";

    /// <summary>
    /// Empties PhdUser.LoggedInUsers and then phduser.globalLocks in every working database whose
    /// name starts with 'Phd', skipping the system and support databases, and returns no rows.
    /// There is no enclosing transaction, so if a truncate fails part way through, the databases
    /// already processed stay emptied while the rest are left untouched. The catch block then
    /// releases the cursor and raises a severity-16 error carrying the server message.
    /// </summary>
    public const string userLocksScript =
      "-- exclude the four support databases because they do not\r\n" +
      "  -- have logged in users or global edit locks\r\n" +
      "  declare @excludeTables table(dbName sysname not null);\r\n" +
      "  insert into @excludeTables (dbName)\r\n" +
      "  values ('PhdReports'), ('PhdDefaults'), ('PhdRules'), ('PhdUsers')\r\n" +
      "\r\n" +
      "  -- iterate over the list of databases and truncate the tables used for locks \r\n" +
      "  declare dbCursor cursor fast_forward read_only local for\r\n" +
      "  select d.name\r\n" +
      "  from sys.databases d\r\n" +
      "  where d.database_id > 4 and \r\n" +
      "        not exists (select et.dbName from @excludeTables et where et.dbName = d.name) and\r\n" +
      "\t\tSUBSTRING(d.name, 1, 3) = 'Phd';\r\n" +
      "\r\n" +
      "  declare @errMsg varchar(max), \r\n" +
      "          @dbName sysname,\r\n" +
      "          @loggedInHolder nvarchar(max) = 'truncate table #dbName#.PhdUser.LoggedInUsers;',\r\n" +
      "\t\t  @loggedIn nvarchar(max),\r\n" +
      "\t\t  @glbEditHolder nvarchar(max) = 'truncate table #dbName#.phduser.globalLocks;',\r\n" +
      "          @glbEdit nvarchar(max);\r\n" +
      "\t \r\n" +
      "  begin try \r\n" +
      "\r\n" +
      "    -- open and read\r\n" +
      "    open dbCursor;\r\n" +
      "\r\n" +
      "    fetch next from dbCursor into\r\n" +
      "      @dbName;\r\n" +
      "  \r\n" +
      "    while (@@FETCH_STATUS = 0) begin \r\n" +
      "\r\n" +
      "      set @loggedIn = replace(@loggedInHolder, '#dbName#', @dbName);\r\n" +
      "      exec sys.sp_executesql @loggedIn;\r\n" +
      "    \r\n" +
      "\t    set @glbEdit = replace(@glbEditHolder, '#dbName#', @dbName);\r\n" +
      "\t    exec sys.sp_executesql @glbEdit;\r\n" +
      "\r\n" +
      "      fetch next from dbCursor into\r\n" +
      "        @dbName;\r\n" +
      "\r\n" +
      "    end; -- while loop\r\n" +
      "\r\n" +
      "    close dbCursor;\r\n" +
      "    deallocate dbCursor;\r\n" +
      "    \r\n" +
      "  end try\r\n" +
      "\r\n" +
      "  begin catch\r\n" +
      "\r\n" +
      "    close dbCursor;\r\n" +
      "    deallocate dbCursor;\r\n" +
      "\r\n" +
      "    set @errMsg = 'Deleting the user locks failed. Server Error -> ' + error_message();\r\n" +
      "\t  raiserror(@errMsg, 16, 1);\r\n" +
      "\r\n" +
      "  end catch; ";
  }
}
