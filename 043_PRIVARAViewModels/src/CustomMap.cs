using System;
using PRIVARA.Common;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// One field mapping of an import layout: a source table column mapped to an action item.
    /// </summary>
    public class CustomMap : BaseImportCenterPropertyChangedClass
    {
        public int CustomMapId { get; set; }
        public int LayoutId { get; set; }
        public int Sequence { get; set; }
        public string Label { get; set; }
        public string SrcTable { get; set; }
        public string SrcColumn { get; set; }
        public int ActionItemId { get; set; }
        public bool Replace { get; set; }
        public double DefaultValue { get; set; }
        public RecordStatus Status { get; set; }
    }
}
