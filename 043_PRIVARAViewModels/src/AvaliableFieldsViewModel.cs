using System;
using System.Linq;
using PRIVARA.Constants;

namespace PRIVARA.ViewModels
{
    public class AvaliableFieldsViewModel : PhdBaseViewModel<AvailableFieldsCl>
    {
        public AvaliableFieldsViewModel()
        {
            WorkStruct = new AvailableFieldsCl();
            Load();
        }
        public override AvailableFieldsCl this[AvailableFieldsCl index]
        {
            get
            {
                AvaliableFieldsComparer comp = new AvaliableFieldsComparer();
                // BinarySearch only finds a match when _workList is already sorted by treeSortFld
                // under this same comparer.
                int iIndex = _workList.BinarySearch(index, comp);
                // A negative result is the complement of the insertion point, so fall back to a
                // linear scan that takes the first entry with an equal treeSortFld.
                if (iIndex < 0)
                {
                    // Because there may have been multiple records with this sort field
                    // we need to search all the fields where the sort field is the same.

                    for (int i = 0; i < _workList.Count; i++)
                    {
                        AvailableFieldsCl wrk = _workList[i];
                        if (index.treeSortFld == wrk.treeSortFld)
                        {
                            iIndex = i;
                            break;
                        }
                    }
                }
                // Either no entry matched, leaving iIndex negative, or the match index is
                // returned; a miss returns null instead of throwing.
                if (iIndex < 0 || iIndex > _workList.Count)
                {
                    return null;
                }
                else
                {
                    return _workList[iIndex];
                }

            }
            set
            {
                // The setter searches with the same AvaliableFieldsComparer as the getter;
                // a miss falls through to the same linear scan by
                // treeSortFld.
                int iIndex = _workList.BinarySearch(index, new AvaliableFieldsComparer());
                if (iIndex < 0)
                {
                    // Because there may have been multiple records with this sort field
                    // we need to search all the fields where the sort field is the same.

                    for (int i = 0; i < _workList.Count; i++)
                    {
                        AvailableFieldsCl wrk = _workList[i];
                        if (index.treeSortFld == wrk.treeSortFld)
                        {
                            iIndex = i;
                            break;
                        }
                    }
                }
                // When no entry has the same treeSortFld, the assignment is silently dropped.
                if (iIndex < 0 || iIndex > _workList.Count)
                {
                    return;
                }
                else
                {
                    _workList[iIndex] = value;

                }
            }
        }
    }


}
