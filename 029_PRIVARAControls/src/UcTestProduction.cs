/*
 * A production editor for test data: the base receives the Test editor type, and the incremental
 * lock uses TestData.
 */
using PRIVARA.Behaviors;
using PRIVARA.Common;

namespace PRIVARA.Controls
{
    public class UcTestProduction : UcProductionEditor
    {
        public UcTestProduction()
            : base( ProductionEditorTypeEnum.Test )
        {
            IncrementalLock.SetLockType( this, StaticIncrementalPropertyEnum.TestData );
        }
    }
}
