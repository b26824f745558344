/*
 * Flags for what implicit use covers; WithMembers (3) combines Itself and Members.
 */
using System;

namespace PRIVARA.Controls.Annotations
{
	[Flags]
	public enum ImplicitUseTargetFlags
	{
		Default = Itself,
		Itself = 1,
		Members = 2,
		WithMembers = Itself | Members
	}
}
