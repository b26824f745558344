/*
 * Declares a generic event delegate carrying a sender and a value, and an interface for loading
 * all items or setting one.
 */
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables.Base
{
    public delegate void elementUpdateEvent<t>(object sender, t data);

    public interface IGetAll<t>
    {
        phdBaseListCl<t> getAll();

        t setById(t struc);

        t setById(t struc, IPhdAdo ado);

        bool WithChildren { get; set; }

        bool NoInUseCheck { get; set; }
    }
}
