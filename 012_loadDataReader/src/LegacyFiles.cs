using System;
using Clarion;

namespace loadDataReader
{
    // The legacy project files (TopSpeed) the loaders read, each with its record buffer and the key
    // it is read by, and the global holders of the files that have none elsewhere. Only the fields
    // the loaders read are declared.

    /// <summary>Monthly production history (!MonHist): one record per lease, product type and year.</summary>
    public class Dat_File : CFile
    {
        public readonly __CLA_Record __CLA_CVar_Record = new __CLA_Record();
        public readonly CKey ID;
        public Dat_File() { ID = new CKey(this); }
        public class __CLA_Record : CGroup
        {
            public int LSE_ID;
            public short Type;
            public int YEAR;
            public double[] Prod1 = new double[12];
            public double[] Prod2 = new double[12];
            public double[] Prod3 = new double[12];
            public double[] Prod4 = new double[12];
            public double[] Prod5 = new double[12];
        }
    }

    /// <summary>Forecasts (!ForCast): one record per lease, archive and product, with up to ten segments.</summary>
    public class For_File : CFile
    {
        public readonly __CLA_Record __CLA_CVar_Record = new __CLA_Record();
        public __CLA_Record Record { get { return __CLA_CVar_Record; } }
        public readonly CKey ID;
        public For_File() { ID = new CKey(this); }
        public class __CLA_Record : CGroup
        {
            public int LSE_ID;
            public int ArcSeq;
            public short ProductCode;
            public int TypeCurve;
            public int TypeHist;
            public int UnitsN;
            public int UnitsD;
            public int CumXProd;
            public int NumCount;
            public For_FileCl.NumForG[] NumForm = NewNumForm();
            public int[] StreamSwitch = new int[10];
            public int[] SEGMENTDATE = new int[10];
            public int[] SEGMENTEND = new int[10];
            public double[] Q_Beg = new double[10];
            public double[] Q_End = new double[10];
            public double[] BegCum = new double[10];
            public double[] EndCum = new double[10];
            public double[] Decline = new double[10];
            public double[] DeclMin = new double[10];
            public double[] N_Factor = new double[10];
            public double[] ProductRisk = new double[10];

            private static For_FileCl.NumForG[] NewNumForm()
            {
                var a = new For_FileCl.NumForG[100];
                for (int i = 0; i < a.Length; i++) a[i] = new For_FileCl.NumForG();
                return a;
            }
        }
    }

    /// <summary>Investments (!Invest).</summary>
    public class Inv_File : CFile
    {
        public readonly __CLA_Record __CLA_CVar_Record = new __CLA_Record();
        public readonly CKey ID;
        public Inv_File() { ID = new CKey(this); }
        public class __CLA_Record : CGroup
        {
            public int Lse_Id;
            public int SeqNo;
            public short CatSeq;
            public int Grp_Id;
            public ClaString DESCR = new ClaString(ClaString.EStringKind.String);
            public ClaString STRDATE = new ClaString(ClaString.EStringKind.String);
            public int HARDDATE;
            public int IsLinked;
            public int LinkOffset;
            public int Inv_Initial;
            public int Inv_NetCost;
            public int AllocInv;
            public double Inv_Amnt;
            public double Intang_Amnt;
            public double RiskFactor;
        }
    }

    /// <summary>Lease product values (!LSEPRODVAL).</summary>
    public class LseProdVal_File : CFile
    {
        public readonly __CLA_Record __CLA_CVar_Record = new __CLA_Record();
        public readonly CKey Id;
        public LseProdVal_File() { Id = new CKey(this); }
        public class __CLA_Record : CGroup
        {
            public int Lse_Id;
            public int ProductCode;
            public int Type;
            public int ModPointer;
            public int STARTDATE;
            public double[] RealParam = new double[5];
            public int[] BoolParam = new int[4];
        }
    }

    /// <summary>Lease segments (!LSESEGMENT).</summary>
    public class LseSegment_File : CFile
    {
        public readonly __CLA_Record __CLA_CVar_Record = new __CLA_Record();
        public readonly CKey Id;
        public LseSegment_File() { Id = new CKey(this); }
        public class __CLA_Record : CGroup
        {
            public int Lse_Id;
            public int ProductCode;
            public int Type;
            public int Length;
            public double Value;
            public double Value2;
            public int CarriedInt;
        }
    }

