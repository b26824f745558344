/*
 * Holds one static ProdName_File instance that the static constructor creates and hooks into
 * thread start and finish events; those handlers and __InitThreadSupport are empty.
 */
#pragma warning disable 109

using Clarion;

namespace loadDataReader
{
    [global::Clarion.GlobalClass()]
    public class GlobalProdName_FileCl
    {
        [FieldValueType(EFieldValueType.ReferenceType), ClaOffset(0)]
        internal static ProdName_File __CLA_CVar_ProdName_File;     //  File ProdName_File, Pre() //

        /// <summary>
        /// Runs once, before the class is first used, so the field is set before any code reads it.
        /// </summary>
        static GlobalProdName_FileCl()
        {
            Clarion.RTL.CThreadSupport.AddOnStartHandler(__OnStartThread);
            Clarion.RTL.CThreadSupport.AddOnFinishHandler(__OnFinishThread);
            __CLA_CVar_ProdName_File = new ProdName_File();    //  File ProdName_File, Pre() //
        }
        /// <summary>
        /// With empty handlers, every thread shares the same static instance.
        /// </summary>
        private static void __OnStartThread(object sender, System.EventArgs args)
        {
        }
        private static void __OnFinishThread(object sender, System.EventArgs args)
        {
        }
        public static void __InitThreadSupport()
        {
        }
    }
}
