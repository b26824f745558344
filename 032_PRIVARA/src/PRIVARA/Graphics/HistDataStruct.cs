using System;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// This structure containing one historical production data
    /// </summary>
    public struct HistDataStruct
    {
        /// <summary>
        /// One monthly or daily point; cumToDate is the running total including this prodValue.
        /// </summary>
        public DateTime prodDate;
        public double prodValue;
        public int sourceCaseID;
        public double cumToDate;
    }

}
