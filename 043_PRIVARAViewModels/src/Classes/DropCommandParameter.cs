using System;
using System.Collections.Generic;
using PRIVARA.Core;

namespace PRIVARA.ViewModels.Classes
{
    /// <summary>
    /// What a grid record drop hands to a view model's drop command: the dropped items, the row
    /// item dropped on and the position to insert at.
    /// </summary>
    public class DropCommandParameter
    {
        public IList<object> DroppedItems { get; set; }

        public object TargetObject { get; set; }

        /// <summary>Where the items go in the target list; -1 for no given position.</summary>
        public int InsertIndex { get; set; }

        /// <summary>Dropped on a header record.</summary>
        public bool OnHeader { get; set; }

        /// <summary>Dropped on the grid's empty area.</summary>
        public bool OnGrid { get; set; }
    }
}
