/*
 * Flags for kinds of implicit use; Default combines Access, Assign and
 * InstantiatedWithFixedConstructorSignature, so its value is 7.
 */
using System;

namespace PRIVARA.Controls.Annotations
{
	[Flags]
	public enum ImplicitUseKindFlags
	{
		Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
		Access = 1,
		Assign = 2,
		InstantiatedWithFixedConstructorSignature = 4,
		InstantiatedNoFixedConstructorSignature = 8
	}
}
