using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhaseConfig.Matching;

namespace PRIVARA.PhaseConfig.Matching
{
    /// <summary>
    /// Provides matching algorithms that will match phase configurations from one database
    /// to another
    /// </summary>
    public class PhaseConfigMatching
    {
        #region fields & types

        ModelPhaseConfigurationClass _sourceDal;
        ModelPhaseConfigurationClass _targetDal;
        bool nonmerge = false;

        // The label that identifies the source DAL object withing the
        // CreateDal assembly instances dictionary
        const string _sourceDalLabel = "sourcePhd";

        // The name of the table column that will hold the mappings that are found,
        // since we're doing everything in a batch, this is the easiest way to record the matches...
        const string _srcPhaseConfigIdCol = "SourceId";
        const string _trgPhaseConfigIdCol = "TargetId";
        string _tempTableName;              // Name of the temporary table that will hold our mappings
        string _prodTempTableName;          // Name of the temporary table that holds our product mapping info
        string _prodIdSrc;                  // The name of the column where the source product ids live in the product mapping temp table
        string _prodIdTrg;                  // The name of the column where the target product ids live in the product mapping temp table

        IPhdAdo _sourceAdo;
        Dictionary<int, int> _prodIdsDict;  // A dictionary of source product ids and the matching target product id from the mapped system

        #endregion

        /// <summary>
        /// Creates a new <see cref="PhaseConfigMatching"/> instance
        /// </summary>
        public PhaseConfigMatching()
        {
            // This constructor leaves _sourceDal and the temp table names unset, so source reads,
            // source saves and the mapping methods need the other constructor.
            _targetDal = ModelPhaseConfigurationClass.ModelPhaseConfigurationClassInstance;
            _prodIdsDict = new Dictionary<int, int>();
        }

        /// <summary>
        /// Creates a new <see cref="PhaseConfigMatching"/> instance, specifying options, mostly which temp tables
        /// we'll use for match results, and how we'll look up product mappings
        /// </summary>
        /// <param name="srcConnString">the connection string for the source database</param>
        /// <param name="tempTableName">the name of the temporary table that will hold our mapping results</param>
        /// <param name="prodTempTableName">the name of the temporary table that will have the product mapping information</param>
        /// <param name="prodIdSrc">The column name in the product mapping table that will have the source product id</param>
        /// <param name="prodIdTrg">The column name in the product mapping table that will have the corresponding target product id</param>
        public PhaseConfigMatching(PhdSqlConnStrCl srcConnString, string tempTableName, string prodTempTableName, string prodIdSrc, string prodIdTrg)
        {
            // The source DAL has to be registered under _sourceDalLabel before
            // ModelPhaseConfigurationClassNewInstance asks for that label.
            _sourceAdo = phdSqlDalCl.CreatePhdSqlDal(_sourceDalLabel, srcConnString);
            _sourceDal = ModelPhaseConfigurationClass.ModelPhaseConfigurationClassNewInstance(_sourceDalLabel);
            _targetDal = ModelPhaseConfigurationClass.ModelPhaseConfigurationClassInstance;
            _tempTableName = tempTableName;
            _prodTempTableName = prodTempTableName;
            _prodIdSrc = prodIdSrc;
            _prodIdTrg = prodIdTrg;

            // The product id map is read once, at construction. Rows added to the product temp
            // table later are not seen by the formula rewrite.
            _prodIdsDict = PhaseConfigMathingDataCl.GetProdMappingTable(_targetDal.PhdAdoClass, _prodTempTableName, _prodIdSrc, _prodIdTrg);
        }

        #region Edge and End Node Database access functions


        /// <summary>
        /// Retrieves the <see cref="IPhaseConfigModel"/> from the target database that
        /// has the given id number
        /// </summary>
        /// <param name="phaseConfigId">the target phase configuration id</param>
        /// <returns>a <see cref="IPhaseConfigModel"/></returns>
        public IPhaseConfigModel TargetGetById(int phaseConfigId)
        {
            ModelPhaseConfigurationStruc _retVal = new ModelPhaseConfigurationStruc() { ModelPhaseConfigurationId = phaseConfigId };
            _retVal = _targetDal.getByPk(_retVal).FirstOrDefault();
            return (PhaseConfigModel)_retVal;
        }

