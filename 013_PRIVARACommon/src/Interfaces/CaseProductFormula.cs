/*
 * Value-type record implementing ICaseProductFormula; copying it copies every field, but the
 * BinForm array stays shared by reference.
 */
using System;

namespace PRIVARA.Common.Interfaces
{
    public struct CaseProductFormula: ICaseProductFormula
    {
        public Int32 CaseProductFormulaId { get; set; }
        public Int32 CaseProductId { get; set; }
        public String XMLForm { get; set; }
        public Byte[] BinForm { get; set; }
        public RecordStatus Status { get; set; }
        public Int32 NextInsertedId { get; set; }
    } 
}
