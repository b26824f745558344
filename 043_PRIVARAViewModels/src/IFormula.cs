/*
 * Formula contract: its text is held in string, XML and binary forms. Validate returns an int, and
 * validation records the last error, the error position and its visibility, with calls to
 * invalidate or reset them.
 */
using System.Windows;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.ViewModels
{
	public interface IFormula
	{
		FormulaType Type { get; }
		bool Validated { get; }
		string ValidString { get; }
		string LastError { get; set; }
		int ErrorPosition { get; set; }
		Visibility ErrorVisible { get; }
		ValidateFormulaCommand ValidateCommand { get; }
		string XmlForm { get; set; }
		byte[] BinForm { get; set; }
		string Formula { get; set; }
		string EditorDescription { get; set; }

		int Validate();
		void Invalidate();
		void ResetErrorVisible();
	}
}
