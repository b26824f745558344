/*
 * Pairs 32 columns of case-over static data, each with a public static ordinal (…Pos) and a name
 * constant (…Lbl) of the same stem. The ordinals have no initializer, so all read 0 until
 * assigned, and because they are shared statics an assignment is seen by every caller. The columns
 * cover template static variables, model deck segments, model and ld_ link dates, and case-over
 * segments and link dates.
 */
using System;
using System.Linq;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    public static class CaseOverStaticConst
    {
        //male sure the output statements match the order and columns from the calculation itself
        // Must be public so that I can check it with the ResultClassOk method
        /// <summary>
        /// column position of ModelCashTemplateId 
        /// </summary>
        public static int ModelCashTemplateIdPos;
        /// <summary>
        /// Column position of Corp Static Variable Id
        /// </summary>
        public static int CorpStaticVariableIdPos;
        /// <summary>
        /// Column position of Static variable lable
        /// </summary>
        public static int StaticVariableLabelPos;
        /// <summary>
        /// column position of Type of field
        /// </summary>
        public static int TypeOfPos;
        /// <summary>
        /// column position of CanOverride Id
        /// </summary>
        public static int CanOverridePos;
        /// <summary>
        /// column position of xmal
        /// </summary>
        public static int xmalPos;
        /// <summary>
        /// column position of Model Id
        /// </summary>
        public static int  ModelDeckIdPos;
        /// <summary>
        /// Model deck segment group: segment id, sequence, length and value ordinals, named by the
        /// "Model ..." labels below.
        /// </summary>
        public static int ModelDeckSegmentIdPos;
        public static int SequencePos;        
        public static int LengthPos;       
        public static int SegmentValuePos;
        /// <summary>
        /// These six model-prefixed link-date ordinals have an ld_-prefixed twin set below with the
        /// same stems; the two sets use different label values, so each points at its own column.
        /// </summary>
        public static int modelCaseCaseIdPos;
        public static int modelLinkTypePos;
        public static int modelOffsetPos;
        public static int modelProductIdPos;
        public static int modelLinkSegmentPos;
        public static int modelCumValPos;
        /// <summary>
        /// The case-over segment group mirrors the model segment group (model id, segment id,
        /// sequence, length, value) under "Case Over ..." labels.
        /// </summary>
        public static int CaseOverModelIdPos;
        public static int CaseOverSegmentIdPos;
        public static int CaseOverSequencePos;
        public static int CaseOverLengthPos;
        public static int CaseOverValuePos;
        public static int ld_CaseCaseIdPos;
        public static int ld_LinkTypePos;
        public static int ld_OffsetPos;
        public static int ld_ProductIdPos;
        public static int ld_LinkSegmentPos;
        public static int ld_CumValPos;
        /// <summary>
        /// LinkDateId and LinkDate are named by the modelLinkDateId and modelLinkDate labels, not
        /// by an ld_ label.
        /// </summary>
        public static int LinkDateIdPos;
        public static int LinkDatePos ;
        public static int CaseOverLinkDateIdPos;
        public static int CaseOverLinkDatePos;

        #region Labels

        public const string ModelCashTemplateIdLbl       = "ModelCashTemplateId";
        public const string CorpStaticVariableIdLbl     = "CorpStaticVariableId";
        public const string StaticVariableLabelLbl      = "Static Variable Label";
        public const string TypeOfLbl                   = "Type Of";
        public const string CanOverrideLbl              = "CanOverride";
        public const string xmalLbl                     = "xmal";
        /// <summary>
        /// ModelDeckIdPos is named "Model Id"; the label text, not the identifier, is the column
        /// name.
        /// </summary>
        public const string ModelDeckIdLbl                 = "Model Id";       
        public const string ModelDeckSegmentIdLbl = "Model Segment Id";
        public const string SequenceLbl = "Model Segment Sequence";
        public const string LengthLbl = "Model Length";
        public const string SegmentValueLbl = "Model Value";
        /// <summary>
        /// The value ends in lowercase "id" while the identifier ends in "IdLbl"; the
        /// ld_CaseCaseIdLbl value follows the same case pattern.
        /// </summary>
        public const string modelCaseCaseIdLbl = "modelCaseCaseid";
        public const string modelLinkTypeLbl = "modellinkType";
        public const string modelOffsetLbl = "modeloffSet";
        public const string modelProductIdLbl = "modelproductId";
        public const string modelLinkSegmentLbl = "modelLinkSegment";
        public const string modelCumValLbl = "modelCumVal";
        public const string CaseOverModelIdLbl = "Case Over ModelId";
        public const string CaseOverSegmentIdLbl = "Case Over Segment Id";
        public const string CaseOverSequenceLbl = "Case Over Sequence";
        public const string CaseOverLengthLbl = "Case Over Length";
        public const string CaseOverValueLbl = "Case Over Value";
        public const string LinkDateIdLbl = "modelLinkDateId";
        public const string LinkDateLbl = "modelLinkDate";
        public const string CaseOverLinkDateIdLbl = "case over LinkDateId";
        /// <summary>
        /// This identifier ends in lowercase "lbl", unlike every other label here, so a search for
        /// "CaseOverLinkDateLbl" misses it.
        /// </summary>
        public const string CaseOverLinkDatelbl = "case over LinkDate";
        public const string ld_CaseCaseIdLbl = "ld_CaseCaseid";
        public const string ld_LinkTypeLbl = "ld_linkType";
        public const string ld_OffsetLbl = "ld_offSet";
        public const string ld_ProductIdLbl = "ld_productId";
        public const string ld_LinkSegmentLbl = "ld_LinkSegment";
        public const string ld_CumValLbl = "ld_CumVal";
        #endregion
    }
}
