/*
 * Holds the settings of one graphed product as a mutable value type: ids, display colors, units,
 * projection and history bases, date ranges and volumes. Clear resets it to sentinel values. For
 * most fields these are -1 for ids, false for flags, None for enums and CurrentUser.DefaultDate
 * for dates. Equality and hashing look only at CaseCaseId. Sorting orders by CorpProductId and
 * then CorpScenarioId, so two values that compare as 0 need not be equal.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

using PRIVARA.Common;


namespace PRIVARA.PhdSql.Tables
{
	/// <summary>
	/// As a struct, each assignment or list indexer read yields a copy, so calling Clear or setting
	/// a property on that copy leaves the stored value unchanged.
	/// </summary>
	public struct GraphProductInfoStruc : IEquatable<GraphProductInfoStruc>, IComparer<GraphProductInfoStruc>, IComparable<GraphProductInfoStruc>
	{
		public int prodNdx { get; set; }

		public int CorpProductId { get; set; }

		public GraphProdTypeEnum ProdType { get; set; }

		public bool IsCashFormula { get; set; }
		public int ZoneId { get; set; }

		public int QualifierId { get; set; }

		public int CaseCaseId { get; set; }

		/// <summary>
		/// The colors are plain fields rather than properties; Clear sets both to Purple.
		/// </summary>
		public Color ProductColor;
		public Color PrintColor;

		public int ProductLine { get; set; }

		public int ProductPLine { get; set; }

		public int ProductSymbol { get; set; }

		public int UnitsD { get; set; }

		public int BaseUnitsD { get; set; }

		public int UnitsN { get; set; }

		public int BaseUnitsN { get; set; }

		public bool ProjHasPrecedence { get; set; }

		public bool ProjOverHist { get; set; }

		public string ProductLabel { get; set; }

		public bool HistSym { get; set; }

		public bool ProjSym { get; set; }

		public int CumXProd { get; set; }
		public bool LockMajEUR { get; set; }

		public History_BasisEnum TypeHist { get; set; }

		public ProjectionBasisEnum ProjectionBasis { get; set; }

		public Product_TypesEnum ProductType { get; set; }

		public DateTime MinProjDate { get; set; }

		public DateTime MaxProjDate { get; set; }

		public DateTime MinFormDate { get; set; }

		public DateTime MaxFormDate { get; set; }

		public double OrigUlt { get; set; }

		public double OrigCum { get; set; }

		public double EurVol { get; set; }

		public int DecimalPoints { get; set; }

		public DateTime Eop { get; set; }

		public DateTime Sop { get; set; }

		public int ModelsProjectionId { get; set; }

		public bool NeedsUpdate { get; set; }

		public int CorpScenarioId { get; set; }

		public int ModelPhaseProductId { get; set; }

		public int CaseProductId { get; set; }

		public int CaseBasisId { get; set; }

		public int CaseQualifeirProductId { get; set; }

		public int CaseProjectionQualifierId { get; set; }

		public bool IsPublished { get; set; }

		public int ChangedMap { get; set; }

		public int CorpStreamCategoryId { get; set; }

		public int CorpStreamId { get; set; }

		public Stream_InterestEnum StreamInterest { get; set; }

		public int SaveQualifierId { get; set; }

		public bool IsMouseMove { get; set; }

		public DateTime ParentEcl { get; set; }

		public RecordStatus Status { get; set; }

		/// <summary>
		/// A default value holds zeros and a null ProductLabel, while Clear gives -1 ids, an empty
		/// label and DefaultDate dates. CorpStreamId goes to 0 and StreamInterest to Int_Gross
		/// rather than to a -1 or None sentinel.
		/// </summary>
		public void Clear()
		{
			prodNdx = -1;
			CorpProductId = -1;
			ProdType = GraphProdTypeEnum.None;
			IsCashFormula = false;
			ZoneId = -1;
			QualifierId = -1;
			CaseCaseId = -1;
			ProductColor = System.Windows.Media.Colors.Purple;
			PrintColor = System.Windows.Media.Colors.Purple;

			ProductLine = -1;
			ProductPLine = -1;
			ProductSymbol = -1; ;
			UnitsD = -1;
			BaseUnitsD = -1;
			BaseUnitsN = -1;
			UnitsN = -1;

			ProjHasPrecedence = false;
			ProjOverHist = false;
			ProductLabel = string.Empty;
			HistSym = false;
			ProjSym = false;
			CumXProd = -1;
			LockMajEUR = false;

			TypeHist = History_BasisEnum.None;
			ProjectionBasis = ProjectionBasisEnum.None;
			ProductType = Product_TypesEnum.None;
			MinProjDate = CurrentUser.DefaultDate;
			MaxProjDate = CurrentUser.DefaultDate;
			MinFormDate = CurrentUser.DefaultDate;
			MaxFormDate = CurrentUser.DefaultDate;
			OrigUlt = 0.0;
			OrigCum = 0.0;
			EurVol = 0.0;
			DecimalPoints = 0;
			Eop = CurrentUser.DefaultDate;
			Sop = CurrentUser.DefaultDate;
			CorpScenarioId = -1;
			NeedsUpdate = false;
			CorpStreamId = 0;
			StreamInterest = Stream_InterestEnum.Int_Gross;
			SaveQualifierId = -1;
			IsMouseMove = false;
			Status = RecordStatus.Clean;
		}

		public override bool Equals(object struc)
		{
			return this.Equals((GraphProductInfoStruc)struc);
		}

		public static bool operator ==(GraphProductInfoStruc leftSide, GraphProductInfoStruc rightSide)
		{
			return leftSide.Equals(rightSide);

		}

		public static bool operator !=(GraphProductInfoStruc leftSide, GraphProductInfoStruc rightSide)
		{
			return !leftSide.Equals(rightSide);
		}
		public override string ToString()
		{
			return string.Empty;
		}

		/// <summary>
		/// Hashes only CaseCaseId, as Equals compares, so values sharing a case id land in the same
		/// Dictionary or HashSet bucket whatever their other fields.
		/// </summary>
		public override int GetHashCode()
		{
			return CaseCaseId.GetHashCode();
		}

		// Implement IEquatable<GraphProductInfoStruc> Interface
		public bool Equals(GraphProductInfoStruc struc)
		{
			bool retBool = (true);

			if (this.CaseCaseId != struc.CaseCaseId)
				return false;

			return retBool;
		}

		//Implement IComparable<GraphProductInfoStruc>
		public int CompareTo(GraphProductInfoStruc ls)
		{
			return Compare(this, ls);
		}

		//Implement IComparer<GraphProductInfoStruc>
		public int Compare(GraphProductInfoStruc ls, GraphProductInfoStruc rs)
		{
			int retInt = 0;
			//don't forget to always compare cp then cs
			retInt = ls.CorpProductId.CompareTo(rs.CorpProductId);

			if (retInt == 0)
				retInt = ls.CorpScenarioId.CompareTo(rs.CorpScenarioId);

			return retInt;
		}
	}
}