        /// <summary>
        /// Retrieves the complete <see cref="IList{IPhaseConfigModel}"/> from the target database
        /// (e.g. all records in [ModelPhaseConfiguration])
        /// </summary>
        /// <returns>a <see cref="IList{IPhaseConfigModel}"/></returns>
        public IList<IPhaseConfigModel> TargetGetAll(int maxph = int.MaxValue - 1)
        {
            // With the default bound, only ids up to int.MaxValue - 2 are returned.
            return _targetDal.getAll().Where(s => s.ModelPhaseConfigurationId < maxph).Select(s => (IPhaseConfigModel)(PhaseConfigModel)s).ToList();
        }

        /// <summary>
        /// Save the given <see cref="PhaseConfigModel"/> to the target database
        /// </summary>
        /// <param name="config">the <see cref="PhaseConfigModel"/> to save</param>
        /// <returns>the <see cref="PhaseConfigModel"/> that was saved</returns>
        public PhaseConfigModel TargetSave(PhaseConfigModel config)
        {
            // The explicit conversion gives setById the DAL structure. The saved result is
            // converted back so callers get the stored id.
            ModelPhaseConfigurationStruc _save = (ModelPhaseConfigurationStruc)config;
            var _retVal = _targetDal.setById(_save);
            return (PhaseConfigModel)_retVal;
        }

        /// <summary>
        /// Retrieves the <see cref="IPhaseConfigModel"/> from the source database that
        /// has the given id number
        /// </summary>
        /// <param name="phaseConfigId">the source phase configuration id</param>
        /// <returns>a <see cref="IPhaseConfigModel"/></returns>
        public IPhaseConfigModel SourceGetById(int phaseConfigId)
        {
            ModelPhaseConfigurationStruc _retVal = new ModelPhaseConfigurationStruc() { ModelPhaseConfigurationId = phaseConfigId };
            _retVal = _sourceDal.getByPk(_retVal).FirstOrDefault();
            return (PhaseConfigModel)_retVal;
        }

        /// <summary>
        /// Retrieves the phase config with the given id from the target database
        /// </summary>
        /// <returns></returns>
        public IList<IPhaseConfigModel> SourceGetOne(int maxph)
        {
            return _targetDal.getAll().Where(s => s.ModelPhaseConfigurationId == maxph).Select(s => (IPhaseConfigModel)(PhaseConfigModel)s).ToList();
        }

        /// <summary>
        /// Retrieves the complete <see cref="IList{IPhaseConfigModel}"/> from the source database
        /// (e.g. all records in [ModelPhaseConfiguration])
        /// </summary>
        /// <returns>a <see cref="IList{IPhaseConfigModel}"/></returns>
        public IList<IPhaseConfigModel> SourceGetAll()
        {
            return _sourceDal.getAll().Select(s => (IPhaseConfigModel)(PhaseConfigModel)s).ToList();
        }

        /// <summary>
        /// Save the given <see cref="PhaseConfigModel"/> to the source database
        /// </summary>
        /// <param name="config">the <see cref="PhaseConfigModel"/> to save</param>
        /// <returns>the <see cref="PhaseConfigModel"/> that was saved</returns>
        public PhaseConfigModel SourceSave(PhaseConfigModel config)
        {
            ModelPhaseConfigurationStruc _save = (ModelPhaseConfigurationStruc)config;
            var _retVal = _sourceDal.setById(_save);
            return (PhaseConfigModel)_retVal;
        }

