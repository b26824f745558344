using System;

namespace PRIVARA.PHD.EcoEngine
{
    /// <summary>
    /// Status codes kept as constants. The struct holds no instance state, only these named values.
    /// </summary>
    public struct CmdRsp
    {
        public const int OK = 0x00010001;
        public const int Error = 0x00010002;
    }

    public struct AutofitOptionsStruct
    {
        public int corpProductId;
        public bool forceExp;
        public bool fitAllData;
        public bool overlapHistory;
        public bool allowIncline;
        public double dMin;
        public double minBfact;
        public double maxBfact;
        public int yrsPastEOP;
    }
    /// <summary>
    /// The numbers are set explicitly, so the integer form of each member stays fixed if members
    /// are reordered.
    /// </summary>
    public enum ActionType
    {
        Delete = 0,
        Add = 1,
        Update = 2,
        Assign = 3
    }
    public struct BlendedOwn
    {
        public DateTime date;
        public double WI;
        public double RI;
        public double LNRI;
    }
}   // end of namespace 
