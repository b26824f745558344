using System.Windows;
using System.Windows.Controls;

namespace PRIVARA.Controls
{
	/// <summary>
	/// Annotation panel with no behaviour of its own beyond PRIVARAExpander.
	/// </summary>
	public class PRIVARAAnnotation : PRIVARAExpander
	{
		public PRIVARAAnnotation()
		{ }
	}
}