        #endregion
        /// <summary>
        /// Iterates over the source database and compares all phase configurations against the target database, 
        /// attempting to find a perfect match for each. If a configuration has existing phase configuration information
        /// in the target database, we create the necessary INSERT statements to create mapping entries in a temp table
        /// so that the PHA's that reference those mappings can be updated to reference the matching phase config instead
        /// of the configuration that will ultimately be deleted eventually. When matches are not found, PHA and yield
        /// records are inserted into the target database, and the appropriate mappings are created in the temp table.
        /// </summary>
        public void ExecutePhaseConfigMatch()
        {
            nonmerge = false;
            // Temp mapping table
            // The temp table referred to by _tempTableName, and containing the columns defined by _srcPhaseConfigIdCol and _trgPhaseConfigIdCol
            PhaseConfigMathingDataCl.Create_Drop_TempTable(_targetDal.PhdAdoClass, _tempTableName, _srcPhaseConfigIdCol, _trgPhaseConfigIdCol);

            // Do our thang.

            IList<IPhaseConfigModel> _sourceConfigs = SourceGetAll();
            // The target list is loaded once here and reloaded only after a SubSet or None case
            // writes to the target.
            IList<IPhaseConfigModel> _targetConfigs = TargetGetAll();

            foreach (var sc in _sourceConfigs)
            {
                int _targetPhaseConfigId;
                IPhaseConfigModel _bestMatchPhaseConfig;
                // bestMatchPhaseConfig is null whenever the result is None.
                PhaseConfigEquality _bestMatch = FindBestMatch(sc, _targetConfigs, out _bestMatchPhaseConfig);

                switch (_bestMatch)
                {
                    case PhaseConfigEquality.Exact:
                        // update the source phacodeid to use target.
                        PhaseConfigMathingDataCl.InsertMappingRow(_targetDal.PhdAdoClass, _tempTableName, _srcPhaseConfigIdCol, _trgPhaseConfigIdCol, sc.ModelPhaseConfigurationId, _bestMatchPhaseConfig.ModelPhaseConfigurationId);
                        break;

                    case PhaseConfigEquality.SuperSet:
                        // This is an easier Exact match, source and msm and src configs match, but msm config has more products
                        // we update the source phacodeid to use target.
                        PhaseConfigMathingDataCl.InsertMappingRow(_targetDal.PhdAdoClass, _tempTableName, _srcPhaseConfigIdCol, _trgPhaseConfigIdCol, sc.ModelPhaseConfigurationId, _bestMatchPhaseConfig.ModelPhaseConfigurationId);
                        break;

                    case PhaseConfigEquality.SubSet:
                        // Source config has more products, so we add the missing 
                        // ones to the msm config and set the status to Modified.
                        InsertMissingProducts(sc, _bestMatchPhaseConfig);
                        // The record is marked Modified before saving so that setById treats it as
                        // an update of the existing target row.
                        _bestMatchPhaseConfig.Status = RecordStatus.Change;
                        _bestMatchPhaseConfig = TargetSave(_bestMatchPhaseConfig as PhaseConfigModel);
                        PhaseConfigMathingDataCl.InsertMappingRow(_targetDal.PhdAdoClass, _tempTableName, _srcPhaseConfigIdCol, _trgPhaseConfigIdCol, sc.ModelPhaseConfigurationId, _bestMatchPhaseConfig.ModelPhaseConfigurationId);

                        // We need to call this again, because if we modified a pre-existing config we need to use the mdofied one!
                        _targetConfigs = TargetGetAll();
                        break;

                    case PhaseConfigEquality.None:
                        // create a new phase configuration. Call TargetSave() to insert it into the target, we need to set the status to inserted, and make sure
                        // we update the list of target phase configurations so that subsequent searches can match against it...
                        _targetPhaseConfigId = InsertNewPhaseConfiguration(sc, _targetConfigs);
                        PhaseConfigMathingDataCl.InsertMappingRow(_targetDal.PhdAdoClass, _tempTableName, _srcPhaseConfigIdCol, _trgPhaseConfigIdCol, sc.ModelPhaseConfigurationId, _targetPhaseConfigId);

                        // We need to call this again, because we will have inserted a pre-existing phase config!
                        _targetConfigs = TargetGetAll();
                        break;

                    default:
                        break;
                }

            }

        }

