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
    public class PhdEventArgs<t>: EventArgs
    {
        #region Constructors

        /// <summary>
        /// 	Default constructor with one parameter and the Data parameter set to the passed
        ///     parameter.
        /// 	Base Class				: EventArgs
        /// 	Implemented Interfaces	: None
        /// 	Creation Date			: 	08/14/2012
        /// </summary>
        /// <param name="label">String that denotes the sender.</param>
        /// <param name="data"></param>
        public PhdEventArgs(String label, Object data)
        {
            // Action stays at default(DataOperation), which is 0 and matches no named member,
            // since DataOperation starts at Create = 1.
            senderLabel = label;
            this.data = data;
        }

        /// <summary>
        /// This is the only constructor that sets Action; the label falls back to the same text as
        /// EventConst.NoLabel.
        /// </summary>
        public PhdEventArgs(DataOperation act, object data)
        {
            action = act;
            senderLabel = "No Label";
            this.data = data;
            return;
        }

        /// <summary>
        /// Data is null; PhdDbEventArgs uses this form when no extra data is passed.
        /// </summary>
        public PhdEventArgs(string label)
        {
            senderLabel = label;
            this.data = null;
            return;
        }

        public PhdEventArgs()
        {
            this.SenderLabel = "No Label";
            this.data = null;
            return;
        }
        #endregion

        #region Public Properties
        public string SenderLabel
        {
            get { return senderLabel; }
            // Only derived classes can change the label; Data and Action cannot change after
            // construction.
            protected set { senderLabel = value; }
        }

        public DataOperation Action
        {
            get { return action; }
        }

        public object Data
        {
            get { return this.data; }
        }

        #endregion

        #region Private Storage
        private object data;
        private string senderLabel;
        private DataOperation action;
        #endregion
    }
}
