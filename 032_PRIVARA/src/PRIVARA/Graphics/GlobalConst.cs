namespace PRIVARA.Graphics
{

    public static class GlobalConst
    {
        //Number of days in an average month
        public static double DAYS_PER_MONTH = 30.4375;

        //Number of days in a year - accounts for leap year as well
        public static double DAYS_PER_YEAR = 365.25;
        /// <summary>
        /// Both use the same sentinel, so a -999 value cannot tell variable units from autoscale.
        /// </summary>
        public static int VARIABLE_UNITS = -999;
        public static int AUTOSCALE_UNITS = -999;
        public static double INVALID_SCALE = .0000001;

        public static double MAX_VALID_DECL = 1000000;
        public static double MIN_VALID_DECL = -1000000;
        /// <summary>
        /// One below the valid minimum, so no value in range can equal it.
        /// </summary>
        public static double INVALID_DECL = MIN_VALID_DECL - 1;

        public static int MonthlySchedDay = 15;
        public static double MAX_VALID_NOM_DECL = 36;
    }
}
