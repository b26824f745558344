/*
 * Keeps one Tit_File instance in a static field; the static constructor registers empty thread
 * start and finish handlers with the runtime's thread support, then creates that instance.
 */
using Clarion;
using System;

namespace loadDataReader
{
	[GlobalClassAttribute]
    public class  GlobalTit_FileCl
	{
		[FieldValueTypeAttribute(EFieldValueType.Variables), ClaOffsetAttribute((int)0)]
		internal static Tit_File __CLA_CVar_Tit_File = null;

		static GlobalTit_FileCl()
		{
			Clarion.RTL.CThreadSupport.AddOnStartHandler(new EventHandler(__OnStartThread));
			Clarion.RTL.CThreadSupport.AddOnFinishHandler(new EventHandler(__OnFinishThread));
			// The static constructor runs once, before this class is first used.
			__CLA_CVar_Tit_File = new Tit_File();
		}

		static void __OnStartThread(Object sender, EventArgs args)
		{
		}

		static void __OnFinishThread(Object sender, EventArgs args)
		{
		}

		public static void __InitThreadSupport()
		{
		}
	}
}
