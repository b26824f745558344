/*
 * Toolbar item that pairs a display label, handed to the base class, with a read-only AxisTypeEnum
 * Id.
 */
namespace PRIVARA.Graphics.Toolbar
{
    public class YAxisTypeItem : BaseGraphicsToolbarItem
    {
        public YAxisTypeItem(AxisTypeEnum id, string label)
           : base(label)
        {
            Id = id;
        }

        public AxisTypeEnum Id {get;}
    }
}
