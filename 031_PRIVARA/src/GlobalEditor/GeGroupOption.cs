using System.Collections.Generic;
using PRIVARA.PhdSql.Tables.Base;


namespace PRIVARA.GlobalEditor
{
    // The class that makes up a user option
    public class GeGroupOption
    {
        /// <summary>
        /// A group of related field edits shown to the user under one label and message.
        /// </summary>
        public int GroupOptionId { get; internal set; }
        public string Label { get; internal set; }  
        public string Description { get; internal set; }  // this is the Graph Editor message


        // this is a list of field to change relating to this group of changes
        public List<StandardEditorOption> FieldList;

        /// <summary>
        /// FieldList stays null with this constructor until the caller sets it.
        /// </summary>
        public GeGroupOption()
        {

        }

        public GeGroupOption(int id, string label, string desc)
        {
            this.GroupOptionId = id;
            this.Label = label;
            this.Description = desc;

            // Only this constructor creates the field list.
            this.FieldList = new phdBaseListCl<StandardEditorOption>();
        }
    }
}
