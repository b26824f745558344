/*
 * Declares the record layouts of the legacy files that the loaders read, plus one shared static
 * instance of most of these files. Each file type derives from CFile and nests a CGroup record
 * whose fields are the columns the loaders use. The buffer is held in a readonly field created
 * with the file, so every record read and write goes through that one object. Several types also
 * build a key in their constructor and pass the file itself to it. Each Global*Cl class holds a
 * single static instance, so all code that uses one of these holders shares the same file object
 * and buffer.
 */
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
        /// <summary>
        /// The field is readonly, so the buffer object cannot be swapped out, but its fields can
        /// still change, and callers read the values they need from it.
        /// </summary>
        public readonly __CLA_Record __CLA_CVar_Record = new __CLA_Record();
        public readonly CKey ID;
        /// <summary>
        /// The key is built with this file instance, so a second Dat_File gets a key of its own and
        /// does not share this one.
        /// </summary>
        public Dat_File() { ID = new CKey(this); }
        public class __CLA_Record : CGroup
        {
            public int LSE_ID;
            public short Type;
            public int YEAR;
            /// <summary>
            /// Each product array has twelve slots and there is one record per year, so valid
            /// indexes run from 0 to 11 and a loop over a year must stop at 11.
            /// </summary>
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
        /// <summary>
        /// Returns the same object as __CLA_CVar_Record. Either name reads and writes the same
        /// buffer. For_File is the only file type here that has this property.
        /// </summary>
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
            /// <summary>
            /// Filled by NewNumForm, so all 100 entries hold a For_FileCl.NumForG object from the
            /// start. A plain new array would hold only nulls.
            /// </summary>
            public For_FileCl.NumForG[] NumForm = NewNumForm();
            /// <summary>
            /// This and the other ten-slot arrays below match the ten forecast segments, so a
            /// segment number maps to an index from 0 to 9.
            /// </summary>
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

            /// <summary>
            /// A static helper is needed because a field initializer cannot call instance members.
            /// It runs once for each record built, so records never share NumForG objects.
            /// </summary>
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
            /// <summary>
            /// Each record creates its own ClaString objects. Text fields are never null, and two
            /// records never share one.
            /// </summary>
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
        /// <summary>
        /// This key is named Id, while Dat_File and For_File name theirs ID. Code that refers to a
        /// key must use the casing of its own class.
        /// </summary>
        public readonly CKey Id;
        public LseProdVal_File() { Id = new CKey(this); }
        public class __CLA_Record : CGroup
        {
            public int Lse_Id;
            public int ProductCode;
            public int Type;
            public int ModPointer;
            public int STARTDATE;
            /// <summary>
            /// This block has the same two arrays as ModProdVal_File (five reals and four flags),
            /// so a copy between the two can go index by index.
            /// </summary>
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
        /// <summary>
        /// The buffer here is named __CLA_CVar_RECORD in upper case, unlike most other files.
        /// ModSegment_File uses the same spelling, and code that reads these two files must match
        /// it.
        /// </summary>
        public readonly __CLA_Record __CLA_CVar_RECORD = new __CLA_Record();
        public readonly CKey Id;
        public ModProdVal_File() { Id = new CKey(this); }
        public class __CLA_Record : CGroup
        {
            /// <summary>
            /// The field name Mpv_Id also appears in ModSegment_File and Bas_File.
            /// </summary>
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
        /// <summary>
        /// The only key here that is named for a field (the product name) rather than Id or ID.
        /// </summary>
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
        /// <summary>
        /// The constructor is empty and the class declares no key, so Test_File has no key for a
        /// reader to use.
        /// </summary>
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

    /// <summary>Leases (!Lease): one record per case, read by CaseClass.</summary>
    public class Act_File : CFile
    {
        /// <summary>
        /// There is no constructor and no key, so this record is reached only through its buffer.
        /// </summary>
        public readonly __CLA_Record __CLA_CVar_Record = new __CLA_Record();
        public class __CLA_Record : CGroup
        {
            public int Lse_ID;
            public int CurArcSeq;
            public int MajorPhase;
            public int ConvId;
            public int CaseType;
            public int IsGroup;
            public int Waterflood;
            public double TD;
            public ClaString LSENAME = new ClaString(ClaString.EStringKind.String);
            public ClaString FIELD = new ClaString(ClaString.EStringKind.String);
            public ClaString RESERVOIR = new ClaString(ClaString.EStringKind.String);
            public ClaString STATE = new ClaString(ClaString.EStringKind.String);
        }
    }


    /// <summary>Version (!Version): one record, the version number of the file set.</summary>
    public class Ver_File : CFile
    {
        public readonly __CLA_Record __CLA_CVar_Record = new __CLA_Record();
        /// <summary>
        /// The whole record is a single double, so the version is read as one number.
        /// </summary>
        public class __CLA_Record : CGroup { public double VersionNum; }
    }

    /// <summary>Units (!Units).</summary>
    public class Unit_File : CFile
    {
        public readonly __CLA_Record __CLA_CVar_Record = new __CLA_Record();
        public class __CLA_Record : CGroup
        {
            public int UnitId;
            public int ParUnitId;
            public double Scale;
            public ClaString ABBR = new ClaString(ClaString.EStringKind.String);
        }
    }

    /// <summary>Miscellaneous values by lease, product and record type (!Misc).</summary>
    public class Msc_File : CFile
    {
        public readonly __CLA_Record __CLA_CVar_Record = new __CLA_Record();
        public class __CLA_Record : CGroup
        {
            public int Lse_Id;
            public int ProductCode;
            public int Type;
            /// <summary>
            /// A byte holds only values from 0 to 255, so any larger value has to go in LongValue
            /// or RealValue instead.
            /// </summary>
            public byte ByteValue;
            public int LongValue;
            public double RealValue;
            public ClaString STRINGVALUE = new ClaString(ClaString.EStringKind.String);
        }
    }

    /// <summary>Economic options by lease (!Econ): the record is laid out as EcoDataQ, which is declared like it.</summary>
    internal class Eco_File : CFile
    {
        /// <summary>
        /// The buffer is a new EcoDataQ.__CLA_QGrp_EcoDataQ object built with null, separate from
        /// any other group of that type. Its field layout comes from the EcoDataQ declaration.
        /// </summary>
        public readonly EcoDataQ.__CLA_QGrp_EcoDataQ __CLA_CVar_Record = new EcoDataQ.__CLA_QGrp_EcoDataQ(null);
    }

    /// <summary>Labels with a legacy id (!RsvCat, !RsvClass, !Convention, !InvCategory, !Archive, !Groups, !IdCodes).</summary>
    public class Label_File : CFile
    {
        /// <summary>
        /// One layout serves the seven label files named in the summary. Which file a record came
        /// from depends on the file object it was read through.
        /// </summary>
        public readonly __CLA_Record __CLA_CVar_Record = new __CLA_Record();
        public class __CLA_Record : CGroup
        {
            public int Id;
            public int Flag;
            public ClaString LABEL = new ClaString(ClaString.EStringKind.String);
            public ClaString ABBR = new ClaString(ClaString.EStringKind.String);
        }
    }

    /// <summary>Units of a product within a convention (!ConvUnits).</summary>
    public class ConvUnit_File : CFile
    {
        public readonly __CLA_Record __CLA_CVar_Record = new __CLA_Record();
        public class __CLA_Record : CGroup
        {
            /// <summary>
            /// ConvId is a short here but an int in Act_File. Comparing the two widens the short,
            /// so equal values still match.
            /// </summary>
            public short ConvId;
            public int ProductCode;
            public short NUnit;
            public short DUnit;
        }
    }

    /// <summary>Investment categories (!InvCategory).</summary>
    public class InvCategory_File : CFile
    {
        public readonly __CLA_Record __CLA_CVar_Record = new __CLA_Record();
        public class __CLA_Record : CGroup
        {
            /// <summary>
            /// The category sequence is a short, so it holds values up to 32767.
            /// </summary>
            public short Seq;
            public ClaString LABEL = new ClaString(ClaString.EStringKind.String);
        }
    }

    /// <summary>Cash flow templates of the models file (!Template).</summary>
    public class Template_File : CFile
    {
        public readonly __CLA_Record __CLA_CVar_Record = new __CLA_Record();
        public class __CLA_Record : CGroup
        {
            /// <summary>
            /// TplId is also the first field of TplProd_File, which links each formula to a
            /// template with the same name.
            /// </summary>
            public int TplId;
            public int Published;
            public ClaString LABEL = new ClaString(ClaString.EStringKind.String);
            public ClaString NOTES = new ClaString(ClaString.EStringKind.String);
            public ClaString ABBR = new ClaString(ClaString.EStringKind.String);
            public ClaString FOLDER = new ClaString(ClaString.EStringKind.String);
        }
    }

    /// <summary>Cash formulas of the templates (!TplProd).</summary>
    public class TplProd_File : CFile
    {
        public readonly __CLA_Record __CLA_CVar_Record = new __CLA_Record();
        public class __CLA_Record : CGroup
        {
            /// <summary>
            /// Together with ProductCode, this gives one formula per template and product.
            /// </summary>
            public int TplId;
            public int ProductCode;
            public int Disabled;
            public int InterestType;
            public int ConvCurr;
            public int SumAcross;
            public int AnnualSum;
            public int RepProduct;
            public int RepStream;
            public int AffectEcl;
            public ClaString FORMULA = new ClaString(ClaString.EStringKind.String);
        }
    }

    /// <summary>Project title (!Title): one record with the as-of date and the models file.</summary>
    public class Tit_File : CFile
    {
        public readonly __CLA_Record __CLA_CVar_Record = new __CLA_Record();
        public class __CLA_Record : CGroup
        {
            /// <summary>
            /// The as-of date is kept as an int, like the other date fields here, such as RevDate
            /// and TDATE.
            /// </summary>
            public int AsOfDate;
            public ClaString TITLE = new ClaString(ClaString.EStringKind.String);
            public ClaString MODELPATH = new ClaString(ClaString.EStringKind.String);
        }
    }

    /// <summary>Values by legacy id (template, label number or group), lease and code (a label number or a product code):
    /// !TplIdCode, !IdValues, !GrpList, !RptList, !PreCum, !Gravity.</summary>
    public class Value_File : CFile
    {
        public readonly __CLA_Record __CLA_CVar_Record = new __CLA_Record();
        public class __CLA_Record : CGroup
        {
            /// <summary>
            /// What Id and Code mean depends on which of the six named files was read. Each record
            /// carries both a number in Value and text in STRVALUE.
            /// </summary>
            public int Id;
            public int Lse_Id;
            public int Code;
            public double Value;
            public ClaString STRVALUE = new ClaString(ClaString.EStringKind.String);
        }
    }

    /// <summary>Ownership (!Owner) and its adjustments by product (!AdjOwn).</summary>
    public class Own_File : CFile
    {
        public readonly __CLA_Record __CLA_CVar_Record = new __CLA_Record();
        public class __CLA_Record : CGroup
        {
            /// <summary>
            /// Ownership and its adjustments share this one layout. ProductCode is the field that
            /// tells the adjustments apart by product.
            /// </summary>
            public int Lse_Id;
            public int Grp_Id;
            public int Seq;
            public int ProductCode;
            public int RevType;
            public int RevDate;
            public int InterestType;
            public int InclInv;
            /// <summary>
            /// The interest fractions are doubles, and each one is stored separately for the same
            /// lease, group and sequence.
            /// </summary>
            public double WI;
            public double RI;
            public double NRI;
            public double NPI;
            public double ORRI;
            public double InitBal;
            public double DiscRate;
            public double IntRate;
            public double RevValue;
        }
    }

    /// <summary>Report group cases and their options (!RptGroup).</summary>
    public class Rpg_File : CFile
    {
        public readonly __CLA_Record __CLA_CVar_Record = new __CLA_Record();
        public class __CLA_Record : CGroup
        {
            /// <summary>
            /// Each record pairs a report group with a lease. The int fields after Lse_Id are that
            /// case's options within the group.
            /// </summary>
            public int Rpg_Id;
            public int Lse_Id;
            public int SumPlot;
            public int VolInt;
            public int VolGath;
            public int IncTest;
            public int EcoLife;
            public int CaseLife;
            public int DebugMode;
        }
    }

    /// <summary>Escalation types of the models (!BaseStruc).</summary>
    public class Bas_File : CFile
    {
        public readonly __CLA_Record __CLA_CVar_Record = new __CLA_Record();
        public class __CLA_Record : CGroup
        {
            /// <summary>
            /// Escalation types are keyed by the model id Mpv_Id, the same field name used by
            /// ModProdVal_File and ModSegment_File.
            /// </summary>
            public int Mpv_Id;
            public int Type;
            public int AddType;
        }
    }

    /// <summary>Wellbores and completions of the leases (!Zones).</summary>
    public class Zon_File : CFile
    {
        public readonly __CLA_Record __CLA_CVar_Record = new __CLA_Record();
        public class __CLA_Record : CGroup
        {
            /// <summary>
            /// One record per zone of a lease. ZoneNum tells apart the zones of the same lease.
            /// </summary>
            public int Lse_Id;
            public int ZoneNum;
            public int LPerf;
            public int UPerf;
            public double TubingDiam;
            public ClaString WELLNAME = new ClaString(ClaString.EStringKind.String);
            public ClaString API = new ClaString(ClaString.EStringKind.String);
            public ClaString COMPAPI = new ClaString(ClaString.EStringKind.String);
        }
    }

    /// <summary>Graphs of the leases (!Graphs), their titles (!GraphTitles) and comments (!Comments).</summary>
    public class Grf_File : CFile
    {
        /// <summary>
        /// Graphs, graph titles and comments all use this buffer layout.
        /// </summary>
        public readonly __CLA_Record __CLA_CVar_Record = new __CLA_Record();
        public class __CLA_Record : CGroup
        {
            public int Lse_Id;
            public int GraphOrder;
            public int Style;
            public int TitlesOn;
            public int TitlesConfig;
            public int CommentDate;
            public ClaString LABEL = new ClaString(ClaString.EStringKind.String);
            public ClaString TOPTEXT = new ClaString(ClaString.EStringKind.String);
            public ClaString BOTTOMTEXT = new ClaString(ClaString.EStringKind.String);
        }
    }
    /// <summary>
    /// Com_File adds nothing, so it has exactly the Grf_File record layout. Each Com_File object
    /// still gets its own buffer.
    /// </summary>
    public class Com_File : Grf_File { }

    /// <summary>
    /// Every static holder below follows this pattern. The field initializer runs once, before the
    /// class is first used, and the field is not readonly, so reassigning it changes the file that
    /// every caller sees.
    /// </summary>
    [GlobalClass]
    public class GlobalCaseCl { internal static Act_File __CLA_CVar_Act_File = new Act_File(); }

    [GlobalClass]
    public class GlobalDat_FileCl { internal static Dat_File __CLA_CVar_Dat_File = new Dat_File(); }

    [GlobalClass]
    public class GlobalFor_FileCl
    {
        internal static For_File __CLA_CVar_For_File = new For_File();
        /// <summary>
        /// The property returns whatever object the field holds at that moment. It shares the same
        /// object with callers that use the field directly.
        /// </summary>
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

    [GlobalClass]
    public class GlobalVer_FileCl { internal static Ver_File __CLA_CVar_Ver_File = new Ver_File(); }

    [GlobalClass]
    public class GlobalUnit_FileCl { internal static Unit_File __CLA_CVar_Unit_File = new Unit_File(); }

    [GlobalClass]
    public class GlobalMsc_FileCl { internal static Msc_File __CLA_CVar_Msc_File = new Msc_File(); }

    /// <summary>
    /// Internal, matching Eco_File, so only code in this assembly can reach the shared econ file.
    /// </summary>
    [GlobalClass]
    internal class GlobalEco_FileCl { internal static Eco_File __CLA_CVar_Eco_File = new Eco_File(); }

    [GlobalClass]
    public class GlobalConvUnit_FileCl { internal static ConvUnit_File __CLA_CVar_ConvUnit_File = new ConvUnit_File(); }

    [GlobalClass]
    public class GlobalTemplate_FileCl { internal static Template_File __CLA_CVar_Template_File = new Template_File(); }

    [GlobalClass]
    public class GlobalTplProd_FileCl { internal static TplProd_File __CLA_CVar_TplProd_File = new TplProd_File(); }

    [GlobalClass]
    public class GlobalOwn_FileCl { internal static Own_File __CLA_CVar_Own_File = new Own_File(); }

    [GlobalClass]
    public class GlobalBas_FileCl { internal static Bas_File __CLA_CVar_Bas_File = new Bas_File(); }

    [GlobalClass]
    public class GlobalZon_FileCl { internal static Zon_File __CLA_CVar_Zon_File = new Zon_File(); }

    /// <summary>
    /// There is only this one shared Grf_File instance. Code that reads graphs, titles and comments
    /// through it shares one buffer.
    /// </summary>
    [GlobalClass]
    public class GlobalGrf_FileCl { internal static Grf_File __CLA_CVar_Grf_File = new Grf_File(); }
}
