using PRIVARA.PhdSql.Tables;

namespace PRIVARA.ViewModels
{
    /// <remarks/>
    public class CaseNotesViewModel : PhdBaseViewModel<CaseNotesCl>
    {
        public CaseNotesViewModel()
        {
            WorkStruct = new CaseNotesCl();
            ViewModelName = "CaseNotes";
        }

        /// <summary>
        /// This method is used to load the GUI list
        /// </summary>
        public override void Load()
        {
            // The list is emptied here and LoadList refills it; the null check lets this run
            // before the list exists.
            _workList?.Clear();
            WorkStruct.LoadList(_workList);
        }

        /// <summary>
        /// This indexer returns the viewmodel based on the primary key
        /// </summary>
        /// <param name="index">The primary key of the class</param>
        /// <returns>The requested instance of the viewmodel</returns>
        public override CaseNotesCl this[CaseNotesCl index]
        {
            get
            {
                // A miss returns a new empty note, never null.
                CaseNotesCl tempView = new CaseNotesCl();
                for(int w = 0; w < _workList.Count; w++)
                {
                    if(_workList[w].CaseNotesId == index.CaseNotesId)
                    {
                        tempView = _workList[w];
                        break;
                    }
                }
                return tempView;
            }

            set
            {
                for(int w = 0; w < _workList.Count; w++)
                {
                    if(_workList[w].CaseNotesId == index.CaseNotesId)
                    {
                        _workList[w] = value;
                        break;
                    }
                }
            }
        }
    }
}
