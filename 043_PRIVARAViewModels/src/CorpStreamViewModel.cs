using System.Linq;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Shared list of the corp streams (CorpStreamCl), loaded once, with the lookups and the
    /// unique label/abbreviation rule the stream rows use.
    /// </summary>
    public class CorpStreamViewModel : PhdBaseViewModel<CorpStreamCl>
    {
        private static readonly object StopLock = new object();
        private static volatile CorpStreamViewModel _csVm;

        public static CorpStreamViewModel Instance
        {
            get
            {
                if (_csVm != null) return _csVm;
                lock (StopLock)
                {
                    if (_csVm != null) return _csVm;
                    var model = new CorpStreamViewModel();
                    model.Load();
                    _csVm = model;
                }

                return _csVm;
            }
        }

        /// <summary>Drops the shared list, so the next use reads it again.</summary>
        public static void Clear()
        {
            _csVm?.Dispose(true);
            _csVm = null;
        }

        public CorpStreamViewModel()
        {
            WorkStruct = new CorpStreamCl();
            ViewModelName = "CorpStream";
        }

        /// <summary>
        /// The stream with the given id read from the named database (the current one when
        /// dalLabel is empty); an empty stream when there is none.
        /// </summary>
        public static CorpStreamCl GetById(int streamId, string dalLabel)
        {
            var table = string.IsNullOrEmpty(dalLabel)
                ? CorpStreamClass.CorpStreamClassInstance
                : CorpStreamClass.CorpStreamClassNewInstance(dalLabel);
            return (CorpStreamCl)table.getByPk(new CorpStreamStruc { StreamId = streamId }).First();
        }

        /// <summary>
        /// The stream with the given label; an empty stream (StreamId 0) when there is none.
        /// </summary>
        public static CorpStreamCl GetByLabel(string label)
        {
            return (CorpStreamCl)CorpStreamClass.CorpStreamClassInstance.getByLabel(new CorpStreamStruc { Label = label }).First();
        }

        /// <summary>Set by the editor before closing; cleared when an edit fails the checks.</summary>
        public bool CheckProductsAreValidOnClose { get; set; }

        /// <summary>The interests a stream's net interest can take.</summary>
        public static SortableObservableCollection<InterestCl> GetInterestList()
        {
            return new SortableObservableCollection<InterestCl>
            {
                new InterestCl { Description = "8/8", InterestId = (int)Ownership_InterestEnum.OWN_8_8 },
                new InterestCl { Description = "WI", InterestId = (int)Ownership_InterestEnum.Own_WI },
                new InterestCl { Description = "Net", InterestId = (int)Ownership_InterestEnum.Own_Ri }
            };
        }

        /// <summary>Stores a new stream with a unique label and abbreviation and adds it to the list.</summary>
        public void AddStream()
        {
            var stream = new CorpStreamCl(CorpStreamClass.CorpStreamClassInstance.seqGenerator.NextValue, GetUniquelabel("New Stream", null), GetUniqueAbbr("NEW", null))
            {
                NetInterest = Ownership_InterestEnum.Own_WI
            };
            // A new stream starts with an empty TypeLabel, as a stream read from the store does, so
            // that its later edits (the name typed into the new row) are saved.
            ((CorpStreamStruc)stream).TypeLabel = string.Empty;
            stream.Dirty = RecordStatus.Insert;
            stream.Save();
            WorkList.Add(stream);
            EventMgr.Fire(PRIVARA.Common.Events.EventList.Streams.Added, this, new EventManager.PhdEventArgs<string>("Stream Added", stream));
        }

        /// <summary>Deletes the stream from the store and the list.</summary>
        public void DeleteStream(CorpStreamCl stream)
        {
            if (stream == null || stream.DoNotDelete != 0) return;
            stream.Dirty = RecordStatus.Delete;
            stream.Save();
            WorkList.Remove(stream);
        }

        /// <summary>
        /// The label made unique among the other streams' labels by a "_n" suffix.
        /// </summary>
        public string GetUniquelabel(string label, string originalLabel)
        {
            return label.GetUniqueLabel(WorkList.Select(s => s.Label).Where(l => l != originalLabel), "_{0}", int.MaxValue);
        }

        /// <summary>
        /// The abbreviation made unique among the other streams' abbreviations by a "_n" suffix.
        /// </summary>
        public string GetUniqueAbbr(string abbr, string originalAbbr)
        {
            return abbr.GetUniqueLabel(WorkList.Select(s => s.Abbr).Where(a => a != originalAbbr), "_{0}", int.MaxValue);
        }
    }
}
