/*
 * Groups, as public fields, one product's values used for graph titles. These are ids and stream
 * interest, product and qualifier text, projection basis and segment type, and decimal and segment
 * counts. They also include cum, EUR and remaining volumes, initial and as-of decline parameters,
 * rates, units, first-segment dates, in-place volume and recovery factor. As a struct it is copied
 * on assignment, so setting a field on a copy leaves the original unchanged.
 */
using PRIVARA.Common;
using System;

namespace PRIVARA.Graphics
{
    public struct GraphTitlesInfoStruct
    {
        public int PCode;
        public int ZoneID;
        public int CorpQualifierId;
        public int ScenarioId;
        public int StreamId;
        public Stream_InterestEnum CorpStreamInterestId;
        public GraphProdTypeEnum ProductDataType;
        public DateTime OperationTimeStamp;
        public string ProdDesc;
        public string QualifierDesc;
        public ProjectionBasisEnum ProjectionBasis;
        public Projection_TypesEnum SegmentType;

        public int DecimalPts;
        public int Segments;
        public int AsOfSegment;
        public string FormulaStr;

        public int CumXProd;
        public double OrigCum;
        public double OrigUlt;
        public double OrigRem;
        public double Cumi;
        public double Cumf;
        public double CumVol;
        public double EurVol;
        public double RemVol;

        public double BFactor;
        public double Decline;
        public double DMin;

        public double BFactorAsOf;
        public double DeclineAsOf;

        public double QAct;
        public double QAsOf;
        public double QAsofAct;
        public double QEcl;
        public double Qi;
        public double Qf;

        public int Units;
        public int UnitsCategory;
        public int CumUnits;

        /// <summary>
        /// A default struct leaves these dates at DateTime.MinValue and the string fields null, so
        /// readers cannot tell unset values from set ones without checking.
        /// </summary>
        public DateTime StartOfSeg1;
        public DateTime EndOfSeg1;

        /// <summary>
        /// Oil in place volume
        /// </summary>
        public double OGIP;

        /// <summary>
        /// Recovery factor for the product. Percentage is from Corp_AdjMethods.AdjMethodName column where AdjMethodUnit=2 and AdjMethodEstimateAttribute = 13
        /// </summary>
        public double RF;
    }
}
