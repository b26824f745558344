/*
 * Two mutable value types, each linking a corp static variable id to a model deck and to either a
 * case scenario or a case projection qualifier, with a record status and a next-inserted id. Each
 * Clear sets the ids to -1, the inserted id to 0 and the status to Clean. A default-constructed
 * value instead has every id at zero, so the -1 values appear only after Clear runs.
 */
namespace PRIVARA.PhdSql.Tables
{
      /// <summary>
      /// Being a struct, it is copied on assignment and when read from a list indexer or property,
      /// so calling Clear or a setter on such a copy leaves the stored value unchanged.
      /// </summary>
      public struct MM_CaseStatVarStruc
      {
            private int corpStaticVariableId;
            public int CorpStaticVariableId
            {
                  get { return corpStaticVariableId; }
                  set { corpStaticVariableId = value; }
            }

            private int caseScenarioId;
            public int CaseScenarioId
            {
                  get { return caseScenarioId; }
                  set { caseScenarioId = value; }
            }

            private int modelDeckId;
            public int ModelDeckId
            {
                  get { return modelDeckId; }
                  set { modelDeckId = value; }
            }

            private Common.RecordStatus status;
            public Common.RecordStatus Status
            {
                  get { return status; }
                  set { status = value; }
            }

            private int nextInsertedId;
            public int NextInsertedId
            {
                  get { return nextInsertedId; }
                  set { nextInsertedId = value; }
            }

            /// <summary>
            /// Assigns through the properties; on a struct this changes only the variable Clear was
            /// called on.
            /// </summary>
            public void Clear()
            {
                  CorpStaticVariableId = -1;
                  CaseScenarioId = -1;
                  ModelDeckId = -1;
                  NextInsertedId = 0;
                  Status = PRIVARA.Common.RecordStatus.Clean;
            }
      }

      /// <summary>
      /// Same layout and Clear as MM_CaseStatVarStruc, with a case projection qualifier id in place
      /// of the case scenario id.
      /// </summary>
      public struct MM_CorpStatVarCaseProjQualiferStruc
      {
            private int corpStaticVariableId;
            public int CorpStaticVariableId
            {
                  get { return corpStaticVariableId; }
                  set { corpStaticVariableId = value; }
            }

            private int caseProjectionQualifierId;
            public int CaseProjectionQualifierId
            {
                  get { return caseProjectionQualifierId; }
                  set { caseProjectionQualifierId = value; }
            }

            private int modelDeckId;
            public int ModelDeckId
            {
                  get { return modelDeckId; }
                  set { modelDeckId = value; }
            }

            private Common.RecordStatus status;
            public Common.RecordStatus Status
            {
                  get { return status; }
                  set { status = value; }
            }

            private int nextInsertedId;
            public int NextInsertedId
            {
                  get { return nextInsertedId; }
                  set { nextInsertedId = value; }
            }

            public void Clear()
            {
                  CorpStaticVariableId = -1;
                  CaseProjectionQualifierId = -1;
                  ModelDeckId = -1;
                  NextInsertedId = 0;
                  Status = PRIVARA.Common.RecordStatus.Clean;
            }
      }
}
