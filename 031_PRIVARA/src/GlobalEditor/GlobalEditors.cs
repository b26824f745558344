using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using PRIVARA.Common.Events;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.GlobalEditor
{
    /// <summary>
    /// The global editor: the cases picked for editing, the option groups and fields the user chose,
    /// the values each field's steps offer, and the run of every chosen field's routine over the
    /// cases. One instance is shared; the case list and the option loader are made on first use.
    /// </summary>
    public class GlobalEditors
    {
        private static GlobalEditors instance;
        private static readonly object instanceLock = new object();

        private GlbEditCaseList caseList;
        private GeLoadGroup loader;

        public phdBaseListCl<GeGroupOption> SelectedOptions { get; private set; }

        public static GlobalEditors Instance
        {
            get
            {
                lock (instanceLock)
                {
                    if (instance == null)
                    {
                        instance = new GlobalEditors();
                    }
                    return instance;
                }
            }
        }

        /// <summary>
        /// Drops the work table of the current instance, if one exists, so the next use starts with
        /// no cases and no chosen options.
        /// </summary>
        public static void Reset()
        {
            lock (instanceLock)
            {
                if (instance != null)
                {
                    instance.DropTable();
                    instance = null;
                }
            }
        }

        private GlobalEditors()
        {
            SelectedOptions = new phdBaseListCl<GeGroupOption>();
        }

        public GlbEditCaseList GeCaseListCl
        {
            get
            {
                if (caseList == null)
                {
                    caseList = new GlbEditCaseList("glbEdit.Ins_CaseList", "glbEdit.Del_CaseList", "GlbEdit.CaseListType");
                }
                return caseList;
            }
        }

        public DataTable EditorCaseList
        {
            get { return GeCaseListCl.CaseListTable; }
        }

        /// <summary>
        /// The table of the editor's cases that the routines run over.
        /// </summary>
        public string TempTableName
        {
            get { return GeCaseListCl.GblEditorTableName; }
        }

        private GeLoadGroup Loader
        {
            get
            {
                if (loader == null)
                {
                    loader = new GeLoadGroup();
                }
                return loader;
            }
        }

        public phdBaseListCl<GeGroupOption> ReadOptions()
        {
            return Loader.ReadOptions();
        }

        #region cases
        // Each add or delete reads the editor's cases again into EditorCaseList, so the views over
        // it (the editor's CaseData) show them.
        public void LoadCases(bool currSortFilterAttChanged)
        {
            GeCaseListCl.LoadCases(currSortFilterAttChanged);
        }

        public void AddCases(DataRow[] rows)
        {
            GeCaseListCl.AddCases(rows);
            GeCaseListCl.LoadCases(false);
        }

        public void AddCasesFromRptGroup(DataRow[] rows)
        {
            GeCaseListCl.AddCasesFromRptGroup(rows);
            GeCaseListCl.LoadCases(false);
        }

        public void AddCaseFromRptGroup(int reportGroupId)
        {
            GeCaseListCl.AddCaseFromRptGroup(reportGroupId);
            GeCaseListCl.LoadCases(false);
        }

        public void AddCasesFromBlind(DataRow row)
        {
            GeCaseListCl.AddCasesFromBlind(row);
            GeCaseListCl.LoadCases(false);
        }

        public void DeleteCase(DataRow row)
        {
            GeCaseListCl.DeleteCase(row);
            GeCaseListCl.LoadCases(false);
        }

        public void DeleteCases(DataRow[] rows)
        {
            GeCaseListCl.DeleteCases(rows);
            GeCaseListCl.LoadCases(false);
        }

        /// <summary>
        /// Drops the editor's case table; nothing is dropped when no case list was made.
        /// </summary>
        public void DropTable()
        {
            if (caseList != null)
            {
                caseList.GblEditorTable.DropTable();
            }
        }
        #endregion

        #region chosen options
        /// <summary>
        /// Adds a copy of the field, with its own steps and actions, under the chosen group of the
        /// same id (made on first use), so one field can be chosen more than once.
        /// </summary>
        public void AddSelectedOption(GeGroupOption group, StandardEditorOption field)
        {
            GeGroupOption selected = SelectedOptions.FirstOrDefault(g => g.GroupOptionId == group.GroupOptionId);
            if (selected == null)
            {
                selected = new GeGroupOption(group.GroupOptionId, group.Label, group.Description);
                SelectedOptions.Add(selected);
            }

            StandardEditorOption option = new StandardEditorOption();
            option.SysId = field.SysId;
            option.OptionFieldId = field.OptionFieldId;
            option.Label = field.Label;
            option.FieldAction = field.FieldAction;
            option.OptionHint = field.OptionHint;
            option.LoadAll = field.LoadAll;
            option.ActualColumn = field.ActualColumn;
            option.ProcessNamespace = field.ProcessNamespace;
            option.ProcessClass = field.ProcessClass;
            option.ProcessFunction = field.ProcessFunction;
            option.UserFieldActions = new UserFieldAction((ActionListTypeEnum)field.FieldAction, field.OptionFieldId);
            option.GeActionSteps = new List<GeActionStep>();
            Loader.ReadSteps(option);
            for (int i = 0; i < option.GeActionSteps.Count; i++)
            {
                LoadStep(option, i);
            }
            selected.FieldList.Add(option);
        }

        /// <summary>
        /// Removes the field from its chosen group, and the group once it holds no field.
        /// </summary>
        public void DeleteSelectedOption(GeGroupOption group, StandardEditorOption option)
        {
            GeGroupOption selected = SelectedOptions.FirstOrDefault(g => g.GroupOptionId == group.GroupOptionId);
            if (selected == null)
            {
                return;
            }
            selected.FieldList.RemoveAll(f => f.UniqueId == option.UniqueId);
            if (selected.FieldList.Count == 0)
            {
                SelectedOptions.Remove(selected);
            }
        }

        public void DeleteGroupOption(GeGroupOption group)
        {
            SelectedOptions.RemoveAll(g => g.GroupOptionId == group.GroupOptionId);
        }

        public void ClearSelectedOptions()
        {
            SelectedOptions.Clear();
        }
        #endregion

        #region steps
        /// <summary>
        /// Reloads the values of one step of a chosen field after the step before it changed.
        /// </summary>
        public void LoadNextStep(int groupIndex, int fieldIndex, int stepIndex, StandardEditorOption option)
        {
            LoadStep(SelectedOptions[groupIndex].FieldList[fieldIndex], stepIndex);
        }

        /// <summary>
        /// Step rules: a step that requires the previous one offers nothing until that step has a
        /// result; static text offers its text as its one value; a link date step offers one blank
        /// link date; list steps offer what their fill function (or, for operator steps without
        /// one, the case list operators) gives; every other step is an entry step with one item
        /// that takes what the user types, starting from the FillFunction text as its default. The
        /// result is cleared.
        /// </summary>
        private void LoadStep(StandardEditorOption option, int stepIndex)
        {
            GeActionStep step = option.GeActionSteps[stepIndex];
            GeStepItem previous = null;
            step.StepResult = null;
            if (step.RequiresPrevious)
            {
                previous = PreviousResult(option, stepIndex);
                if (previous == null)
                {
                    step.StepValue = new List<GeStepItem>();
                    return;
                }
            }

            switch (step.ActionStepType)
            {
                case ActionStepTypeEnum.StaticText:
                    step.StepValue = new List<GeStepItem> { new GeStepItem { ItemLabel = step.StaticText, ItemValue = step.StaticText } };
                    break;
                case ActionStepTypeEnum.LinkDate:
                    step.StepValue = new List<GeStepItem> { new GeStepItem { ItemLabel = string.Empty, ItemValue = new CorpLinkDateStruc() } };
                    break;
                case ActionStepTypeEnum.DropList:
                case ActionStepTypeEnum.NumericSpin:
                case ActionStepTypeEnum.StringOperators:
                case ActionStepTypeEnum.NumericOperators:
                    step.StepValue = Loader.FillList(step, previous);
                    break;
                default:
                    step.StepValue = new List<GeStepItem> { new GeStepItem { ItemLabel = string.Empty, ItemValue = step.FillFunction } };
                    break;
            }
        }

        /// <summary>
        /// The result of the nearest step before stepIndex that is not static text, or null.
        /// </summary>
        private static GeStepItem PreviousResult(StandardEditorOption option, int stepIndex)
        {
            for (int i = stepIndex - 1; i >= 0; i--)
            {
                if (option.GeActionSteps[i].ActionStepType != ActionStepTypeEnum.StaticText)
                {
                    return option.GeActionSteps[i].StepResult;
                }
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Runs each chosen field's routine (ProcessNamespace.ProcessClass.ProcessFunction) over the
        /// editor's cases in the order chosen. A routine that takes the whole group runs once for
        /// its group; the others run once per field. At the end "GlobalEditorComplete" is fired with
        /// the error text of a routine that failed, or an empty text.
        /// </summary>
        public void ProcessAllOptions()
        {
            string errorText = string.Empty;
            try
            {
                foreach (GeGroupOption group in SelectedOptions)
                {
                    List<MethodInfo> groupRoutines = new List<MethodInfo>();
                    foreach (StandardEditorOption option in group.FieldList)
                    {
                        Type routineClass = typeof(GlobalEditors).Assembly.GetType(option.ProcessNamespace + "." + option.ProcessClass, true, true);
                        MethodInfo routine = routineClass.GetMethod(option.ProcessFunction,
                            BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                        object target = Activator.CreateInstance(routineClass);
                        if (routine.GetParameters()[0].ParameterType == typeof(GeGroupOption))
                        {
                            if (groupRoutines.Contains(routine))
                            {
                                continue;
                            }
                            groupRoutines.Add(routine);
                            routine.Invoke(target, new object[] { group, this, null });
                        }
                        else
                        {
                            routine.Invoke(target, new object[] { option, this, null });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                errorText = (ex.InnerException ?? ex).Message;
            }
            PhdEventMgrCl.EventManager.Fire<PhdEventArgs<string>>(GlobalEditorEvents.GlobalEditComplete, PhdEventMgrCl.EventManager,
                new PhdEventArgs<string>("GlobalEdit", errorText));
        }
    }
}
