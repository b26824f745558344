using System;

namespace PRIVARA.EventManager
{
    /// <summary>
    /// 	Summary Description		: Overloaded EventArgs class with the purpose of sending typed data to an event (used in 
    ///                               both the database access object for action events and the 
    ///                               <see cref="commonGlobalDataCl"/> object for common type information events).  This 
    ///                               class is also a base for polymorphism of the form:
    ///                               <code lang="C#">
    ///                                 PhdEventArgs&lt;PhdDataCl&gt;
    ///                               </code>
    /// 	Base Class				: EventArgs
    /// 	Implemented Interfaces	: None
    /// 	Creation Date			: 	08/14/2012
    /// </summary>
    /// <typeparam name="t"></typeparam>
    [Serializable()]
    public class PhdDbEventArgs<t> : PhdEventArgs<t>
    {
        #region Constructors

        /// <summary>
        /// 	Default constructor with one parameter and the DbData parameter set to the passed
        ///     parameter.
        /// 	Base Class				: EventArgs
        /// 	Implemented Interfaces	: None
        /// 	Creation Date			: 	08/14/2012
        /// </summary>
        /// <param name="data">The data that needs to be assigned to the event arguments</param>
        /// <param name="label">An identifier for the sender</param>
        /// <param name="exData">Extra data needed for custom events</param>
        public PhdDbEventArgs(t data, string label, object exData)
            : base(label, exData)
        {
            // The base keeps label and exData as SenderLabel and Data; the typed payload is stored
            // separately in DbData.
            dbData = data;
        }

        /// <summary>
        /// Without exData, the base leaves Data null.
        /// </summary>
        public PhdDbEventArgs(t data, string label)
            : base (label)
        {
            // DbData is the only typed member; Data from the base stays untyped object.
            dbData = data;
        }
            
        #endregion

        #region Public Properties
        /// <summary>
        /// Get/Set the typed data
        /// </summary>
        public t DbData
        {
            // The same args object reaches every handler of one fire, so a value set here is seen
            // by the handlers that run after this one.
            get { return dbData; }
            set { dbData = value; }
        } 
        #endregion

        #region Private Storage
        /// <summary>
        /// Private storage for the data type
        /// </summary>
        private t dbData;
        #endregion
    }
}
