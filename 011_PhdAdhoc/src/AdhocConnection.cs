/*
 * Tests whether a SQL Server database can be reached. Each ConnectToDb overload builds a
 * PhdSqlConnStrCl, one with Windows integrated security and one with a user name and password. It
 * creates a data-access object from that, opens a connection and closes it again. The bool says
 * only whether the open succeeded. The connection settings stay in the public connStr field either
 * way.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.Constants;

using PRIVARA.PhdSql.Tables.Corp;

namespace PhdAdhoc
    {
    public class AdhocConnection
        {
        IPhdAdo ado;
        public PhdSqlConnStrCl connStr;

        public AdhocConnection () 
            {
            }

        public bool ConnectToDb (string srvName, string dbName)
            {
            bool retVal = true;

            connStr = new PhdSqlConnStrCl ();
            connStr.SrvLabel = srvName;
            connStr.DataBaseLabel = dbName;
            connStr.IntegratedSecurity = true;

            // CreatePhdSqlDal runs before the try, so anything it throws reaches the caller
            // instead of turning into false.
            ado = phdSqlDalCl.CreatePhdSqlDal (connStr);
            try
                {
                ado.openConnection ();
                }
            catch (Exception)
                {
                retVal = false;
                }
            finally
                {
                // The connection is closed whenever it is not already Closed, so neither a
                // successful nor a failed open leaves it open.
                if (ado.State != System.Data.ConnectionState.Closed)
                    ado.closeConnection ();
                }
            return retVal;
            }

        public bool ConnectToDb (string srvName, string dbName, string user, string pw)
            {
            bool retVal = true;

            connStr = new PhdSqlConnStrCl ();
            connStr.SrvLabel = srvName;
            connStr.DataBaseLabel = dbName;
            connStr.IntegratedSecurity = false;
            connStr.UserName = user;
            connStr.PassW = pw;

            // Anything thrown while creating the object here also escapes to the caller, just as
            // in the integrated-security overload.
            ado = phdSqlDalCl.CreatePhdSqlDal (connStr);
            try
                {
                ado.openConnection ();
                }
            catch (Exception)
                {
                retVal = false;
                }
            finally
                {
                if (ado.State != System.Data.ConnectionState.Closed)
                    ado.closeConnection ();
                }
            return retVal;
            }       
        }
    }
