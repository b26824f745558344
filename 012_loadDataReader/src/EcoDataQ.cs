/*
 * Holds two in-memory Clarion queues. EcoDataQ's record carries 45 fields: ints, doubles, one
 * CSTRING and one bool. ProdNeedsConvQ's record packs three ints into a 12-byte buffer. Each queue
 * builds one record object in its constructor, keeps it in m_rec, exposes it typed through
 * __CLA_RECORD and enumerates its entries as that record type. The record classes supply per-field
 * copy, clone and index-based compare. A queue-level copy first copies the base queue and then
 * hands the source's record to this record's IClaClass copy. Only ProdNeedsConvQ's record reads
 * and writes its fields at fixed byte offsets.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using Clarion;
using RTL = Clarion.RTL;

namespace loadDataReader
{
    using CSTRING = Clarion.ClaString;
    
    /// <summary>
    /// Queue whose single working record is a __CLA_QGrp_EcoDataQ. All per-field behaviour lives in
    /// that nested record class, and this class only wires it into CQueue through m_rec.
    /// </summary>
    [ClassType(EClassType.Queue), NotTypeOnly]
    internal class EcoDataQ : CQueue , IClaClass , IEnumerable<loadDataReader.EcoDataQ.__CLA_QGrp_EcoDataQ>
    {
        /// <summary>
        /// Wraps the untyped base enumerator with RTLSupport.GetTypedEnumerator, so foreach yields
        /// __CLA_QGrp_EcoDataQ records and needs no casts.
        /// </summary>
        public virtual System.Collections.Generic.IEnumerator<loadDataReader.EcoDataQ.__CLA_QGrp_EcoDataQ> GetEnumerator()
        {
            return RTLSupport.GetTypedEnumerator<__CLA_QGrp_EcoDataQ>(base.GetEnumerator());
        } 

        #region IClaClass
        /// <summary>
        /// Empty at queue level; the field names that matter are kept on the nested record class
        /// instead.
        /// </summary>
        public static System.String[] __CLA____FldNames = new System.String[]{};
        public static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();
    
        /// <summary>
        /// The record must exist before any queue operation, because __CLA_RECORD and
        /// __CLA_CopyFrom both dereference m_rec.
        /// </summary>
        public EcoDataQ()
        {
            __CLA___ClaInit();
        }
    
        private void __CLA___ClaInit()
        {
            // Passes a null prefix to the record's single-string constructor.
            m_rec = new __CLA_QGrp_EcoDataQ(null);
        }
    
        /// <summary>
        /// Hides the base record accessor with a typed one. The cast assumes m_rec still holds the
        /// record built in __CLA___ClaInit.
        /// </summary>
        public new __CLA_QGrp_EcoDataQ __CLA_RECORD{get { return (__CLA_QGrp_EcoDataQ) m_rec;}}
    
        /// <summary>
        /// Copies another EcoDataQ: base queue state first, then the record contents through the
        /// record's explicit IClaClass.__CLA_CopyFrom.
        /// </summary>
        public override void __CLA_CopyFrom(object grpFrom)
        {
            // A grpFrom of any other type throws InvalidCastException here, before anything is
            // copied.
            EcoDataQ f = (EcoDataQ) grpFrom;
            base.__CLA_CopyFrom(grpFrom);
            ((IClaClass) m_rec).__CLA_CopyFrom(f.m_rec);
        }
    
        /// <summary>
        /// Builds the data-binding property list for the given type by delegating to
        /// CDataBindingSupport.GenPropertyList.
        /// </summary>
        public override PropertyDescriptorCollection __CLA___GetTypeProperties(System.Type tp)
        {
             return RTL.CDataBindingSupport.GenPropertyList(tp);
        }
        #endregion
    
        /// <summary>
        /// Record layout for EcoDataQ. It has no ClaGroupSize and defines no byte-buffer Store or
        /// Retrieve, so its fields are handled as ordinary .NET members.
        /// </summary>
        [ClassType(EClassType.Normal)]
        public new class __CLA_QGrp_EcoDataQ : CGroup , IQRecord , IClaClass
        {
            #region IClaClass
            /// <summary>
            /// Order matters: the name at position i is the field that __CLA___Compare uses for idx
            /// i and that carries ClaOffset(i + 1). For example, "cur" sits at index 40, is
            /// compared in case 40 and has ClaOffset(41).
            /// </summary>
            public static System.String[] __CLA____FldNames = new System.String[]{"LseId", "InvInflation", "ExpInflation", "MaxYrs", "BtuPointer", "KillDate", "GroupKill", "GroupExtend", "BTU", "CaseMult", "EnableNegTax", "IncrParent", "IncrChild", "PercDeplMeth", "PercDeplRate", "KillDateOn", "ParCutoffOn", "ParCutoffDate", "ParCutofLseId", "VolMult", "ParCutType", "DefTaxOff", "Gasco", "Waterco", "bhpzco", "ftpco", "oilco", "oilcutco", "recfactco", "GascoON", "WatercoON", "bhpzcoON", "ftpcoON", "oilcoON", "oilcutcoON", "recfactcoON", "RcmpPar", "RcmpOffset", "SevTaxMode", "AdvTaxMode", "cur", "DisFact", "gasmodptr", "gasprunit", "incrdone"};
            public static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();

            /// <summary>
            /// Every field here shares ClaGroupOffset(0); only the ClaOffset ordinal tells the
            /// fields apart.
            /// </summary>
            [ClaGroupOffset(0), ClaOffset(1)]
            public int LseId;
            [ClaGroupOffset(0), ClaOffset(2)]
            public int InvInflation;
            [ClaGroupOffset(0), ClaOffset(3)]
            public int ExpInflation;
            [ClaGroupOffset(0), ClaOffset(4)]
            public int MaxYrs;
            [ClaGroupOffset(0), ClaOffset(5)]
            public int BtuPointer;
            [ClaGroupOffset(0), ClaOffset(6)]
            public int KillDate;
            [ClaGroupOffset(0), ClaOffset(7)]
            public int GroupKill;
            [ClaGroupOffset(0), ClaOffset(8)]
            public int GroupExtend;
            [ClaGroupOffset(0), ClaOffset(9)]
            public double BTU;
            [ClaGroupOffset(0), ClaOffset(10)]
            public double CaseMult;
            [ClaGroupOffset(0), ClaOffset(11)]
            public double EnableNegTax;
            [ClaGroupOffset(0), ClaOffset(12)]
            public int IncrParent;
            [ClaGroupOffset(0), ClaOffset(13)]
            public int IncrChild;
            [ClaGroupOffset(0), ClaOffset(14)]
            public int PercDeplMeth;
            [ClaGroupOffset(0), ClaOffset(15)]
            public double PercDeplRate;
            [ClaGroupOffset(0), ClaOffset(16)]
            public int KillDateOn;
            [ClaGroupOffset(0), ClaOffset(17)]
            public int ParCutoffOn;
            [ClaGroupOffset(0), ClaOffset(18)]
            public int ParCutoffDate;
            [ClaGroupOffset(0), ClaOffset(19)]
            public int ParCutofLseId;
            [ClaGroupOffset(0), ClaOffset(20)]
            public double VolMult;
            [ClaGroupOffset(0), ClaOffset(21)]
            public int ParCutType;
            [ClaGroupOffset(0), ClaOffset(22)]
            public int DefTaxOff;
            [ClaGroupOffset(0), ClaOffset(23)]
            public double Gasco;
            [ClaGroupOffset(0), ClaOffset(24)]
            public double Waterco;
            [ClaGroupOffset(0), ClaOffset(25)]
            public double bhpzco;
            [ClaGroupOffset(0), ClaOffset(26)]
            public double ftpco;
            [ClaGroupOffset(0), ClaOffset(27)]
            public double oilco;
            [ClaGroupOffset(0), ClaOffset(28)]
            public double oilcutco;
            [ClaGroupOffset(0), ClaOffset(29)]
            public double recfactco;
            [ClaGroupOffset(0), ClaOffset(30)]
            public int GascoON;
            [ClaGroupOffset(0), ClaOffset(31)]
            public int WatercoON;
            [ClaGroupOffset(0), ClaOffset(32)]
            public int bhpzcoON;
            [ClaGroupOffset(0), ClaOffset(33)]
            public int ftpcoON;
            [ClaGroupOffset(0), ClaOffset(34)]
            public int oilcoON;
            [ClaGroupOffset(0), ClaOffset(35)]
            public int oilcutcoON;
            [ClaGroupOffset(0), ClaOffset(36)]
            public int recfactcoON;
            [ClaGroupOffset(0), ClaOffset(37)]
            public int RcmpPar;
            [ClaGroupOffset(0), ClaOffset(38)]
            public int RcmpOffset;
            [ClaGroupOffset(0), ClaOffset(39)]
            public int SevTaxMode;
            [ClaGroupOffset(0), ClaOffset(40)]
            public int AdvTaxMode;
            /// <summary>
            /// The only reference-typed field in the record. Clone and copy handle it apart from
            /// the value fields so that two records do not end up holding the same CSTRING object.
            /// </summary>
            [ClaGroupOffset(0), ClaOffset(41), ClaType(EClaType.CString), FieldValueType(EFieldValueType.Reference)]
            public CSTRING cur;
            [ClaGroupOffset(0), ClaOffset(42)]
            public double DisFact;
            [ClaGroupOffset(0), ClaOffset(43)]
            public int gasmodptr;
            [ClaGroupOffset(0), ClaOffset(44)]
            public int gasprunit;
            /// <summary>
            /// Compares as false before true in case 44 of __CLA___Compare.
            /// </summary>
            [ClaGroupOffset(0), ClaOffset(45)]
            public bool incrdone;

            public static System.Collections.Hashtable __CLA____FldExtNamesID = new System.Collections.Hashtable();
            /// <summary>
            /// Per-record integer set and read only through __CLA___SetAuxKey and
            /// __CLA___GetAuxKey; nothing in this class interprets it.
            /// </summary>
            private int __CLA___AuxKey;

            static __CLA_QGrp_EcoDataQ()
            {
            }

            /// <summary>
            /// Each of the three instance constructors runs the base constructor and then
            /// __CLA___ClaInit, so a new record always starts zeroed.
            /// </summary>
            public __CLA_QGrp_EcoDataQ(string pre): base(pre)
            {
                __CLA___ClaInit();
            }

            public __CLA_QGrp_EcoDataQ(string pre, ref uint offset, int sz): base(pre, ref offset, sz)
            {
                __CLA___ClaInit();
            }

            public __CLA_QGrp_EcoDataQ()
            {
                __CLA___ClaInit();
            }

            /// <summary>
            /// Resets every numeric field to 0 and incrdone to false, and gives cur a fresh CSTRING
            /// so that it is non-null right after construction.
            /// </summary>
            private void __CLA___ClaInit()
            {
                LseId = 0;
                InvInflation = 0;
                ExpInflation = 0;
                MaxYrs = 0;
                BtuPointer = 0;
                KillDate = 0;
                GroupKill = 0;
                GroupExtend = 0;
                BTU = 0;
                CaseMult = 0;
                EnableNegTax = 0;
                IncrParent = 0;
                IncrChild = 0;
                PercDeplMeth = 0;
                PercDeplRate = 0;
                KillDateOn = 0;
                ParCutoffOn = 0;
                ParCutoffDate = 0;
                ParCutofLseId = 0;
                VolMult = 0;
                ParCutType = 0;
                DefTaxOff = 0;
                Gasco = 0;
                Waterco = 0;
                bhpzco = 0;
                ftpco = 0;
                oilco = 0;
                oilcutco = 0;
                recfactco = 0;
                GascoON = 0;
                WatercoON = 0;
                bhpzcoON = 0;
                ftpcoON = 0;
                oilcoON = 0;
                oilcutcoON = 0;
                recfactcoON = 0;
                RcmpPar = 0;
                RcmpOffset = 0;
                SevTaxMode = 0;
                AdvTaxMode = 0;
                cur = new CSTRING(0);
                DisFact = 0;
                gasmodptr = 0;
                gasprunit = 0;
                incrdone = false;
            }

            /// <summary>
            /// Takes the base clone, then swaps in a CSTRING obtained from cur.Clone() rather than
            /// the instance this record holds, so that editing the clone's cur does not go through
            /// the original's object.
            /// </summary>
            public override CGroup __CLA____Clone()
            {
                 __CLA_QGrp_EcoDataQ obj = (__CLA_QGrp_EcoDataQ) base.__CLA____Clone();
                 obj.cur = (CSTRING) cur.Clone();
                return obj;
             }

             /// <summary>
             /// Field-by-field copy from another record of the same type, run after the base copy.
             /// A different type throws InvalidCastException at the cast.
             /// </summary>
             public override void ___CLA_CopyFrom(object grpFrom)
             {
                __CLA_QGrp_EcoDataQ f = (__CLA_QGrp_EcoDataQ) grpFrom;
                base.___CLA_CopyFrom(grpFrom);
                this.LseId = f.LseId;
                this.InvInflation = f.InvInflation;
                this.ExpInflation = f.ExpInflation;
                this.MaxYrs = f.MaxYrs;
                this.BtuPointer = f.BtuPointer;
                this.KillDate = f.KillDate;
                this.GroupKill = f.GroupKill;
                this.GroupExtend = f.GroupExtend;
                this.BTU = f.BTU;
                this.CaseMult = f.CaseMult;
                this.EnableNegTax = f.EnableNegTax;
                this.IncrParent = f.IncrParent;
                this.IncrChild = f.IncrChild;
                this.PercDeplMeth = f.PercDeplMeth;
                this.PercDeplRate = f.PercDeplRate;
                this.KillDateOn = f.KillDateOn;
                this.ParCutoffOn = f.ParCutoffOn;
                this.ParCutoffDate = f.ParCutoffDate;
                this.ParCutofLseId = f.ParCutofLseId;
                this.VolMult = f.VolMult;
                this.ParCutType = f.ParCutType;
                this.DefTaxOff = f.DefTaxOff;
                this.Gasco = f.Gasco;
                this.Waterco = f.Waterco;
                this.bhpzco = f.bhpzco;
                this.ftpco = f.ftpco;
                this.oilco = f.oilco;
                this.oilcutco = f.oilcutco;
                this.recfactco = f.recfactco;
                this.GascoON = f.GascoON;
                this.WatercoON = f.WatercoON;
                this.bhpzcoON = f.bhpzcoON;
                this.ftpcoON = f.ftpcoON;
                this.oilcoON = f.oilcoON;
                this.oilcutcoON = f.oilcutcoON;
                this.recfactcoON = f.recfactcoON;
                this.RcmpPar = f.RcmpPar;
                this.RcmpOffset = f.RcmpOffset;
                this.SevTaxMode = f.SevTaxMode;
                this.AdvTaxMode = f.AdvTaxMode;
                // Copies the text into this record's existing CSTRING instead of taking f's
                // reference, so the two records keep separate cur objects.
                cur.AssignString(f.cur);
                this.DisFact = f.DisFact;
                this.gasmodptr = f.gasmodptr;
                this.gasprunit = f.gasprunit;
                this.incrdone = f.incrdone;
            }

            /// <summary>
            /// Compares one field, chosen by idx, against the same field of grp. It returns the
            /// field type's CompareTo result: negative, zero or positive. idx follows the
            /// __CLA____FldNames order from 0 to 44.
            /// </summary>
            public int __CLA___Compare(IQRecord grp, int idx)
            {
                __CLA_QGrp_EcoDataQ f = (__CLA_QGrp_EcoDataQ) grp;
                int ret;
                switch (idx)
                {
                    case 0: 
                        // For example, LseId 3 against f.LseId 7 returns a negative value, and
                        // equal ids return 0.
                        ret = LseId.CompareTo(f.LseId);// LseId
                        break;
                    case 1: 
                        ret = InvInflation.CompareTo(f.InvInflation);// InvInflation
                        break;
                    case 2: 
                        ret = ExpInflation.CompareTo(f.ExpInflation);// ExpInflation
                        break;
                    case 3: 
                        ret = MaxYrs.CompareTo(f.MaxYrs);// MaxYrs
                        break;
                    case 4: 
                        ret = BtuPointer.CompareTo(f.BtuPointer);// BtuPointer
                        break;
                    case 5: 
                        ret = KillDate.CompareTo(f.KillDate);// KillDate
                        break;
                    case 6: 
                        ret = GroupKill.CompareTo(f.GroupKill);// GroupKill
                        break;
                    case 7: 
                        ret = GroupExtend.CompareTo(f.GroupExtend);// GroupExtend
                        break;
                    case 8: 
                        // double.CompareTo orders NaN below every other value and treats NaN as
                        // equal to itself, so NaN fields still sort consistently.
                        ret = BTU.CompareTo(f.BTU);// BTU
                        break;
                    case 9: 
                        ret = CaseMult.CompareTo(f.CaseMult);// CaseMult
                        break;
                    case 10: 
                        ret = EnableNegTax.CompareTo(f.EnableNegTax);// EnableNegTax
                        break;
                    case 11: 
                        ret = IncrParent.CompareTo(f.IncrParent);// IncrParent
                        break;
                    case 12: 
                        ret = IncrChild.CompareTo(f.IncrChild);// IncrChild
                        break;
                    case 13: 
                        ret = PercDeplMeth.CompareTo(f.PercDeplMeth);// PercDeplMeth
                        break;
                    case 14: 
                        ret = PercDeplRate.CompareTo(f.PercDeplRate);// PercDeplRate
                        break;
                    case 15: 
                        ret = KillDateOn.CompareTo(f.KillDateOn);// KillDateOn
                        break;
                    case 16: 
                        ret = ParCutoffOn.CompareTo(f.ParCutoffOn);// ParCutoffOn
                        break;
                    case 17: 
                        ret = ParCutoffDate.CompareTo(f.ParCutoffDate);// ParCutoffDate
                        break;
                    case 18: 
                        ret = ParCutofLseId.CompareTo(f.ParCutofLseId);// ParCutofLseId
                        break;
                    case 19: 
                        ret = VolMult.CompareTo(f.VolMult);// VolMult
                        break;
                    case 20: 
                        ret = ParCutType.CompareTo(f.ParCutType);// ParCutType
                        break;
                    case 21: 
                        ret = DefTaxOff.CompareTo(f.DefTaxOff);// DefTaxOff
                        break;
                    case 22: 
                        ret = Gasco.CompareTo(f.Gasco);// Gasco
                        break;
                    case 23: 
                        ret = Waterco.CompareTo(f.Waterco);// Waterco
                        break;
                    case 24: 
                        ret = bhpzco.CompareTo(f.bhpzco);// bhpzco
                        break;
                    case 25: 
                        ret = ftpco.CompareTo(f.ftpco);// ftpco
                        break;
                    case 26: 
                        ret = oilco.CompareTo(f.oilco);// oilco
                        break;
                    case 27: 
                        ret = oilcutco.CompareTo(f.oilcutco);// oilcutco
                        break;
                    case 28: 
                        ret = recfactco.CompareTo(f.recfactco);// recfactco
                        break;
                    case 29: 
                        ret = GascoON.CompareTo(f.GascoON);// GascoON
                        break;
                    case 30: 
                        ret = WatercoON.CompareTo(f.WatercoON);// WatercoON
                        break;
                    case 31: 
                        ret = bhpzcoON.CompareTo(f.bhpzcoON);// bhpzcoON
                        break;
                    case 32: 
                        ret = ftpcoON.CompareTo(f.ftpcoON);// ftpcoON
                        break;
                    case 33: 
                        ret = oilcoON.CompareTo(f.oilcoON);// oilcoON
                        break;
                    case 34: 
                        ret = oilcutcoON.CompareTo(f.oilcutcoON);// oilcutcoON
                        break;
                    case 35: 
                        ret = recfactcoON.CompareTo(f.recfactcoON);// recfactcoON
                        break;
                    case 36: 
                        ret = RcmpPar.CompareTo(f.RcmpPar);// RcmpPar
                        break;
                    case 37: 
                        ret = RcmpOffset.CompareTo(f.RcmpOffset);// RcmpOffset
                        break;
                    case 38: 
                        ret = SevTaxMode.CompareTo(f.SevTaxMode);// SevTaxMode
                        break;
                    case 39: 
                        ret = AdvTaxMode.CompareTo(f.AdvTaxMode);// AdvTaxMode
                        break;
                    case 40: 
                        // Compares the text of both CSTRINGs with string.CompareTo, which is
                        // culture-sensitive rather than ordinal.
                        ret = cur.ToString().CompareTo(f.cur.ToString());// cur
                        break;
                    case 41: 
                        ret = DisFact.CompareTo(f.DisFact);// DisFact
                        break;
                    case 42: 
                        ret = gasmodptr.CompareTo(f.gasmodptr);// gasmodptr
                        break;
                    case 43: 
                        ret = gasprunit.CompareTo(f.gasprunit);// gasprunit
                        break;
                    case 44: 
                        ret = incrdone.CompareTo(f.incrdone);// incrdone
                        break;
                    default:
                         // Any idx outside 0 to 44, such as 45 or -1, throws instead of returning
                         // a result.
                         throw new System.ArgumentOutOfRangeException();
                }
                return ret;
            }

            /// <summary>
            /// Stores the key exactly as given, with no validation.
            /// </summary>
            public void __CLA___SetAuxKey(int auxKey)
            {
                __CLA___AuxKey = auxKey;
            }
    
            public int __CLA___GetAuxKey()
            {
                return __CLA___AuxKey;
            }
    
            /// <summary>
            /// IQRecord-typed wrapper around __CLA____Clone, so the cur handling above also applies
            /// here.
            /// </summary>
            public IQRecord __CLA___Clone()
            {
                 return (IQRecord) __CLA____Clone();
            }
    
             /// <summary>
             /// Casts grp to CGroup, which throws if it is not one, and defers to the CGroup base
             /// copy.
             /// </summary>
             public void __CLA___CopyFrom(IQRecord grp)
             {
                base.__CLA_CopyFrom((CGroup) grp);
             }
    
            /// <summary>
            /// The path the queue-level __CLA_CopyFrom reaches through its (IClaClass) cast. It
            /// goes straight to the CGroup base copy.
            /// </summary>
            void IClaClass.__CLA_CopyFrom(object f)
            {
                base.__CLA_CopyFrom(f);
            }
            #endregion
        }
    }

    /// <summary>
    /// Queue of fixed 12-byte records, declared with ClaGroupSize(12) and ClaGroupOffset(0), whose
    /// working record is a __CLA_QGrp_ProdNeedsConvQ.
    /// </summary>
    [ClaGroupOffset(0), ClassType(EClassType.Queue), NotTypeOnly, ClaGroupSize(12)]
    internal class ProdNeedsConvQ : CQueue , IClaClass , IEnumerable<loadDataReader.ProdNeedsConvQ.__CLA_QGrp_ProdNeedsConvQ>
    {
        /// <summary>
        /// Same typed wrapping as EcoDataQ.GetEnumerator, yielding __CLA_QGrp_ProdNeedsConvQ
        /// records.
        /// </summary>
        public virtual System.Collections.Generic.IEnumerator<loadDataReader.ProdNeedsConvQ.__CLA_QGrp_ProdNeedsConvQ> GetEnumerator()
        {
            return RTLSupport.GetTypedEnumerator<__CLA_QGrp_ProdNeedsConvQ>(base.GetEnumerator());
        } 

        #region IClaClass
        public static System.String[] __CLA____FldNames = new System.String[]{};
        public static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();
    
        public ProdNeedsConvQ()
        {
            __CLA___ClaInit();
        }
    
        private void __CLA___ClaInit()
        {
            // Creates the working record with a null prefix. __CLA_RECORD and __CLA_CopyFrom
            // depend on it being present.
            m_rec = new __CLA_QGrp_ProdNeedsConvQ(null);
        }
    
        public new __CLA_QGrp_ProdNeedsConvQ __CLA_RECORD{get { return (__CLA_QGrp_ProdNeedsConvQ) m_rec;}}
    
        /// <summary>
        /// Base queue state first, then the record through its IClaClass copy. Any type other than
        /// ProdNeedsConvQ fails at the cast.
        /// </summary>
        public override void __CLA_CopyFrom(object grpFrom)
        {
            ProdNeedsConvQ f = (ProdNeedsConvQ) grpFrom;
            base.__CLA_CopyFrom(grpFrom);
            ((IClaClass) m_rec).__CLA_CopyFrom(f.m_rec);
        }
    
        public override PropertyDescriptorCollection __CLA___GetTypeProperties(System.Type tp)
        {
             return RTL.CDataBindingSupport.GenPropertyList(tp);
        }
        #endregion
    
        /// <summary>
        /// Three-int record with an explicit byte layout. The 12 in ClaGroupSize matches
        /// __CLA___GetSize and the span written by __CLA____Store.
        /// </summary>
        [ClassType(EClassType.Normal), ClaGroupSize(12), ClaGroupOffset(0)]
        public new class __CLA_QGrp_ProdNeedsConvQ : CGroup , IQRecord , IClaClass
        {
            #region IClaClass
            public static System.String[] __CLA____FldNames = new System.String[]{"Pcode", "CorpProductId", "ProdType"};
            public static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();

            /// <summary>
            /// ClaGroupOffset values 0, 4 and 8 are the byte positions that __CLA____Store and
            /// __CLA____Retrieve use relative to their starting offset.
            /// </summary>
            [ClaGroupOffset(0), ClaOffset(1)]
            public int Pcode;
            [ClaGroupOffset(4), ClaOffset(2)]
            public int CorpProductId;
            [ClaGroupOffset(8), ClaOffset(3)]
            public int ProdType;

            public static System.Collections.Hashtable __CLA____FldExtNamesID = new System.Collections.Hashtable();
            private int __CLA___AuxKey;

            static __CLA_QGrp_ProdNeedsConvQ()
            {
            }

            public __CLA_QGrp_ProdNeedsConvQ(string pre): base(pre)
            {
                __CLA___ClaInit();
            }

            public __CLA_QGrp_ProdNeedsConvQ(string pre, ref uint offset, int sz): base(pre, ref offset, sz)
            {
                __CLA___ClaInit();
            }

            public __CLA_QGrp_ProdNeedsConvQ()
            {
                __CLA___ClaInit();
            }

            /// <summary>
            /// Zeroes the three fields, stepping a local offset from m_offset by 4 per field to
            /// follow the 0, 4 and 8 layout.
            /// </summary>
            private void __CLA___ClaInit()
            {
                uint __CLA_____offset = m_offset;
                Pcode = 0;//Pcode
                RTLSupport.ModOffset(ref __CLA_____offset, 4);
                CorpProductId = 0;//CorpProductId
                RTLSupport.ModOffset(ref __CLA_____offset, 4);
                ProdType = 0;//ProdType
                RTLSupport.ModOffset(ref __CLA_____offset, 4);
            }

            /// <summary>
            /// No reference-typed fields here, so the base clone is returned without any further
            /// fix-up.
            /// </summary>
            public override CGroup __CLA____Clone()
            {
                 __CLA_QGrp_ProdNeedsConvQ obj = (__CLA_QGrp_ProdNeedsConvQ) base.__CLA____Clone();
                return obj;
             }

             public override void ___CLA_CopyFrom(object grpFrom)
             {
                __CLA_QGrp_ProdNeedsConvQ f = (__CLA_QGrp_ProdNeedsConvQ) grpFrom;
                base.___CLA_CopyFrom(grpFrom);
                this.Pcode = f.Pcode;
                this.CorpProductId = f.CorpProductId;
                this.ProdType = f.ProdType;
            }

            /// <summary>
            /// Writes the three ints in declaration order, 4 bytes each, and returns the offset
            /// just past them. Starting at 0 puts Pcode at 0, CorpProductId at 4 and ProdType at 8,
            /// and returns 12. Any change to this order must be mirrored in __CLA____Retrieve.
            /// </summary>
            public int __CLA____Store(CGroupBuffer __buf, int __CLA___offset)
            {
                __buf.SetSystem_Int32(Pcode, __CLA___offset);//Pcode
                __CLA___offset += 4;
                __buf.SetSystem_Int32(CorpProductId, __CLA___offset);//CorpProductId
                __CLA___offset += 4;
                __buf.SetSystem_Int32(ProdType, __CLA___offset);//ProdType
                __CLA___offset += 4;
                return __CLA___offset;
            }

            /// <summary>
            /// Reads the fields back from the same positions __CLA____Store used and returns the
            /// offset past the last one, for example 0 in and 12 out.
            /// </summary>
            public int __CLA____Retrieve(CGroupBuffer __buf, int __CLA___offset)
            {
                __buf.GetSystem_Int32(ref Pcode, __CLA___offset);//Pcode
                __CLA___offset += 4;
                __buf.GetSystem_Int32(ref CorpProductId, __CLA___offset);//CorpProductId
                __CLA___offset += 4;
                __buf.GetSystem_Int32(ref ProdType, __CLA___offset);//ProdType
                __CLA___offset += 4;
                // Raised only after all three fields are read, so listeners never see a
                // half-loaded record.
                OnPropertyChanged();
                return __CLA___offset;
            }

            /// <summary>
            /// Sums 4 bytes per int field to give 12, the same value as ClaGroupSize and as the
            /// span of __CLA____Store.
            /// </summary>
            public override int __CLA___GetSize()
            {
                int __CLA___size = 0;
                __CLA___size += 4;//Pcode
                __CLA___size += 4;//CorpProductId
                __CLA___size += 4;//ProdType
                return __CLA___size;
            }

            /// <summary>
            /// Stores the record at the start of the buffer, at offset 0.
            /// </summary>
            public override void __CLA___Store(CGroupBuffer __buf)
            {
                __CLA____Store(__buf, 0);
            }

            /// <summary>
            /// Loads the record from the start of the buffer, at offset 0, and so also raises the
            /// property-changed notification.
            /// </summary>
            public override void __CLA___Retrieve(CGroupBuffer __buf)
            {
                __CLA____Retrieve(__buf, 0);
            }

            /// <summary>
            /// idx 0, 1 and 2 select Pcode, CorpProductId and ProdType, as in __CLA____FldNames.
            /// The result is the int CompareTo sign, and any other idx throws
            /// ArgumentOutOfRangeException.
            /// </summary>
            public int __CLA___Compare(IQRecord grp, int idx)
            {
                __CLA_QGrp_ProdNeedsConvQ f = (__CLA_QGrp_ProdNeedsConvQ) grp;
                int ret;
                switch (idx)
                {
                    case 0: 
                        ret = Pcode.CompareTo(f.Pcode);// Pcode
                        break;
                    case 1: 
                        ret = CorpProductId.CompareTo(f.CorpProductId);// CorpProductId
                        break;
                    case 2: 
                        ret = ProdType.CompareTo(f.ProdType);// ProdType
                        break;
                    default:
                         throw new System.ArgumentOutOfRangeException();
                }
                return ret;
            }

            public void __CLA___SetAuxKey(int auxKey)
            {
                __CLA___AuxKey = auxKey;
            }
    
            public int __CLA___GetAuxKey()
            {
                return __CLA___AuxKey;
            }
    
            public IQRecord __CLA___Clone()
            {
                 return (IQRecord) __CLA____Clone();
            }
    
             public void __CLA___CopyFrom(IQRecord grp)
             {
                base.__CLA_CopyFrom((CGroup) grp);
             }
    
            void IClaClass.__CLA_CopyFrom(object f)
            {
                base.__CLA_CopyFrom(f);
            }
            #endregion
        }
    }
}
