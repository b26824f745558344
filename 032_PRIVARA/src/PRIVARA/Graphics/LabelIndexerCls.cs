/*
 * Two six-slot indexed view models, one holding strings and one holding flags, that views bind to
 * by index. Reading an index outside 0 to 5 returns empty or false, and writing to one is ignored.
 * Each accepted write raises a change for "Item[]", the name WPF bindings use for indexer
 * properties, so every bound slot refreshes.
 */
using System;

using PRIVARA.ViewModels;

namespace PRIVARA.Graphics
{
    //Trick to allow the titles vm create indexers for the text display control!
    #region LabelIndexerCls
    public class LabelIndexerCls : NotifiableDataViewModel
    {
        public void Clear()
        {
            // Resets all six slots to null.
            Array.Clear(_labels, 0, 6);
        }


        private string[] _labels = new string[6];

        public string this[int idx]
        {
            get
            {
                if(idx < 0 || idx >= 6) 
                {
                    return string.Empty;
                }
                else
                {
                    return _labels[idx];
                }
            }
            set
            {
                if (idx < 0 || idx >= 6)
                {
                    return;
                }
                else
                {
                    _labels[idx] = value;
                    // Raised on every accepted write, even when the value is unchanged.
                    OnPropertyChanged("Item[]");
                }
            }
        }
    }
    #endregion

    #region LabelFlagIndexerCls
    public class LabelFlagIndexerCls : NotifiableDataViewModel
    {
        public void Clear()
        {
            Array.Clear(_labelFlag, 0, 6);
        }

        private bool[] _labelFlag = new bool[6];

        public bool this[int idx]
        {
            get
            {
                if (idx < 0 || idx >= 6)
                {
                    return false;
                }
                else
                {
                    return _labelFlag[idx];
                }
            }
            set
            {
                if (idx < 0 || idx >= 6)
                {
                    return;
                }
                else
                {
                    // Unlike the label indexer, this one notifies only when the flag actually
                    // changes.
                    if (_labelFlag[idx] != value)
                    {
                        _labelFlag[idx] = value;
                        OnPropertyChanged("Item[]");
                    }
                }
            }
        }
    }
    #endregion
}
