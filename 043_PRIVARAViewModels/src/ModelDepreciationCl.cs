/*
 * Read-only wrapper for one depreciation model struc, shown by its label; LoadList refills a list
 * with one wrapper for each row the depreciation model table returns.
 */
using System;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables.Tbm;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// One depreciation model a depreciation pool can use.
    /// </summary>
    public class ModelDepreciationCl : PhdBaseCl<ModelDepreciationCl>
    {
        private readonly ModelDepreciationStruc _workStruc;

        /// <summary>
        /// The parameterless constructor leaves no struc, so the id reads 0 and the label reads
        /// empty.
        /// </summary>
        public ModelDepreciationCl() { }

        public ModelDepreciationCl(ModelDepreciationStruc struc)
        {
            _workStruc = struc;
        }

        public int ModelsDepreciationId => _workStruc?.ModelsDepreciationId ?? 0;

        public string Label => _workStruc?.Label ?? string.Empty;

        public override string ToString() => Label;

        public override void LoadList(SortableObservableCollection<ModelDepreciationCl> pList)
        {
            // The list is cleared first, so it holds only the rows this read returns.
            pList.Clear();
            foreach (ModelDepreciationStruc struc in ModelDepreciationClass.ModelDepreciationClassInstance.getAll())
            {
                pList.Add(new ModelDepreciationCl(struc));
            }
        }
    }
}
