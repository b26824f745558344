using System;
using System.Linq;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    /// <summary>
    /// This static class holds all of the columnt positions and labels for a remote data return containing case ownership data
    /// </summary>
    static class CaseOwnershipConst
    {
        #region positions

        /// <summary>
        /// Column position of case ownership ID
        /// </summary>
        internal static int CaseOwnershipIdPos;        
        /// <summary>
        /// Column position of case ID
        /// </summary>
        internal static int CaseCaseIdPos;
        /// <summary>
        /// Column position of case ownership billing
        /// </summary>
        internal static int CorpQualifierIdPos;       
        /// <summary>
        /// Column position of ownership list in hte order of its application
        /// </summary>
        internal static int SequencePos;        
        /// <summary>
        /// column position of fk bit of whether or not there is a reversion
        /// </summary>
        internal static int ReversionTypePos;
        /// <summary>
        /// column position of double CorpWiId
        /// </summary>
        internal static int WiPos;        
        /// <summary>
        /// column position of double CorpRiId
        /// </summary>
        internal static int RiPos;
        /// <summary>
        /// column position of double CorpNriId
        /// </summary>
        internal static int NriPos;        
        /// <summary>
        /// column position of double CorpNpiId
        /// </summary>
        internal static int NpiPos;        
        /// <summary>
        /// column position of DiscountRate double 
        /// </summary>
        internal static int DiscountRatePos ;
        /// <summary>
        /// column position of double InterestRate
        /// </summary>
        internal static int InterestRatePos;        
        /// <summary>
        /// column position of include investments column
        /// </summary>
        internal static int IncludeInvestmentsPos;        
        /// <summary>
        /// column position of ReversionValue column
        /// </summary>
        internal static int ReversionValuePos;
        /// <summary>
        /// column position of interest type id
        /// </summary>
        internal static int InterestTypePos;
        /// <summary>
        /// column position of corp product id
        /// </summary>
        internal static int CorpProductIdPos;
        /// <summary>
        /// column position of Orri 
        /// </summary>
        internal static int ORRIPos ;
        /// <summary>
        /// column position of NPIAdjNetVolume
        /// </summary>
        internal static int NPIAdjNetVolumePos;
        /// <summary>
        /// column position of Action
        /// </summary>
        internal static int ActionPos;
        /// <summary>
        /// position of the product label
        /// </summary>
        internal static int ProductLabelPos;
        /// <summary>
        /// position of Corp Linkdate
        /// </summary>
        internal static int CorpLinkDateIdPos;

        #endregion

        #region Labels & Fields

        /// <summary>
        /// column position of case ownership ID label
        /// </summary>
        internal const string CaseOwnershipIdLbl = "CaseOwnershipId";
        /// <summary>
        /// column position of case ID label
        /// </summary>
        internal const string CaseCaseIdLbl ="CaseCaseId";        
        /// <summary>
        /// column position of case ownership billing label
        /// </summary>
        internal const string CorpQualifierIdLbl = "CorpQualifierId";        
        /// <summary>
        /// column position of ownership list in the order of its application label
        /// </summary>
        internal const string SequenceLbl = "Sequence";        
        /// <summary>
        /// position of the reversion type value label
        /// </summary>
        internal const string ReversionTypeLbl = "ReversionType";
        /// <summary>
        /// column position of reversion date label
        /// </summary>
        internal const string ResolvedDateLbl = "ResolvedDate";        
        /// <summary>
        /// column position of double DeFacto Overide value label
        /// </summary>
        internal const string WiLbl = "Owner Wi";        
        /// <summary>
        /// column position of double DeFacto Overide value label
        /// </summary>
        internal const string RiLbl = "Owner Ri";
        /// <summary>
        /// column position of double DeFacto Overide value label
        /// </summary>
        internal const string NriLbl = "Owner Nri";        
        /// <summary>
        /// column position of double DeFacto Overide value label
        /// </summary>
        internal const string NpiLbl = "Owner Npi";        
        /// <summary>
        /// discount rate cap per mmOwnerCond label
        /// </summary>
        internal const string DiscountRateLbl = "DiscountRate";        
        /// <summary>
        /// interest rate dtd per mmOwnerCond label
        /// </summary>
        internal const string InterestRateLbl = "InterestRate";        
        /// <summary>
        /// include Investments label
        /// </summary>
        internal const string IncludeInvestmentsLbl = "IncludeInvestments";        
        /// <summary>
        /// reversion Value label
        /// </summary>
        internal const string ReversionValueLbl = "ReversionValue";
        /// <summary>
        /// interest Type Label
        /// </summary>
        internal const string InterestTypeLbl = "InterestType";
        /// <summary>
        /// Corp Product Id Label
        /// </summary>
        internal const string CorpProductIdLbl    = "CorpProductId";
        /// <summary>
        /// double ORRI label 
        /// </summary>
        internal const string ORRILbl = "Owner Orri";
        /// <summary>
        /// double  NPIAdjNetVolume label
        /// </summary>
        internal const string NPIAdjNetVolumeLbl = "NPIAdjNetVolume";
        /// <summary>
        /// int Action label
        /// </summary>
        internal const string ActionLbl = "Action";
        /// <summary>
        /// product label
        /// </summary>
        internal const string ProductLabelLbl = "ProductLabel";
        /// <summary>
        /// string Corp Linkdate for this ownership
        /// </summary>
        internal const string CorpLinkDateIdLbl ="co_LinkDateId";
        #endregion

        #region Default positions
        /// <summary>
        /// column position of ownership list in hte order of its application
        /// </summary>
        internal static int defSequencePos;
        /// <summary>
        /// column position of fk bit of whether or not there is a reversion
        /// </summary>
        internal static int defReversionTypePos;      
        /// <summary>
        /// column position of double CorpWiId
        /// </summary>
        internal static int defwiPos;        
        /// <summary>
        /// column position of double CorpRiId
        /// </summary>
        internal static int defRIPos;
        /// <summary>
        /// column position of double CorpNriId
        /// </summary>
        internal static int defNRIPos;        
        /// <summary>
        /// column position of double CorpNpiId
        /// </summary>
        internal static int defNPIPos;        
        /// <summary>
        /// column position of discount rate from default interest
        /// </summary>
        internal static int defDiscountRatePos;        
        /// <summary>
        /// column position of interest rate from default
        /// </summary>
        internal static int defInterestRatePos;        
        /// <summary>
        /// column position of Default Include Investment
        /// </summary>
        internal static int defIncludeInvestmentsPos;
        /// <summary>
        /// column position of Default interest type
        /// </summary>
        internal static int defInterestTypePos;
        /// <summary>
        /// column position of default reversion
        /// </summary>
        internal static int defReversionValuePos;
        /// <summary>
        /// column position of default corp product id
        /// </summary>
        internal static int defCorpProductIdPos;
        /// <summary>
        /// column position of default orri
        /// </summary>
        internal static int defORRIPos;
        /// <summary>
        /// column position of default volume
        /// </summary>
        internal static int defNPIAdjNetVolumePos;
        /// <summary>
        /// column position of default action
        /// </summary>
        internal static int defActionPos;
        #endregion

        #region Default Labels
        /// <summary>
        /// column position of ownership list in hte order of its application
        /// </summary>
        internal const string defSequenceLbl = "Sequence";        
        /// <summary>
        /// column position of fk bit of whether or not there is a reversion
        /// </summary>
        internal const string defReversionTypeLbl = "ReversionType";       
        /// <summary>
        /// column position of double CorpWiId
        /// </summary>
        internal const string defwiLbl = "wi";        
        /// <summary>
        /// column position of double CorpRiId
        /// </summary>
        internal const string defRILbl = "ri";
        /// <summary>
        /// column position of double CorpNriId
        /// </summary>
        internal const string defNRILbl = "nri";        
        /// <summary>
        /// column position of double CorpNpiId
        /// </summary>
        internal const string defNPILbl = "npi";        
        /// <summary>
        /// column position of discount rate from default interest
        /// </summary>
        internal const string defDiscountRateLbl= "DiscountRate";        
        /// <summary>
        /// column position of interest rate from default interest
        /// </summary>
        internal const string defInterestRateLbl = "InterestRate";        
        /// <summary>
        /// column position of Default Include Investment
        /// </summary>
        internal const string defIncludeInvestmentsLbl = "IncludeInvestments";
        /// <summary>
        /// valu of reversion
        /// </summary>
        internal const string defReversionValueLbl = "ReversionValue";
        /// <summary>
        /// Column position of Interest type
        /// </summary>
        internal const string defInterestTypeLbl = "InterestType";
        /// <summary>
        /// column position of corp Product ID
        /// </summary>
        internal const string defCorpProductIdLbl = "CorpProductId";
        /// <summary>
        /// column position of default orri
        /// </summary>
        internal const string defORRILbl = "ORRI";
        /// <summary>
        /// column position of default volume
        /// </summary>
        internal const string defNPIAdjNetVolumeLbl = "NPIAdjNetVolume";
        /// <summary>
        /// column position of default action
        /// </summary>
        internal const string defActionLbl = "Action";
        #endregion



    }
}
