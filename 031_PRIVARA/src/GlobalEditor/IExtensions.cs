
/*
 * Declares the global editor's option-handling contract, an event signature that carries an int
 * payload and returns a bool, and an internal set of copy codes.
 */
using EcoIface;
using pLists = PRIVARA.PhdSql.Tables;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.GridEditor;

namespace PRIVARA.GlobalEditor {
    public interface IGlobalEditor {
        void ReadOptions();
        void ProcessOptions();
    }
    public delegate bool SortChangedEvent(object sender, PhdEventArgs<int> ea);
    internal enum copyEffEnum {
        Investments = 4035,
        Prices = 4036,
        Expenses = 4037,
        Ownership = 4038,
        Projections = 4039,
        Shrinkage = 4040,
        PRMS = 5041,
        FiscalModels = 5042,
    }
}
