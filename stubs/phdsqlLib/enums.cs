// Stands in for phdsqlLib: the enums of the legacy project-file library that the loader reads,
// holding only the members it names. The library's own numbers are not to be had here. Members
// that pick out legacy records (a product code, a misc record type, a case type) get negative
// numbers that no record holds, so the special cases they select stay off rather than catch the
// wrong records; the kinds of graph are numbered in list order from 1.
namespace phdsqlLib.enums
{
    /// <summary>Product (phase) codes of the legacy files.</summary>
    public enum ph_enumphases { PH_ETHANE = -1, PH_PROPANE = -2, PH_BUTANE = -3 }

    /// <summary>Unit codes of the legacy files.</summary>
    public enum ph_enumunits { UNIT_INDIVIDUAL = 1 }

    /// <summary>Record types of the miscellaneous file.</summary>
    public enum MSCRECS { LSE_US_STATE_TEMPLATE = -1 }

    /// <summary>Kinds of case for the default graphs.</summary>
    public enum unit_type { UTPHYSICAL = 1, UTWATERFLOOD, UTCAPCONTECO }

    /// <summary>Case types of the lease file.</summary>
    public enum db_enumcasetype { DB_ENUMTYPECAPITAL = -1 }
}
