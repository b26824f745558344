/*
 * Opens a case database and one of its scenarios through a dynamic CaseEco instance, then closes
 * them again. GetUIThreadConnectionInfo builds connection settings from the shared CaseEco
 * instance. OpenProject uses those settings to open the database and then the scenario, recording
 * each success in the two public flags. CloseScenario undoes both steps in reverse order and drops
 * the instance. CaseMergeCls only holds a MergeCls reference.
 */
using System;
using System.Windows;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Tables;
using PRIVARA.ViewModels;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.Resources;
namespace PRIVARA.Merge
{
	public class CaseMergeCls
	{
		private MergeCls _mergeCls;

		public CaseMergeCls(MergeCls mergeCls)
		{
			_mergeCls = mergeCls;
		}
	}

	public class MergeCaseEcoDynStateCls
	{
		public bool caseEco_DbOpen;

		public bool caseEco_PrjOpen;

		public CaseEco caseEcoDynInstance;

		private int OpenedScenario;

		public void Clear()
		{
			caseEco_DbOpen = false;
			caseEco_PrjOpen = false;
			caseEcoDynInstance = null;
		}

		public void AddCase(int caseId, int scenarioId, int qualifierId)
		{
		}

		/// <summary>
		/// Returns false with a null result when the shared instance gives no connection info. A
		/// non-empty user name selects a SQL login; a null or empty one selects the
		/// integrated-security constructor.
		/// </summary>
		public static bool GetUIThreadConnectionInfo(out PhdSqlConnStrCl phdSqlConnStrCl)
		{
			phdSqlConnStrCl = null;
			if (!CaseEco.Instance.GetConnectionInfo(out var server, out var database, out var domain, out var username, out var password))
			{
				return false;
			}
			if (username?.Length > 0)
			{
				phdSqlConnStrCl = new PhdSqlConnStrCl(server, database, username, password, true);
			}
			else
			{
				phdSqlConnStrCl = new PhdSqlConnStrCl(server, database, true);
			}
			return true;
		}

		public bool OpenProject(int projId, int scenarioId, PhdSqlConnStrCl phdSqlConnStrCl)
		{
			string srvLabel = phdSqlConnStrCl.SrvLabel;
			string database = phdSqlConnStrCl.DataBaseLabel;
			string user = System.Environment.UserDomainName + "\\" + System.Environment.UserName;
            string text;
            string text2;
            if (!phdSqlConnStrCl.IntegratedSecurity)
			{
                text = phdSqlConnStrCl.UserName;
                text2 = phdSqlConnStrCl.PassW;
			}
			else
			{
                text = string.Empty;
                text2 = string.Empty;
			}
			OpenedScenario = 0;
			caseEcoDynInstance = CaseEco.Instance.GetDynInstance();
			if (caseEcoDynInstance != null)
			{
				bool flag = false;
				if (!phdSqlConnStrCl.IntegratedSecurity)
				{
					flag = caseEcoDynInstance.Open(srvLabel, database, user, text, text2);
				}
				else
				{
					flag = caseEcoDynInstance.Open(srvLabel, database, user, "", "");
				}
				// The scenario is opened only after the database opens, and each step sets its own
				// flag so the failure path knows what to undo.
				if (flag)
				{
					caseEco_DbOpen = true;
					if (caseEcoDynInstance.OpenScenario(scenarioId, false))
					{
						caseEco_PrjOpen = true;
					}
				}
				// On failure, the database is closed if it was opened and the instance is cleared,
				// so the method returns false.
				if (!caseEco_PrjOpen)
				{
					_ = caseEcoDynInstance.LastError;
					if (caseEco_DbOpen)
					{
						caseEcoDynInstance.Close();
						caseEco_DbOpen = false;
					}
					caseEcoDynInstance = null;
				}
			}
			if (caseEcoDynInstance != null)
			{
				// Stored so CloseScenario closes the same scenario id later.
				OpenedScenario = scenarioId;
				return true;
			}
			return false;
		}

		public void CloseScenario()
		{
			if (caseEcoDynInstance != null)
			{
				// The scenario is closed before its database.
				if (caseEco_PrjOpen)
				{
					caseEcoDynInstance.CloseScenario(OpenedScenario);
					caseEco_PrjOpen = false;
					OpenedScenario = 0;
				}
				if (caseEco_DbOpen)
				{
					caseEcoDynInstance.Close();
					caseEco_DbOpen = false;
				}
				caseEcoDynInstance = null;
			}
		}
	}
}