        /// <summary>
        /// Compares the phase configuration with the given id against the target phase configurations
        /// with lower ids, attempting to find a match for it.
        /// </summary>       
        public int ExecutePhaseConfigMatchSingle(int maxph)
        {

            int _targetPhaseConfigId = 0;
            nonmerge = true;
            // Do our thang.
            IList<IPhaseConfigModel> _sourceConfigs = SourceGetOne(maxph);
            // TargetGetAll(maxph) keeps only ids strictly below maxph, so the configuration being
            // matched is never its own candidate.
            IList<IPhaseConfigModel> _targetConfigs = TargetGetAll(maxph);

            foreach (var sc in _sourceConfigs)
            {
                IPhaseConfigModel _bestMatchPhaseConfig;
                PhaseConfigEquality _bestMatch = FindBestMatch(sc, _targetConfigs, out _bestMatchPhaseConfig);

                switch (_bestMatch)
                {
                    case PhaseConfigEquality.Exact:
                        _targetPhaseConfigId = _bestMatchPhaseConfig.ModelPhaseConfigurationId;
                        break;

                    case PhaseConfigEquality.SuperSet:
                        // This is an easier Exact match, source and msm and src configs match, but msm config has more products
                        // we update the source phacodeid to use target.
                        _targetPhaseConfigId = _bestMatchPhaseConfig.ModelPhaseConfigurationId;

                        break;

                    case PhaseConfigEquality.SubSet:
                        // Source config has more products, so we add the missing 
                        // ones to the msm config and set the status to Modified.

                        _targetPhaseConfigId = _bestMatchPhaseConfig.ModelPhaseConfigurationId;

                        // The id is taken before the save. In nonmerge mode the added products
                        // keep their source CorpProductId.
                        InsertMissingProducts(sc, _bestMatchPhaseConfig);
                        _bestMatchPhaseConfig.Status = RecordStatus.Change;
                        _bestMatchPhaseConfig = TargetSave(_bestMatchPhaseConfig as PhaseConfigModel);
                        break;

                    case PhaseConfigEquality.None:
                        break;

                    default:
                        break;
                }

            }

            // 0 is returned when no target matched, because the None case writes nothing and
            // leaves this value unchanged.
            return _targetPhaseConfigId;
        }

