using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Tables;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Import of "canned" files: text files of a known layout, each described by a rule set
    /// (extension and signature) in the database. Detection is done here; the loading of a
    /// recognised file belongs to the canned import engine, which is not part of this build.
    /// </summary>
    public class ImportCanned
    {
        private RuleSetStruc _ruleSet;
        private readonly Dictionary<ImportDataTypeEnum, ImportOptionEnum> _impOptions = new Dictionary<ImportDataTypeEnum, ImportOptionEnum>();
        private int _projectId, _scenarioId, _conventionId, _idCodeId;
        private bool _addFound, _autoFit;
        private AutofitOptionsStruct _autofitOptions;

        /// <summary>
        /// Set from the UI to stop an import that is running.
        /// </summary>
        public bool CancelImp { get; set; }

        /// <summary>
        /// True when a rule set recognises the file: same extension, and its signature (if any)
        /// found in the file's first line. The rule set found is kept for CannedRuleType.
        /// </summary>
        public bool CanLoadImportFile(string fileName)
        {
            _ruleSet = null;
            if (string.IsNullOrWhiteSpace(fileName) || !File.Exists(fileName))
                return false;

            var ext = Path.GetExtension(fileName).TrimStart('.');
            string firstLine;
            using (var reader = new StreamReader(fileName))
            {
                firstLine = reader.ReadLine() ?? string.Empty;
            }

            _ruleSet = RuleSetClass.RuleSetClassInstance.getAll()
                .FirstOrDefault(r => string.Equals((r.Extension ?? string.Empty).Trim().TrimStart('.'), ext, StringComparison.OrdinalIgnoreCase) &&
                                     (string.IsNullOrWhiteSpace(r.Signature) || firstLine.Contains(r.Signature.Trim())));
            return _ruleSet != null;
        }

        /// <summary>
        /// Label of the rule set that recognised the last file checked, empty when none did.
        /// </summary>
        public string CannedRuleType()
        {
            return _ruleSet?.Label ?? string.Empty;
        }

        public void SetupForCanned(int projectId, int scenarioId, int conventionId, int idCodeId, bool addFound, bool autoFit, AutofitOptionsStruct autofitOptions)
        {
            _projectId = projectId;
            _scenarioId = scenarioId;
            _conventionId = conventionId;
            _idCodeId = idCodeId;
            _addFound = addFound;
            _autoFit = autoFit;
            _autofitOptions = autofitOptions;
            _impOptions.Clear();
            CancelImp = false;
        }

        public void AddImpOption(ImportDataTypeEnum importDataType, ImportOptionEnum importOption)
        {
            _impOptions[importDataType] = importOption;
        }

        /// <summary>
        /// Stand-in for the canned import engine: logs that the file was not loaded and returns false.
        /// </summary>
        public bool LoadImportFile(int projectId, int scenarioId, int unitsId, int idCodeId, bool addFound, bool autoFit)
        {
            if (CancelImp || _ruleSet == null)
                return false;

            LogCl.Instance.LogMsg(LogSubsysEnum.Conversion, LogLevelEnum.Debug, 0, 0, "ImportCanned.LoadImportFile",
                                  new StackFrame(0, true).GetFileLineNumber(),
                                  _ruleSet.Label + " file not loaded: the canned import engine is not available.");
            return false;
        }
    }
}
