/*
 * Holds one static Rpg_File instance, created by the static constructor, which also registers
 * thread start and finish handlers that do nothing.
 */
using Clarion;

namespace loadDataReader
{

    [GlobalClass]
    public class GlobalRpg_FileCl
    {
        // Static constructor for global variables
        static GlobalRpg_FileCl()
        {
            Clarion.RTL.CThreadSupport.AddOnStartHandler(__OnStartThread);
            Clarion.RTL.CThreadSupport.AddOnFinishHandler(__OnFinishThread);
            // The static constructor runs once, before the class is first used, so this field is
            // already set when other code first reads it.
            __CLA_CVar_Rpg_File = new Rpg_File();
        }
        
        private static void __OnStartThread(object sender, System.EventArgs args)
        {
        }
        
        private static void __OnFinishThread(object sender, System.EventArgs args)
        {
        }
        [ClaOffset(0)]
        [FieldValueType(EFieldValueType.Type1)]
        internal static Rpg_File __CLA_CVar_Rpg_File;
        public static void __InitThreadSupport()
        {
        }
    }

}
