/*
 * Builds the list of tokens a formula editor offers, drawing on products, ID codes, investment
 * categories, depreciation purposes, streams, stream categories, fixed token types and fiscal
 * model items. LoadList records the formula type, clears the list, runs each Add method and then
 * sorts by DisplayLabel. Most sources add nothing unless the type is Cash. LoadListForFormula
 * refreshes only the fiscal-model groups, each of which first removes its earlier entries by
 * Group2Label, and it reads the formula type that LoadList last stored. FormulaTokenViewModel owns
 * the list, keeps one FormulaTokenCl as WorkStruct to fill it, and loads it on construction.
 * Failures in the Add methods are logged rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Tbm;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels.Classes;
using TokenTypeOf = PRIVARA.Common.TokenTypeOf;

namespace PRIVARA.ViewModels
{
    public class FormulaTokenCl : PhdBaseCl<FormulaTokenCl>
    {
        #region Members

        #region --Token Type<Pri>--

        /// <summary>
        /// Set only for ID codes and fiscal-model tokens: the cash formula's product label, the
        /// static variable's corporate label, or the pool or tranche label. Other tokens leave it
        /// unset.
        /// </summary>
        public string Description
        {
            get { return GetValue<string>(() => Description); }
            set
            {
                SetValue(() => Description, value);
                RaisePropertyChanged("Description");
            }
        }

        /// <summary>
        /// Top-level group name such as "Products", "Operators" or "Fiscal Models". It has no
        /// setter and is filled only by the object initializers in this class.
        /// </summary>
        private string _groupLabel;
        public string GroupLabel { get { return _groupLabel; } }

        /// <summary>
        /// Set only on fiscal-model tokens. The refresh methods use it to find and remove their own
        /// earlier entries before adding new ones.
        /// </summary>
        private string _group2Label;
        public string Group2Label { get { return _group2Label; } }

        /// <summary>
        /// Text shown to the user and the key used for sorting. FormulaTokenViewModel's indexer
        /// also matches tokens by this value.
        /// </summary>
        private string _displayLabel;
        public string DisplayLabel { get { return _displayLabel; } }
        
        /// <summary>
        /// Text placed in the formula. It can differ from the display text; for example, streams
        /// use the raw abbreviation and categories use a quoted label.
        /// </summary>
        private string _tokenLabel;

        private FormulaType _formulaType;

        /// <summary>
        /// Copied from the token definition's Arguments for fixed token types; it stays 0 for every
        /// other source.
        /// </summary>
        private int _arguments;
        public int Arguments { get { return _arguments; } set { _arguments = value; } }

        public string TokenLabel { get { return _tokenLabel; } }

        #endregion

        #endregion


        #region --Methods--

        #region Private Methods

        /// <summary>
        /// Reassigned by each fiscal-model Add method from the applicable models;
        /// LoadListForFormula clears it before and after the refresh.
        /// </summary>
        private List<FiscalModelsCl> ModList;
        /// <summary>
        /// Adds each token of one type under groupLabel, skipping any token whose group and token
        /// label are already present. Because of this check, types that share a group label add a
        /// given label only once. Spaces become underscores in the display text; for example, "Net
        /// Cash" shows as "Net_Cash" while the token label stays "Net Cash".
        /// </summary>
        private void AddTokensByType(SortableObservableCollection<FormulaTokenCl> pList, TokenTypeOf tokenType, string groupLabel)
        {
            if (IsDesignMode()) return;

            try
            {
                // If getByType returns something other than a List<FormulaTokensStruc>, the cast
                // throws and the catch below logs it.
                foreach (FormulaTokensStruc t in (List<FormulaTokensStruc>) FormulaTokensClass.FromulaTokensClassInstance.getByType(tokenType))
                {
                    string desc = t.Label;
                    if (!pList.Any(x => x.GroupLabel == groupLabel && x.TokenLabel == t.Label))
                        pList.Add(new FormulaTokenCl
                        {
                            _groupLabel = groupLabel,
                            _displayLabel = Regex.Replace(desc, @" ", "_"),
                            _tokenLabel = t.Label,
                            _arguments = t.Arguments
                        });
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }
        }

        /// <summary>
        /// Maps a group to its token types. For a non-Cash formula only Function, TermOp,
        /// ExpressionOp, RelationalOp and IfOp tokens are added; every other type needs
        /// FormulaType.Cash.
        /// </summary>
        private void AddTokensByGroup(SortableObservableCollection<FormulaTokenCl> pList, TokenGroupType groupType)
        {
            if (IsDesignMode()) return;

            switch (groupType)
            {
                case TokenGroupType.Interest:
                    if (_formulaType == FormulaType.Cash)
                    {
                        AddTokensByType(pList, TokenTypeOf.Interest, "Interest"); //Interest
                    }
                    break;

                case TokenGroupType.Function:
                    AddTokensByType(pList, TokenTypeOf.Function, "Functions"); //Function   

                    if (_formulaType == FormulaType.Cash)
                    {
                        AddTokensByType(pList, TokenTypeOf.CfFunction, "Functions"); //ExpenseTypeOf
                    }

                    if (_formulaType == FormulaType.Cash)
                    {
                        AddTokensByType(pList, TokenTypeOf.BalPool, "Functions"); //GLGroup
                    }
                    break;

                case TokenGroupType.MiscModifer:
                    if (_formulaType == FormulaType.Cash)
                    {
                        AddTokensByType(pList, TokenTypeOf.Modifiers, "Misc Modifiers");
                    }
                    break;

                case TokenGroupType.Investment:
                    if (_formulaType == FormulaType.Cash)
                    {
                        AddTokensByType(pList, TokenTypeOf.InvestDep, "Investments and Depreciation"); //investment                        
                    }
                    break;

                case TokenGroupType.Timing:
                    if (_formulaType == FormulaType.Cash)
                    {
                        AddTokensByType(pList, TokenTypeOf.Timing, "Timing"); //Timing
                    }
                    break;

                case TokenGroupType.Operator:
                    AddTokensByType(pList, TokenTypeOf.TermOp, "Operators"); //Arithmatic
                    AddTokensByType(pList, TokenTypeOf.ExpressionOp, "Operators"); //Logical                   
                    AddTokensByType(pList, TokenTypeOf.RelationalOp, "Operators"); //Equation
                    AddTokensByType(pList, TokenTypeOf.IfOp, "Operators"); //Conditional
                    if (_formulaType == FormulaType.Cash)
                    {
                        AddTokensByType(pList, TokenTypeOf.FactorOp, "Operators"); //Textual
                    }
                    break;
            }
        }

        /// <summary>
        /// Loads the product singleton if its list is empty and adds one token per qualifying
        /// product. Products are not deduplicated.
        /// </summary>
        private void AddProducts(SortableObservableCollection<FormulaTokenCl> pList)
        {
            if (IsDesignMode()) return;

            try
            {
                CorpProductViewModel corpProd = CorpProductViewModel.Instance;
                if (corpProd.WorkList == null || !corpProd.WorkList.Any()) corpProd.Load();
                // Excludes Cash and TestProduct types, ids of zero or below, and ids 20000 to
                // 39999 inclusive. For example, id 25000 is dropped, while 19999 and 40000 are
                // kept.
                foreach (
                    CorpProductCl row in
                        corpProd.WorkList.Where(
                            wl =>
                                wl.TypeOf != (int)Product_TypesEnum.Cash && wl.TypeOf != (int)Product_TypesEnum.TestProduct && wl.CorpProductId > 0 && (wl.CorpProductId < 20000 ||
                                                                                             wl.CorpProductId > 39999)))
                {
                    // Pseudo products are skipped here rather than in the filter above, with the
                    // same effect.
                    if (row.TypeOf == (int)Product_TypesEnum.Pseudo) continue;

                    // "/" becomes "#", then spaces become underscores for both labels; for
                    // example, "Oil/Gas Sales" becomes "Oil#Gas_Sales".
                    string desc = Regex.Replace(row.Label, @"/", "#");

                    pList.Add(new FormulaTokenCl
                    {
                        _groupLabel = "Products",
                        _displayLabel = Regex.Replace(desc, @" ", "_"),
                        _tokenLabel = Regex.Replace(desc, @" ", "_")
                    });
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }
        }

        /// <summary>
        /// Cash only, with no design-mode check. The display keeps the label unchanged, while the
        /// token swaps "/" for "#" and spaces for underscores.
        /// </summary>
        private void AddIdCodes(SortableObservableCollection<FormulaTokenCl> pList)
        {
            try
            {
                if (_formulaType != FormulaType.Cash)
                    return;

                foreach (CaseIdCodeEntryCl row in CurrentCaseCl.Instance.IdCodesList.WorkList)
                {
                    string desc = Regex.Replace(row.CorpIdCodeLabel, @"/", "#");
                    pList.Add(new FormulaTokenCl
                    {
                        _groupLabel = "ID Codes",
                        _displayLabel = row.CorpIdCodeLabel,
                        _tokenLabel = Regex.Replace(desc, @" ", "_"),
                        Description = row.CorpIdCodeLabel
                    });
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }
        }

        /// <summary>
        /// Refreshes the "Cash Formulas" entries from every model that applies to the selected
        /// model.
        /// </summary>
        private void AddCashFormulas(SortableObservableCollection<FormulaTokenCl> pList)
        {
            try
            {
                if (_formulaType != FormulaType.Cash)
                    return;

                // Walks backwards so that removing an item does not shift the indices still to be
                // visited.
                for (int i = pList.Count - 1; i >= 0; i--)
                {
                    FormulaTokenCl lpForm = pList[i];
                    if (lpForm._group2Label == "Cash Formulas")
                        pList.Remove(lpForm);
                }

                ModList = FiscalModelsClassViewModel.Instance.GetAllApplicableToSelectedModel();

                foreach (FiscalModelsCl mod in ModList)
                {
                    foreach (var svs in mod.FormulaList)
                    {
                        // Skips formulas whose product label equals that of the selected model's
                        // cash formula. When nothing is selected, ?. yields null, so only formulas
                        // with a null product label are skipped.
                        if (FiscalModelsClassViewModel.Instance.SelectedModelCashFormula?.ProductLabel == svs.ProductLabel)
                            continue;

                        // Deduplicates by display label within the group. When two models share a
                        // label, the first one found supplies the Description.
                        if (!pList.Any(x => x.Group2Label == "Cash Formulas" && x.DisplayLabel == svs.Label))
                            pList.Add(new FormulaTokenCl
                            {
                                _groupLabel = "Fiscal Models",
                                _group2Label = "Cash Formulas",
                                _displayLabel = svs.Label,
                                _tokenLabel = svs.Label,
                                Description = svs.ProductLabel
                            });
                    }
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }
        }

        /// <summary>
        /// Unlike cash formulas, pools are added only when a model cash formula is selected.
        /// Earlier pool entries are removed even when none is selected, so the group ends up empty.
        /// </summary>
        private void AddBalancePools(SortableObservableCollection<FormulaTokenCl> pList)
        {
            try
            {
                if (_formulaType != FormulaType.Cash) return;

                for (int i = pList.Count - 1; i >= 0; i--)
                {
                    FormulaTokenCl lpForm = pList[i];
                    if (lpForm._group2Label == "Balance Pools") pList.Remove(lpForm);
                }

                // The inner catch logs failures while reading pools, so they are not passed on to
                // the outer handler.
                try
                {
                    //Balance Pools & Tranches
                    if (!(_formulaType == FormulaType.Cash && (FiscalModelsClassViewModel.Instance.SelectedModelCashFormula != null)))
                    {
                        return;
                    }
                    ModList = FiscalModelsClassViewModel.Instance.GetAllApplicableToSelectedModel();
                    foreach (FiscalModelsCl mod in ModList)
                    {
                        foreach (var svs in mod.PoolList)
                        {
                            if (!pList.Any(x => x.Group2Label == "Balance Pools" && x.DisplayLabel == svs.Label))
                                pList.Add(new FormulaTokenCl
                                {
                                    _groupLabel = "Fiscal Models",
                                    _group2Label = "Balance Pools",
                                    _displayLabel = svs.Label,
                                    _tokenLabel = svs.Label,
                                    Description = svs.Label
                                });
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogCl.Instance.GuiLogError(ex);
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }
        }

        /// <summary>
        /// Refreshes "Static Variables" from all applicable models. Description reads
        /// CorpStaticVariable.Label, so a null CorpStaticVariable throws, is logged, and stops the
        /// remaining additions.
        /// </summary>
        private void AddStatic(SortableObservableCollection<FormulaTokenCl> pList)
        {
            try
            {
                if (_formulaType != FormulaType.Cash)
                    return;

                for (int i = pList.Count - 1; i >= 0; i--)
                {
                    FormulaTokenCl lpForm = pList[i];
                    if (lpForm._group2Label == "Static Variables")
                        pList.Remove(lpForm);
                }

                ModList = FiscalModelsClassViewModel.Instance.GetAllApplicableToSelectedModel();
                foreach (FiscalModelsCl mod in ModList)
                {
                    foreach (var svs in mod.StaticVariableList)
                    {
                        if (!pList.Any(x => x.Group2Label == "Static Variables" && x.DisplayLabel == svs.Label))
                            pList.Add(new FormulaTokenCl
                            {
                                _groupLabel = "Fiscal Models",
                                _group2Label = "Static Variables",
                                _displayLabel = svs.Label,
                                _tokenLabel = svs.Label,
                                Description = svs.CorpStaticVariable.Label
                            });
                    }
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }
        }

        /// <summary>
        /// Follows the same steps as AddBalancePools for tranches: it removes old entries, requires
        /// a selected model cash formula, and deduplicates by display label.
        /// </summary>
        private void AddTranches(SortableObservableCollection<FormulaTokenCl> pList)
        {
            try
            {
                if (_formulaType != FormulaType.Cash) return;

                for (int i = pList.Count - 1; i >= 0; i--)
                {
                    FormulaTokenCl lpForm = pList[i];
                    if (lpForm._group2Label == "Tranches") pList.Remove(lpForm);
                }
                try
                {
                    //Balance Pools & Tranches
                    if (!(_formulaType == FormulaType.Cash && FiscalModelsClassViewModel.Instance.SelectedModelCashFormula != null))
                    {
                        return;
                    }
                    ModList = FiscalModelsClassViewModel.Instance.GetAllApplicableToSelectedModel();
                    foreach (FiscalModelsCl mod in ModList)
                    {
                        foreach (var svs in mod.TrancheList)
                        {
                            if (!pList.Any(x => x.Group2Label == "Tranches" && x.DisplayLabel == svs.Label))
                                pList.Add(new FormulaTokenCl
                                {
                                    _groupLabel = "Fiscal Models",
                                    _group2Label = "Tranches",
                                    _displayLabel = svs.Label,
                                    _tokenLabel = svs.Label,
                                    Description = svs.Label
                                });
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogCl.Instance.GuiLogError(ex);
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }
        }

        /// <summary>
        /// Clears and reloads the shared stream singleton's WorkList, so other users of that
        /// instance see the reloaded data.
        /// </summary>
        private void AddStreams(SortableObservableCollection<FormulaTokenCl> pList)
        {
            if (IsDesignMode() || _formulaType != FormulaType.Cash) return;

            try
            {
                CorpStreamViewModel st = CorpStreamViewModel.Instance;
                st.WorkList.Clear();
                st.Load();
                foreach (CorpStreamCl row in st.WorkList)
                {
                    // For example, label "Gas/Oil" with abbreviation "G O" displays as "Gas#Oil
                    // (G_O)", while the token stays the unchanged "G O".
                    string desc = Regex.Replace(row.Label, @"/", "#") + " (" + Regex.Replace(row.Abbr, @" ", "_") + ")";
                    pList.Add(new FormulaTokenCl
                    {
                        _groupLabel = "Streams",
                        _displayLabel = desc,
                        _tokenLabel = row.Abbr
                    });
                }

            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }
        }

        private void AddStreamCat(SortableObservableCollection<FormulaTokenCl> pList)
        {
            if (IsDesignMode() || _formulaType != FormulaType.Cash) return;

            try
            {
                // Clears the category singleton before getAll, so the categories are read again
                // rather than served from whatever it already held.
                CorpStreamCategoryClass.CorpStreamCategoryClassInstance.Clear();
                foreach (CorpStreamCategoryStruc row in (List<CorpStreamCategoryStruc>)CorpStreamCategoryClass.CorpStreamCategoryClassInstance.getAll())
                {
                    // The display uses the untrimmed abbreviation, while the token uses the
                    // trimmed one.
                    string desc = Regex.Replace(row.DisplayLabel, @"/", "#") + " (" + row.Abbr + ")";
                    pList.Add(new FormulaTokenCl
                    {
                        _groupLabel = "Stream Category",
                        _displayLabel = desc,
                        _tokenLabel = row.Abbr.Trim()
                    });
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }
        }

        private void AddInvCat(SortableObservableCollection<FormulaTokenCl> pList)
        {
            if (IsDesignMode() || _formulaType != FormulaType.Cash) return;
          
            try
            {
                // The token is the trimmed label in double quotes; for example, "Land/Buildings "
                // gives the token "\"Land/Buildings\"" and the display "Land#Buildings ".
                foreach (CorpInvestmentCatStruc row in (List<CorpInvestmentCatStruc>) CorpInvestmentCatClass.CorpInvestmentCatClassInstance.getAll())
                {//Investment Category
                    string desc = Regex.Replace(row.Label, @"/", "#");
                    pList.Add(new FormulaTokenCl
                    {
                        _groupLabel = "Investment Category",
                        _displayLabel = desc,
                        _tokenLabel = "\"" + row.Label.Trim() + "\""
                    });
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }
        }

        private void AddDepPurp(SortableObservableCollection<FormulaTokenCl> pList)
        {
            if (IsDesignMode() || _formulaType != FormulaType.Cash) return;
        
            try
            {
                // A new instance is filled on every call. The tokens are built from each entry's
                // Value.
                DeprPurposeClass deppurp = new DeprPurposeClass();                
                deppurp.getAll();
                foreach (var row in deppurp.Purposes)
                {//Depreciation Purpose
                    string desc = Regex.Replace(row.Value.Label, @"/", "#");
                    pList.Add(new FormulaTokenCl
                    {
                        _groupLabel = "Depreciation Purposes",
                        _displayLabel = desc.Trim(),
                        _tokenLabel = "\"" + row.Value.Label.Trim() + "\""
                    });
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }
        }

        #endregion


        #region Public Methods

        /// <summary>
        /// Public entry that refreshes only the fiscal-model groups; the formula type defaults to
        /// Cash.
        /// </summary>
        public void LoadFiscalModelTokens(SortableObservableCollection<FormulaTokenCl> pList,
            FormulaType pFormulaType = FormulaType.Cash)
        {
            LoadListForFormula(pList, pFormulaType);
        }

        /// <summary>
        /// The Add methods fetch the applicable models again themselves, and the result is not
        /// sorted. New fiscal-model tokens are therefore appended after the sorted tokens, and the
        /// Cash checks use the type stored by the last LoadList call.
        /// </summary>
        internal void LoadListForFormula(SortableObservableCollection<FormulaTokenCl> pList, FormulaType pFormulaType)
        {
            ModList?.Clear();
            ModList = FiscalModelsClassViewModel.Instance.GetAllApplicableToSelectedModel();
            AddCashFormulas(pList);
            AddStatic(pList);
            AddBalancePools(pList);
            AddTranches(pList);

            ModList?.Clear();
        }

        /// <summary>
        /// IncrementLoading and DecrementLoading are paired through finally, so the loading count
        /// is restored even after an exception.
        /// </summary>
        internal void LoadList(SortableObservableCollection<FormulaTokenCl> pList, FormulaType pFormulaType)
        {
            IncrementLoading();
            // Stored before any Add method runs, because every Cash check reads this field.
            _formulaType = pFormulaType;

            try
            {
                // Clearing also removes fiscal-model tokens, which come back only through
                // LoadFiscalModelTokens.
                pList.Clear();
                
                AddProducts(pList);
               
                AddIdCodes(pList);
                
                AddInvCat(pList);
                AddDepPurp(pList);

                
                AddStreams(pList);
                AddStreamCat(pList);
                AddTokensByGroup(pList, TokenGroupType.Function);
                AddTokensByGroup(pList, TokenGroupType.MiscModifer);
                AddTokensByGroup(pList, TokenGroupType.Investment);

                AddTokensByGroup(pList, TokenGroupType.Interest);
                AddTokensByGroup(pList, TokenGroupType.Timing);
                AddTokensByGroup(pList, TokenGroupType.Operator);


                // Sorts once, after all sources are added, so each group's entries are mixed with
                // the others in alphabetical order of display label.
                pList.Sort(s => s.DisplayLabel);
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }
            finally
            {
                DecrementLoading();
            }
        }

        #endregion

        #endregion

    }

    /// <summary>
    /// Exposes the token list to the view. The list is filled by the FormulaTokenCl held as
    /// WorkStruct, for the formula type fixed at construction.
    /// </summary>
    public class FormulaTokenViewModel : PhdBaseViewModel<FormulaTokenCl>
    {

        #region --Construct---

        private readonly FormulaType _formulaType;
        /// <summary>
        /// Loads the full token list right away, which also stores the formula type in WorkStruct
        /// before any fiscal-model refresh.
        /// </summary>
        public FormulaTokenViewModel(FormulaType pFormulaType)
        {
            ViewModelName = "FormulaTokens";
            _formulaType = pFormulaType;
            _workList = new SortableObservableCollection<FormulaTokenCl>();
            FormulaTokenCl workStruct = new FormulaTokenCl();
            WorkStruct = workStruct;
            workStruct.LoadList(_workList, _formulaType);
        }
        /// <summary>
        /// Adds the fiscal-model tokens to the list that the constructor already loaded.
        /// </summary>
        public void LoadFiscalModelTokens()
        {
            WorkStruct.LoadFiscalModelTokens(_workList, _formulaType);
        }

        #endregion

        public FormulaType FormulaType { get { return _formulaType; } }

        /// <summary>
        /// A full reload clears the list, which discards any fiscal-model tokens added earlier.
        /// </summary>
        public override void Load()
        {
            WorkStruct.LoadList(_workList, _formulaType);
        }

        /// <summary>
        /// Matches by DisplayLabel. The getter returns the first match, or a new empty token rather
        /// than null when nothing matches.
        /// </summary>
        public override FormulaTokenCl this[FormulaTokenCl index]
        {
            get
            {
                FormulaTokenCl rtnToken = new FormulaTokenCl();
                foreach (FormulaTokenCl t in _workList.Where(t => t.DisplayLabel == index.DisplayLabel))
                {
                    rtnToken = t;
                    break;
                }
                return rtnToken;
            }
            set
            {
                // With no match, FirstOrDefault gives null and IndexOf returns -1, so the setter
                // does nothing.
                var pos = _workList.IndexOf(_workList.FirstOrDefault(t => t.DisplayLabel == index.DisplayLabel));
                if (pos >= 0) _workList[pos] = value;
            }
        }

    }


}
