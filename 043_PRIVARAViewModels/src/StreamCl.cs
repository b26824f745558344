using System;
using PRIVARA.Core;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// One stream offered in a choice list: its id and the text shown for it.
    /// </summary>
    public class StreamCl : PhdBaseViewModel
    {
        public int StreamId { get; set; }

        public string Description { get; set; }

        public override string ToString() => Description;
    }
}
