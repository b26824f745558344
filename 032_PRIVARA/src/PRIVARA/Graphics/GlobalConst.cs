namespace PRIVARA.Graphics
{

    public static class GlobalConst
    {
        //Number of days in an average month
        public static double DAYS_PER_MONTH = 30.4375;

        //Number of days in a year - accounts for leap year as well
        public static double DAYS_PER_YEAR = 365.25;

        public static int MONTHS_PER_YEAR = 12;
        public static double ONE_THOUSAND = 1000.0;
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

        // Test form products (productivity indexes J, rate tests Q) and the rate convert category.
        public const int QDCAS_RTEST_PROD = 210;
        public const int QDC_RTEST_PROD = 211;
        public const int QOR_RTEST_PROD = 212;
        public const int QOR_GTEST_PROD = 213;
        public const int QVL_RTEST_PROD = 214;
        public const int QVL_RES_GROSS_RTEST_PROD = 215;
        public const int JWTEST_PROD = 216;
        public const int JHCTEST_PROD = 217;
        public const int JCOND_PROD = 218;
        public const int VOLUME_CONVERT_RATE = 2;
    }
}
