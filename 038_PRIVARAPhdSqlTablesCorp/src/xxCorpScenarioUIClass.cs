using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.EventManager;
namespace PRIVARA.PhdSql.Tables.Corp {

   /// <summary>
   /// Delegate handlers for Updating Labels based on child list changes
   /// </summary>
   public delegate void UpdateScenarioLabels(object sender, PhdDbEventArgs<ScenarioStruc> data);
   public delegate void UpdateQualifierLabels(object sender, PhdDbEventArgs<CorpQualifierStruc> data);

   /// <summary>
   /// UI-side coordinator that loads scenarios, qualifiers, their links and hurdles over one shared
   /// connection, and keeps linked labels in step when a label is renamed.
   /// </summary>
   public class xxCorpScenarioUIClass {
      PhdEventMgrCl evMgr;

      private UpdateScenarioLabels updateSenarios;
      private UpdateQualifierLabels updateQualifiers;

      private IPhdAdo _phdAdo;

      private object lockObj;

      public SequenceGenerator seqGenerator;

      private CorpQualifierClass qualifiers;
      private ScenarioClass scenarios;
      private LinkedScenariosClass linkedScenarios;
      private ScenarioQualifierClass scenarioQualifierLinks;
      private HurdlesClass hurdles;
      private List<HurdlesOption> hurdleOptionsList;

      public IPhdAdo phdAdo {
         get { return _phdAdo; }
         set { _phdAdo = value; }
      }

      public List<HurdlesOption> HurdleOptionsList {
         get {
            // Loading on first read runs a query, so the connection must already be open when this
            // getter is first used.
            if (hurdleOptionsList == null) { LoadOptions(); }
            return hurdleOptionsList;
         }
      }

      private static readonly xxCorpScenarioUIClass instance = new xxCorpScenarioUIClass();

      public static xxCorpScenarioUIClass CorpScenarioUIClassInstance {
         get { return instance; }
      }

      internal xxCorpScenarioUIClass() {
         // All child table objects built in CreateObjects share this one connection.
         phdAdo = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.CreatePhdSqlDal(false, "");
         lockObj = new Object();
         CreateObjects();
         updateSenarios += new UpdateScenarioLabels(UpdateScenarioLabels);
         updateQualifiers += new UpdateQualifierLabels(UpdateQualifierLabels);

         evMgr = PhdEventMgrCl.EventManager;
         evMgr.addEventListner("ScenarioLabelChanged", updateSenarios);
         evMgr.addEventListner("QualifierLabelChanged", updateQualifiers);
      } // end xxCorpScenarioUIClass()

      ~xxCorpScenarioUIClass() {
         evMgr.removeEventListener("ScenarioLabelChanged", updateSenarios);
         evMgr.removeEventListener("QualifierLabelChanged", updateQualifiers);
      }

      public phdBaseListCl<ScenarioStruc> ScenariosList {
         get { return scenarios.WorkList; }
      } // end ScenariosList

      public phdBaseListCl<CorpQualifierStruc> QualifiersList {
         get { return qualifiers.WorkList; }
      } // end QualifiersList

      public phdBaseListCl<LinkedScenarioStruc> LinkedScenariosList {
         get { return linkedScenarios.WorkList; }
      }

      public phdBaseListCl<ScenarioQualifierStruc> ScenarioQualifierLinksList {
         get { return scenarioQualifierLinks.WorkList; }
      }

      public phdBaseListCl<HurdleScenarioStruc> HurdlesList {
         get { return hurdles.WorkList; }
      }

      public void GetAll() {
         try {
            phdAdo.openConnection();
            qualifiers.getAll(); 
            scenarios.getAll(); 
            linkedScenarios.getAll(); 
            // The open reader is closed before the next table loads, because a connection cannot
            // start another command while a reader is still open on it.
            phdAdo.CloseReader();
            scenarioQualifierLinks.getAll(); 
            phdAdo.CloseReader();
            // LoadOptions leaves its reader open, and hurdles.loadHurdles is built on a connection
            // of its own.
            LoadOptions();
            hurdles.loadHurdles();
         } catch (Exception e) {
            throw new Exception("Unable to load the Scenarios and Qualifiers.",e);
         } finally {
            if (phdAdo.State != ConnectionState.Closed) {
               phdAdo.closeConnection();
            }
         }
      }

