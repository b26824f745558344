/*
 * Gives an item a fixed Guid ID plus a settable ParentID and IsGroup flag.
 */
using System;

namespace VisualQueryBuilder.DesignerItems
{
    public interface IGroupable
    {
        Guid ID { get; }
        Guid ParentID { get; set; }
        bool IsGroup { get; set; }
    }
}
