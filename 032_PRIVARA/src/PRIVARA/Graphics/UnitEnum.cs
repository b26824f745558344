namespace PRIVARA.Graphics
{
    /// <summary>
    /// If units are added/changed/deleted please make sure that the Corp_UnitGraphScale table
    /// is always verified and is always consistent.  This will show up in the graphic print dialog
    /// 
    /// Do not change the UnitIds as there are some hard coded references to the Unit Ids in
    /// Corp_AdjMethods and Corp_DataCatSpecList.
    /// Do not remove None (0).
    /// </summary>
    /// <Remarks>
    /// There is a constraint that the enum and the Unit Cat table are consistent. Ints are used, c# doesnt support constraints on enums as of .net 4.0. 
    /// 
    /// This should not affect SQL operations - as long as properties like UnitCatFactor are shown by users this can be changed.
    /// </Remarks>
    internal enum UnitEnum
    {
        // Volume
        /// <summary>
        /// Unknow - DB compliance
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Unknown and None share 0, so ToString for 0 may return either name.
        /// </summary>
        None = 0,
        Mcf = 1,
        MMcf = 2,
        Bcf = 3,
        scf = 4,
        Tcf = 5,
        bbl = 6,
        Mbbl = 7,
        MMbbl = 8,
        Bbbl = 9,
        gal = 10,
        Mgal = 11,
        MMgal = 12,
        m3 = 13,
        E3m3 = 14,
        /// <summary>
        /// m3 through E6m3 are metric volumes, each 1000 times the previous one.
        /// </summary>
        E6m3 = 15,

        // Weight
        L = 16,
        LT = 17,
        MLT = 18,
        MT = 19,
        MMT = 20,
        MMMT = 21,
        kg = 22,

        // Length
        ft = 23,
        inch = 24,
        m = 25,
        mm = 26,
        /// <summary>
        /// km has its own id, distinct from m.
        /// </summary>
        km = 27,

        // Time
        day = 28,
        hrs = 29,
        mo = 30,
        yr = 31,

        // Pressure
        atm = 32,
        kPas = 33,
        psia = 34,

        // Energy
        GJ = 35,
        MMBtu = 36,

        // Area
        ha = 37,
        ac = 38,

        // Temperature
        percent = 39,
        /// <summary>
        /// percent (39) sits under the temperature heading but is not a temperature; ids are fixed
        /// by references in the tables.
        /// </summary>
        degF = 40,
        degC = 41,
        degK = 42,
        degR = 43,

        //Count Based
        Pound = 44,

        Pseudo = 45
    }
}