      private void LoadOptions() {
         // The list is rebuilt on every call, so a fresh load replaces the old options and never
         // appends to them.
         hurdleOptionsList = new List<HurdlesOption>();
         hurdleOptionsList.Clear();

         phdAdo.clearParameters();
         phdAdo.CmdType = CommandType.Text;
         phdAdo.CmdText =
            "select ht.HurdleTypeId, ht.OptionLabel, ht.isDefault\r\n" +
            "         from PhdDefaults.labels.HurdleTypes ht\r\n" +
            "         order by ht.HurdleTypeId"; 
         phdAdo.ExecuteReader();
         while (phdAdo.Read()) {
            HurdlesOption tmpRec = new HurdlesOption();
            tmpRec.TypeId = (HurdleTypeEnum)phdAdo.GetInt32(0);
            tmpRec.Label = phdAdo.GetString(1).Trim();
            tmpRec.IsDefault = phdAdo.GetBoolean(2);
            hurdleOptionsList.Add(tmpRec);
         }
      } // end LoadOptions()

      public void GetScenarioQualifierLinksList() {
         try {
            phdAdo.openConnection();
            scenarioQualifierLinks.getAll();
         } catch (Exception exc) {
            throw new Exception("Unable to load the ScenarioQualifierLinksList.",exc);
         } finally {
            if (phdAdo.State != ConnectionState.Closed) {
               phdAdo.closeConnection();
            }
         }
         return;
      } // end GetScenarioQualifierLinksList()

      public void SetScenarioQualifierLinksList() {
         bool singleUser = false;
         try {
            phdAdo.openConnection();
            // The database goes into single-user mode before the transaction starts. Finally ends
            // the transaction while the connection is not closed, and always returns to
            // multi-user mode once single-user mode was set.
            SetSingleUser();
            singleUser = true;
            phdAdo.BeginTransaction();
            scenarioQualifierLinks.SetAllLinks();

         } catch (Exception e) {
            phdAdo.TransactionError = true;
            throw new Exception("Unable to update ScenarioQualifierLinksList changes.",e);
         } finally {
            try {
               if (phdAdo.State != ConnectionState.Closed) {
                  phdAdo.EndTransaction();
               }
            } finally {
               if (singleUser) {
                  SetMultiUser();
               }
               if (phdAdo.State != ConnectionState.Closed) {
                  phdAdo.closeConnection();
               }
            }
         }
      } // end SetScenarioQualifierLinksList()

      private void UpdateScenarioLabels(object sender, PhdDbEventArgs<ScenarioStruc> data) {
         // this is fired when the label has changed on a record
         // so we need to check if there is an original label
         // and if not it is a new record.
         // the way this functions is to have both a current
         // label field and an original label field.
         // the original label field contains the label that is
         // currently in the database.
         // the current label field is displayed in the Ui.
         // the current label field may be the same as the 
         // label field or it may be different.
         // if it is different then we know we need to update the database.
         // if it is the same then they are the same and no need for updates.
         // once we have updated the database then we set the original field
         // equal to the current field.

         ScenarioStruc scenario = data.DbData;
         // A null or empty OriginalLabel means the record is new. Nothing links to it yet, so no
         // linked labels need renaming.
         if ((scenario.OriginalLabel == null) || (scenario.OriginalLabel == "")) {
            // label is new so set original to label value and return
            scenario.OriginalLabel = scenario.label;
            return;
         }

         scenarioQualifierLinks.UpdateScenarioLinkLabels(sender, data);

         // now update the scenarios
         for (int i = 0; i < ScenariosList.Count; i++) {
            // Labels are compared ignoring case, so a change of case alone triggers no cascade.
            if (string.Compare(ScenariosList[i].label, ScenariosList[i].OriginalLabel, true) != 0) {
               // Linked records are renamed before OriginalLabel is moved forward, because the old
               // label is the only way to find them.
               UpdateFromScenarios(ScenariosList[i].OriginalLabel, ScenariosList[i].Label);
               ScenariosList[i].OriginalLabel = ScenariosList[i].Label;
            }
         }
      } // end UpdateScenarioLabels()