        /// <summary>
        /// Compares the given source and target <see cref="PhaseConfigModel"/>
        /// </summary>
        /// <param name="sourceInstance">source instance to compare</param>
        /// <param name="targetInstance">target instance to compare</param>
        /// <param name="compareOn">the comparison operator</param>
        /// <returns></returns>
        public PhaseConfigEquality Compare(PhaseConfigModel sourceInstance, PhaseConfigModel targetInstance, PhaseConfigCompareOn compareOn = PhaseConfigCompareOn.HashOnly)
        {
            // A little bit of sanity check in case we get nulls...
            if (ReferenceEquals(sourceInstance, null) || ReferenceEquals(targetInstance, null))
                return PhaseConfigEquality.None;

            // See if we have what amounts to in-memory objects..
            if (sourceInstance == targetInstance)
                return PhaseConfigEquality.Exact;

            // Both configurations need at least one product and the same MajorPhaseId and
            // PhaseAttribute. Otherwise the result is None, and Sha256Hash plays no part in the
            // comparison.
            if (sourceInstance.Products != null && sourceInstance.Products.Count() > 0 &&
                targetInstance.Products != null && targetInstance.Products.Count() > 0 &&
                sourceInstance.MajorPhaseId == targetInstance.MajorPhaseId &&
                sourceInstance.PhaseAttribute == targetInstance.PhaseAttribute )
            {
                if (compareOn == PhaseConfigCompareOn.HashAndSuperSet ||
                    compareOn == PhaseConfigCompareOn.All)
                {
                    // Contains uses the product equality, so identical product sets also come back
                    // as SuperSet. Exact is only reached through the == check above.
                    if (sourceInstance.Products.All(p => targetInstance.Products.Contains(p)))
                        return PhaseConfigEquality.SuperSet;
                }

                if (compareOn == PhaseConfigCompareOn.HashAndSubSet ||
                    compareOn == PhaseConfigCompareOn.All)
                {

                    // SubSet means that all the source products exist in the target (sounds like superset, but it's
                    // hard to remember which instance is the source, and which is the target...
                    if (sourceInstance.Products.Any(p => targetInstance.Products.Contains(p)))
                    {
                        // The "missing" products are the ones that are in the source but not the ttarget, and they've
                        // got to map back to something real in the target!
                        bool _hasMissing = false;

                        var _missingProds = GetMissingProducts(sourceInstance, targetInstance);
                        foreach (var mp in _missingProds)
                        {
                            // Need to get the matching id for missing product.
                            var _trgProdId = PhaseConfigMathingDataCl.GetMatchingId(_targetDal.PhdAdoClass, _prodTempTableName, _prodIdSrc, _prodIdTrg, mp.CorpProductId);
                            // _hasMissing is overwritten for each missing product, and the loop
                            // stops at the first one whose mapped target id is already among the
                            // target's products. SubSet is returned only when no missing product
                            // maps onto an existing target product.
                            _hasMissing = targetInstance.Products.FirstOrDefault(tp => tp.CorpProductId == _trgProdId) != null;
                            if (_hasMissing)
                                break;
                        }

                        if (!_hasMissing)
                            return PhaseConfigEquality.SubSet;
                    }
                }
            }

            return PhaseConfigEquality.None;
        }

        /// <summary>
        /// Compares the given source and target <see cref="PhaseConfigModel"/>
        /// </summary>
        /// <param name="sourceInstance">source instance to compare</param>
        /// <param name="targetInstance">target instance to compare</param>
        /// <param name="compareOn">the comparison operator</param>
        /// <returns></returns>
        public PhaseConfigEquality CompareSingle(PhaseConfigModel sourceInstance, PhaseConfigModel targetInstance, PhaseConfigCompareOn compareOn = PhaseConfigCompareOn.HashOnly)
        {
            // A little bit of sanity check in case we get nulls...
            if (ReferenceEquals(sourceInstance, null) || ReferenceEquals(targetInstance, null))
                return PhaseConfigEquality.None;

            // See if we have what amounts to in-memory objects..
            if (sourceInstance == targetInstance)
                return PhaseConfigEquality.Exact;

            if (sourceInstance.Products != null && sourceInstance.Products.Count() > 0 &&
                targetInstance.Products != null && targetInstance.Products.Count() > 0 &&
                sourceInstance.MajorPhaseId == targetInstance.MajorPhaseId &&
                sourceInstance.PhaseAttribute == targetInstance.PhaseAttribute)
            {
                if (compareOn == PhaseConfigCompareOn.HashAndSuperSet ||
                    compareOn == PhaseConfigCompareOn.All)
                {
                    if (sourceInstance.Products.All(p => targetInstance.Products.Contains(p)))
                        return PhaseConfigEquality.SuperSet;
                }

                if (compareOn == PhaseConfigCompareOn.HashAndSubSet ||
                    compareOn == PhaseConfigCompareOn.All)
                {
                    // For a nonmerge comparison, these sets need to be exact...
                    var _missingProds = false;

                    // SubSet here means every target product appears in the source. The loop runs
                    // to the end, but one absent product is enough to give None.
                    foreach (var ip in targetInstance.Products)
                    {
                        if (!sourceInstance.Products.Contains(ip))
                        {
                            // We don't stop if it is missing.
                            _missingProds = true;
                        }
                    }

                    if (!_missingProds)
                        return PhaseConfigEquality.SubSet;

                }
            }

            return PhaseConfigEquality.None;
        }

        #region Private functions