    /// <summary>Model product values (!Modprodval).</summary>
    public class ModProdVal_File : CFile
    {
        public readonly __CLA_Record __CLA_CVar_RECORD = new __CLA_Record();
        public readonly CKey Id;
        public ModProdVal_File() { Id = new CKey(this); }
        public class __CLA_Record : CGroup
        {
            public int Mpv_Id;
            public short Type;
            public int UnitId;
            public int STARTDATE;
            public ClaString MODELNAME = new ClaString(ClaString.EStringKind.String);
            public ClaString PRODUCTNAME = new ClaString(ClaString.EStringKind.String);
            public ClaString CURRENCY = new ClaString(ClaString.EStringKind.String);
            public ClaString STATE = new ClaString(ClaString.EStringKind.String);
            public ClaString UNITSTR = new ClaString(ClaString.EStringKind.String);
            public double[] RealParam = new double[5];
            public int[] BoolParam = new int[4];
        }
    }

    /// <summary>Model segments (!ModSegment).</summary>
    public class ModSegment_File : CFile
    {
        public readonly __CLA_Record __CLA_CVar_RECORD = new __CLA_Record();
        public readonly CKey Id;
        public ModSegment_File() { Id = new CKey(this); }
        public class __CLA_Record : CGroup
        {
            public int Mpv_Id;
            public int Seq;
            public int Type;
            public int Length;
            public double Value;
            public double Value2;
        }
    }

    /// <summary>Product names (!ProductNames).</summary>
    public class ProdName_File : CFile
    {
        public readonly __CLA_Record __CLA_CVar_Record = new __CLA_Record();
        public readonly CKey By_Name;
        public ProdName_File() { By_Name = new CKey(this); }
        public class __CLA_Record : CGroup
        {
            public int ProductCode;
            public ClaString DESCR = new ClaString(ClaString.EStringKind.String);
        }
    }

    /// <summary>Daily well tests (!Daily).</summary>
    public class Test_File : CFile
    {
        public readonly __CLA_Record __CLA_CVar_Record = new __CLA_Record();
        public Test_File() { }
        public class __CLA_Record : CGroup
        {
            public int LSE_ID;
            public int SourceLseId;
            public int Type;
            public int TDATE;
            public ClaString NOTES = new ClaString(ClaString.EStringKind.String);
            public double Sitp;
            public double Sibhp;
            public double Bhpz;
            public double Ftp;
            public double McfDay;
            public double BblDay;
            public double WatDay;
            public double ChokeSize;
            public double CsgPres;
        }
    }

    /// <summary>Lease file of the case loader (not in this part): only the lease id is read here.</summary>
    public class Act_File : CFile
    {
        public readonly __CLA_Record __CLA_CVar_Record = new __CLA_Record();
        public class __CLA_Record : CGroup
        {
            public int Lse_ID;
        }
    }

    // Files whose loaders are not in this part: no field of theirs is read here.
    public class Com_File : CFile { }
    public class Rpg_File : CFile { }
    public class Tit_File : CFile { }
    public class InvCategory_File : CFile { }

    [GlobalClass]
    public class GlobalCaseCl { internal static Act_File __CLA_CVar_Act_File = new Act_File(); }

    [GlobalClass]
    public class GlobalDat_FileCl { internal static Dat_File __CLA_CVar_Dat_File = new Dat_File(); }

    [GlobalClass]
    public class GlobalFor_FileCl
    {
        internal static For_File __CLA_CVar_For_File = new For_File();
        internal static For_File For_File { get { return __CLA_CVar_For_File; } }
    }

    [GlobalClass]
    public class GlobalLseProdVal_FileCl { internal static LseProdVal_File __CLA_CVar_LseProdVal_File = new LseProdVal_File(); }

    [GlobalClass]
    public class GlobalLseSegment_FileCl { internal static LseSegment_File __CLA_CVar_LseSegment_File = new LseSegment_File(); }

    [GlobalClass]
    public class GlobalModProdVal_FileCl { internal static ModProdVal_File __CLA_CVar_ModProdVal_File = new ModProdVal_File(); }

    [GlobalClass]
    public class GlobalModSegment_FileCl { internal static ModSegment_File __CLA_CVar_ModSegment_File = new ModSegment_File(); }

    [GlobalClass]
    public class GlobalTest_FileCl { internal static Test_File __CLA_CVar_Test_File = new Test_File(); }
}