      private void UpdateFromScenarios(string oldLabel, string newLabel) {
         LinkedScenarioStruc linkedScenario;
         ChildLinkedScenariosStruc lScenario;

         for (int i = 0; i < LinkedScenariosList.Count; i++) {
            linkedScenario = LinkedScenariosList[i];
            // Matching ignores case. Every match is marked Updated so the next save writes it.
            if (string.Compare(linkedScenario.Label, oldLabel, true) == 0) {
               linkedScenario.Label = newLabel;
               linkedScenario.Status = RecordStatus.Change;
            }

            for (int j = 0; j < linkedScenario.linkedScenarios.Count; j++) {
               lScenario = linkedScenario.linkedScenarios[j];
               if (string.Compare(lScenario.ScenarioLabel, oldLabel, true) == 0) {
                  lScenario.ScenarioLabel = newLabel;
                  lScenario.Status = RecordStatus.Change;
               }

               if (string.Compare(lScenario.LinkedScenarioLabel, oldLabel, true) == 0) {
                  lScenario.LinkedScenarioLabel = newLabel;
                  lScenario.Status = RecordStatus.Change;
               }
            }
         }
      } // end UpdateFromScenarios()


      private void UpdateQualifierLabels(object sender, PhdDbEventArgs<CorpQualifierStruc> data) {
         // this is fired when the label has changed on a record
         // so we need to check if there is an original label
         // and if not it is a new record.
         // the way this functions is to have both a current
         // label field and an original label field.
         // the original label field contains the label that is
         // currently in the database.
         // the current label field is displayed in the Ui.
         // the current label field may be the same as the 
         // label field or it may be different.
         // if it is different then we know we need to update the database.
         // if it is the same then they are the same and no need for updates.
         // once we have updated the database then we set the original field
         // equal to the current field.

         CorpQualifierStruc qualifier = data.DbData;
         if ((qualifier.OriginalLabel == null) || (qualifier.OriginalLabel == "")) {
            // label is new so set original to label value and return
            qualifier.OriginalLabel = qualifier.label;
            return;
         }

         scenarioQualifierLinks.UpdateLinkLabels(sender, data);

         // now update the qualifiers
         for (int i = 0; i < QualifiersList.Count; i++) {
            // Here only OriginalLabel is moved forward. The link rename has already been done by
            // UpdateLinkLabels.
            if (string.Compare(QualifiersList[i].label, QualifiersList[i].OriginalLabel, true) != 0) {
               QualifiersList[i].OriginalLabel = QualifiersList[i].Label;
            }
         }
      } // end UpdateQualifierLabels()


      private void SetSingleUser() {
         PSUMode.SetSingleUser(PRIVARA.PhdSql.CreateDal.phdSqlDalCl.GetDefaultConnStr().DataBaseLabel);
      } // end SetSingleUser()

      private void SetMultiUser() {
         PSUMode.SetMultiUser(PRIVARA.PhdSql.CreateDal.phdSqlDalCl.GetDefaultConnStr().DataBaseLabel);
      } // end SetMultiUser()


      private void CreateObjects() {
         scenarios = new ScenarioClass(phdAdo); 
         qualifiers = new CorpQualifierClass(phdAdo); 
         linkedScenarios = new LinkedScenariosClass(phdAdo); 
         scenarioQualifierLinks = new ScenarioQualifierClass(phdAdo);
         hurdles = new HurdlesClass();
      }
   }

   public class HurdlesOption {
      public HurdleTypeEnum TypeId { get; internal set; }
      public string Label { get; internal set; }
      public bool IsDefault { get; internal set; }
   }
}