        /// <summary>
        /// Finds a phase config that matches the source.
        /// </summary>
        /// <param name="sourceInstance"></param>
        /// <param name="targetList"></param>
        /// <returns>the kind of match found for the best matching config, None if no configuration matched</returns>
        /// <remarks>the best matching config comes from the target list... that in turn is loaded from the target database</remarks>
        PhaseConfigEquality FindBestMatch(IPhaseConfigModel sourceInstance, IList<IPhaseConfigModel> targetList, out IPhaseConfigModel bestMatchPhaseConfig)
        {
            PhaseConfigEquality _retVal = PhaseConfigEquality.None;
            bestMatchPhaseConfig = null;

            for (int i = 0; i < targetList.Count; i++)
            {
                var t = targetList[i];

                PhaseConfigEquality _csre;
                // nonmerge is set by ExecutePhaseConfigMatchSingle and cleared by
                // ExecutePhaseConfigMatch, so CompareSingle and raw product ids are used
                // only for single matches.
                if (nonmerge)
                { 
                     _csre = CompareSingle(sourceInstance as PhaseConfigModel, t as PhaseConfigModel, PhaseConfigCompareOn.All);
                }
                else
                {
                     _csre = Compare(sourceInstance as PhaseConfigModel, t as PhaseConfigModel, PhaseConfigCompareOn.All);
                }
                // The first Exact candidate in list order ends the scan, and no later candidate is
                // looked at.
                if (_csre == PhaseConfigEquality.Exact)
                {
                    _retVal = _csre;
                    bestMatchPhaseConfig = t;
                    break;
                }
                else if (_csre > _retVal)
                {
                    _retVal = _csre;
                    bestMatchPhaseConfig = t;
                }
                else if (_csre == _retVal && _csre != PhaseConfigEquality.None)
                {
                    // a little bit of a subtlety here.
                    // Like if it is a superset, we want the one with the fewest missing products
                    // If it is a subset, we want the one with the fewest extra products!

                    // If both are PhaseConfigEquality.None -- this is not a match, don't replace it with the current match!
                    if (bestMatchPhaseConfig == null)
                        continue;

                    // On a SubSet tie the candidate with fewer missing source products wins. On an
                    // equal count the earlier candidate stays.
                    if (_csre == PhaseConfigEquality.SubSet)
                    {
                        int currentMissing = 0;
                        int oldMissing = 0;

                        foreach (var mp in GetMissingProducts(sourceInstance, t))
                            currentMissing++;

                        foreach (var mp in GetMissingProducts(sourceInstance, bestMatchPhaseConfig))
                            oldMissing++;

                        if (currentMissing < oldMissing)
                            bestMatchPhaseConfig = t;

                    }
                    else if (_csre == PhaseConfigEquality.SuperSet)
                    {
                        // On a SuperSet tie the candidate with fewer extra products wins. For
                        // example, with 3 source products, a candidate with 4 (disparity 1) beats
                        // one with 5 (disparity 2).
                        var sourceProductCount = sourceInstance.Products.Count();
                        var currentDisparity = t.Products.Count - sourceProductCount;
                        var oldDisparity = bestMatchPhaseConfig.Products.Count - sourceProductCount;
                        if (currentDisparity < oldDisparity)
                            bestMatchPhaseConfig = t;
                    }
                }
            }

            return _retVal;
        }

