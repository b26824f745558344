/*
 * Display labels for fluid analysis fields, keyed by short constant names. They cover composition
 * components, reservoir and base conditions, critical values, heat values, oil and gas properties,
 * and water properties. The class has no access modifier, so it is internal to this assembly.
 */
using System;

namespace PRIVARA.ViewModels
{
    static class eFluids
    {
		public const string AnalyDate = "Analysis Date";
		public const string Condensate = "Condensate";
		/// <summary>
		/// Composition components run from C1 through NC10 and then N2 to H2O; each label equals
		/// its constant name.
		/// </summary>
		public const string C1 = "C1";
		public const string C2 = "C2";
		public const string C3 = "C3";
		public const string IC4 = "IC4";
		public const string NC4 = "NC4";
		public const string IC5 = "IC5";
		public const string NC5 = "NC5";
		public const string NC6 = "NC6";
		public const string NC7 = "NC7";
		public const string NC8 = "NC8";
		public const string NC9 = "NC9";
		public const string NC10 = "NC10";
		public const string N2 = "N2";
		public const string CO2 = "CO2";
		public const string H2S = "H2S";
		public const string O2 = "O2";
		public const string H2 = "H2";
		public const string He = "He";
		public const string H2O = "H2O";
		/// <summary>
		/// From here on, many labels are longer than their names, e.g. ResPress maps to "Res Press"
		/// and B_Temp maps to "Base Temp".
		/// </summary>
		public const string ResPress = "Res Press";
		public const string ResTemp = "Res Temp";
		public const string B_Temp = "Base Temp";
		public const string B_Press = "Base Press";
		public const string GGravity = "Gas Gravity";
		public const string TCriticalg = "Temp Critical Gas";
		public const string PressCriticalg = "Press Critical Gas";
		public const string TCriticalo = "Temp Critical Oil";
		public const string PressCriticalo = "Press Critical Oil";
		public const string NetHeat = "Net Heat";
		public const string GrossHeat = "Gross Heat";
		public const string GrossHeatW = "Gross Heat Wet";
		public const string OilGravity = "Oil API Gravity";
		public const string GOR = "GOR";
		/// <summary>
		/// The label for RSi is upper-case "RSI", so any match against the label must use that
		/// casing.
		/// </summary>
		public const string RSi = "RSI";
		public const string SepPress = "Sep Press";
		public const string SepTemp = "Sep Temp";
		public const string BP = "BP";
		/// <summary>
		/// Bg, Bo and Por carry an "F. " prefix, which keeps them distinct from the "V. " labels of
		/// the same names in eVm.
		/// </summary>
		public const string Bg = "F. Bg";
		public const string Bo = "F. Bo";
		public const string Bt = "Bt";
		public const string Por = "F. Porosity";
		public const string Sg = "Sg";
		public const string So = "So";
		public const string Sw = "Sw";
		public const string TBoil = "Temp Boil";
		public const string Co = "Co";
		public const string Cg = "Cg";
		public const string Cw = "Cw";
		public const string OilUd = "Oil Ud";
		public const string OilUl = "Oil Ul";
		public const string MWg = "MW Gas";
		public const string MWo = "MW Oil";
		public const string GasU = "Gas Viscosity";
		public const string Bw = "Bw";
		public const string RSW = "RSW";
		public const string NaCl = "NaCl";
		public const string CFR = "CFR";
		public const string TIC = "TIC";
		public const string Uw = "Water Viscosity";
		public const string ResType = "Res Type";
    }
}
