namespace PRIVARA.PHDWin
{
    /// <summary>
    /// Control ids of the cash flow screens that get their own help topic. The ids these screens
    /// are stored under are not in this source; until they are filled in, the values are negative
    /// so that no form is given another screen's topic.
    /// </summary>
    public static class ScreenKeys
    {
        public const int SCREEN_PROJECT_REVIEW = -1;
        public const int SCREEN_COMPANY_RESULTS = -2;
        public const int SCREEN_OTHER_CORP_FACTORS = -3;
        public const int SCREEN_GLOBAL_ASSUMPTIONS = -4;
        public const int SCREEN_GLOBAL_SETTINGS = -5;
        public const int SCREEN_CAPITAL_RECOVERY = -6;
        public const int SCREEN_BONUS_DEPRECIATION = -7;
        public const int SCREEN_WORKING_CAPITAL = -8;
        public const int SCREEN_OTHER_CORP_TAXES = -9;
        public const int SCREEN_ES_ASSUMPTIONS = -10;
        public const int SCREEN_ES_SECTION = -11;
        public const int SCREEN_GLOBAL_CONSTANTS = -12;
        public const int SCREEN_ECON_SECTION = -13;
        public const int SCREEN_GLOBAL_ASSUMPTIONS_DELETED = -14;
        public const int SCREEN_PROJECT = -15;
        public const int SCREEN_GLOBAL_EQUATIONS = -16;
        public const int SCREEN_GLOBAL_VALUES_SVS = -17;
        public const int SCREEN_GLOBAL_VALUES_EVS = -18;
        public const int SCREEN_USER_CONSTANTS = -19;
        public const int SCREEN_EXTERNAL_VALUES = -20;
    }
}
