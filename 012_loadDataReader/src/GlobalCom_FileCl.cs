/*
 * Holds a single Com_File instance in a static field, created once by the static constructor and
 * shared by every caller in the process.
 */
#define _ADO_ON
#define _AVOID_LAX
#define _USE_MICROSOFT_OLEDB_DRIVER
#define _USE_LONG
#define _USE_LINES_SUBSELECT
#define _DEADLOCK
#region CLARION Directives

#pragma warning disable 162, 164, 219, 414
// Unreachable code   ,Unused assignment   ,Unused variable   ,Conditional compilation or access issue
#endregion
#region CLARION Namespace Declarations

using System;
using Clarion.RTL;
using PRIVARA.Common;
using Clarion;
#endregion


namespace loadDataReader
{
    [GlobalClass]
    public class GlobalCom_FileCl
    {
        [ClaOffset(0)]
        [FieldValueType(EFieldValueType.ClaVariable)]
        internal static Com_File __CLA_CVar_Com_File;

        static GlobalCom_FileCl()
        {
            // Registers thread start and finish handlers with CThreadSupport; those handlers and
            // __InitThreadSupport have empty bodies, so no per-thread instance is ever created.
            CThreadSupport.AddOnStartHandler(__OnStartThread);
            CThreadSupport.AddOnFinishHandler(__OnFinishThread);
            __CLA_CVar_Com_File = new Com_File();
        }

        private static void __OnStartThread(object sender, EventArgs args)
        {
        }

        private static void __OnFinishThread(object sender, EventArgs args)
        {
        }

        public static void __InitThreadSupport()
        {
        }
    }
}
