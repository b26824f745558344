using System;

namespace PRIVARA.Common
{
    public static class Constant
    {
        /// <summary>
        /// These two ids bound the range reserved for special products.
        /// </summary>
        public const Int32 MinSpecialCorpProductID = 100;// minimum id of Special Product
        public const Int32 MaxSpecialCorpProductID = 50000; // maximum id of Special Product
        public const Int32 LabelLength = 60;
    }
}