        /// <summary>
        /// Inserts products into the target that are missing...
        /// </summary>
        /// <param name="sourceInstance">the configuration that holds the products we might be inserting</param>
        /// <param name="targetInstance">the target phase configuration we're going to modify</param>
        void InsertMissingProducts(IPhaseConfigModel sourceInstance, IPhaseConfigModel targetInstance)
        {
            // In a SubSet, some products will be missing. We need to add those to the target.
            // They need to be mapped to target catalog ids... since they are ours, we need to
            // match the "equivalent" product of the target. Most likely this helps with matching off standard PHD values
            foreach (var pci in GetMissingProducts(sourceInstance, targetInstance))
            {
                PhaseConfigProductModel _pcp = new PhaseConfigProductModel();

                int _prodCatId = 0;
                if (nonmerge)
                {
                    _prodCatId = pci.CorpProductId;
                }
                else
                {
                    // In merge mode the source product id is translated through the product
                    // mapping temp table. In nonmerge mode it is copied as is.
                    _prodCatId = PhaseConfigMathingDataCl.GetMatchingId(_targetDal.PhdAdoClass, _prodTempTableName, _prodIdSrc, _prodIdTrg, pci.CorpProductId);
                }

                string _prodFormula = pci.XMLForm;
                byte[] _binProdFormula = pci.BinForm;

                // Account for replacing cids in equations, this operation should return TRUE by default
                if (String.IsNullOrEmpty(_prodFormula) || CaseEco.Instance.SearchReplaceFormulaProducts(_prodIdsDict, ref _prodFormula, out _binProdFormula))
                {
                    _pcp.CorpProductId = _prodCatId;
                    _pcp.BinForm = _binProdFormula;
                    _pcp.HistoryBasis = pci.HistoryBasis;
                    _pcp.Label = pci.Label;
                    // For a configuration built in InsertNewPhaseConfiguration this is still the
                    // unsaved default id, because products are added before TargetSave.
                    _pcp.ModelPhaseConfigurationId = targetInstance.ModelPhaseConfigurationId;
                    _pcp.ProductType = pci.ProductType;
                    _pcp.ProjectionBasis = pci.ProjectionBasis;
                    _pcp.Status = RecordStatus.Insert;
                    _pcp.XMLForm = _prodFormula;
                    _pcp.CanonicalFormula = pci.CanonicalFormula;

                    targetInstance.Products.Add(_pcp);
                }
            }
        }

        /// <summary>
        /// Returns all the products that are in the source but not target
        /// </summary>
        /// <param name="sourceInstance"></param>
        /// <param name="targetInstance"></param>
        /// <returns></returns>
        IEnumerable<IPhaseConfigProductModel> GetMissingProducts(IPhaseConfigModel sourceInstance, IPhaseConfigModel targetInstance)
        {
            foreach (var sp in sourceInstance.Products)
            {
                // Matching casts both sides to PhaseConfigProductModel and uses its == operator.
                // The method is lazy, so each enumeration re-reads the target's current Products.
                if (targetInstance.Products.FirstOrDefault(tp => (PhaseConfigProductModel)tp == (PhaseConfigProductModel)sp) != null)
                    continue;

                yield return sp;
            }
        }
        
        int InsertNewPhaseConfiguration(IPhaseConfigModel sourceInstance, IList<IPhaseConfigModel> targetList)
        {
            // The label is made unique against every label in targetList, passing "_{0}" and 60 to
            // GetUniqueLabel. The list must therefore include configurations inserted earlier in
            // the same run.
            var uniqueLabel = sourceInstance.Label.GetUniqueLabel(targetList.Select(t => t.Label), "_{0}", 60);
            PhaseConfigModel _pcm = new PhaseConfigModel();
            _pcm.MajorPhaseId = sourceInstance.MajorPhaseId;
            _pcm.PhaseAttribute = sourceInstance.PhaseAttribute;
            _pcm.Sha256Hash = sourceInstance.Sha256Hash;
            _pcm.Label = uniqueLabel;
            _pcm.Status = RecordStatus.Insert;
            // A new configuration is never made the default, so it cannot compete with the
            // existing default for its product type.
            _pcm.IsDefault = false;

            InsertMissingProducts(sourceInstance, _pcm);

            // Insert it into the target system.
            PhaseConfigModel _newPc = TargetSave(_pcm);

            // Update the target list so the next item to be inserted will see this config
            targetList.Add(_newPc);

            // This is the id assigned by the target save, and it is what the mapping row records.
            return _newPc.ModelPhaseConfigurationId;
        }

        #endregion
    }
}
