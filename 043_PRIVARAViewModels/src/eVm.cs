/*
 * Display labels for in-place volumes, recovery factors, saturations, thickness, drainage and
 * reservoir conditions; the class is internal to this assembly.
 */
namespace PRIVARA.ViewModels
{
	static class eVm
	{
		public const string OrigGasInPlace = "Original Gas in Place";
		public const string OrigOilInPlace = "Original Oil in Place";
		public const string GasRecoveryFactor = "Gas Recovery Factor";
		public const string OilRecoveryFactor = "Oil Recovery Factor";
		public const string Porosity = "Porosity";
		public const string OilSaturation = "Oil Saturation";
		public const string GasSaturation = "Gas Saturation";
		public const string WaterSaturation = "Water Saturation";
		public const string Thickness = "Thickness";
		public const string Drainage = "Drainage";
		/// <summary>
		/// Bg and Bo use a "V. " prefix, so they never equal the "F. " labels in eFluids, and
		/// ResPress here is plain "Pressure".
		/// </summary>
		public const string Bg = "V. Bg";
		public const string Bo = "V. Bo";
		public const string ResPress = "Pressure";
		public const string ResTemp = "Temperature";
	}	
}
