/*
 * Builds fixed lookup tables that map case types, product types and integer basis codes to display
 * text. The static constructor runs once, before any field is first read, and fills every table. A
 * lookup by indexer with a key not listed throws KeyNotFoundException, so callers need TryGetValue
 * or ContainsKey for codes outside these sets.
 */
using System.Collections.Generic;

namespace PRIVARA.Common
{
	public static class Dictionaries
	{
		public static readonly Dictionary<CaseType, string> CaseTypeDictionary;

		public static readonly Dictionary<int, string> ProjectionBasis;

		/// <summary>
		/// Unlike the first two tables, this field and ProductType are not readonly, so other code
		/// can replace the whole dictionary.
		/// </summary>
		public static Dictionary<int, string> HistoryBasis;

		public static Dictionary<Product_TypesEnum, string> ProductType;

		/// <summary>
		/// Each dictionary must exist before its Initialize method runs, because those methods only
		/// call Add on the field.
		/// </summary>
		static Dictionaries()
		{
			CaseTypeDictionary = new Dictionary<CaseType, string>();
			ProjectionBasis = new Dictionary<int, string>();
			HistoryBasis = new Dictionary<int, string>();
			ProductType = new Dictionary<Product_TypesEnum, string>();
			InitializeCaseTypeDictionary();
			InitializeHistoryBasisDictionary();
			InitializeProductTypeDictionary();
			InitializeProjectionBasisDictionary();
		}

		/// <summary>
		/// Add throws ArgumentException on a repeated key, so listing a case type twice here makes
		/// the static constructor fail and the class unusable.
		/// </summary>
		private static void InitializeCaseTypeDictionary()
		{
			CaseTypeDictionary.Add(CaseType.StandardCase, "Standard Case");
			CaseTypeDictionary.Add(CaseType.Plant, "Plant");
			CaseTypeDictionary.Add(CaseType.Platform, "Platform");
			CaseTypeDictionary.Add(CaseType.NormCurve, "Norm. Curve");
			CaseTypeDictionary.Add(CaseType.SumPlot, "Sum Plot");
			CaseTypeDictionary.Add(CaseType.Unit, "Unit");
			CaseTypeDictionary.Add(CaseType.RingfenceUnit, "Ringfence Unit");
			CaseTypeDictionary.Add(CaseType.IncomeTaxGroup, "Income Tax Group");
			CaseTypeDictionary.Add(CaseType.WaterFlood, "WaterFlood");
			CaseTypeDictionary.Add(CaseType.Extention, "Extention");
			CaseTypeDictionary.Add(CaseType.Incremental, "Incremental");
			CaseTypeDictionary.Add(CaseType.Recompletion, "Recompletion");
		}

		private static void InitializeProjectionBasisDictionary()
		{
			ProjectionBasis.Add(1, "Time");
			ProjectionBasis.Add(2, "Cumulative");
			ProjectionBasis.Add(3, "Formula");
		}

		private static void InitializeHistoryBasisDictionary()
		{
			// None uses key -1 rather than 0, so a history basis of 0 has no entry.
			HistoryBasis.Add(-1, "None");
			HistoryBasis.Add(1, "Scheduled");
			HistoryBasis.Add(2, "Formula");
		}

		private static void InitializeProductTypeDictionary()
		{
			ProductType.Add(Product_TypesEnum.None, "None");
			ProductType.Add(Product_TypesEnum.Gas, "Volume (Gas)");
			ProductType.Add(Product_TypesEnum.Non_Gas, "Volume (Non-Gas)");
			ProductType.Add(Product_TypesEnum.Scalar, "Scalar");
			ProductType.Add(Product_TypesEnum.Ratio, "Ratio");
			ProductType.Add(Product_TypesEnum.TestProduct, "Test Product");
			// The text here does not follow the enum name, so labels cannot be built from enum
			// names.
			ProductType.Add(Product_TypesEnum.Cash, "Custom Fiscal Term");
			ProductType.Add(Product_TypesEnum.Pseudo, "Pseudo");
		}
	}
}
