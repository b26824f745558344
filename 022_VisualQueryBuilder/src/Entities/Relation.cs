/*
 * Links a source column to a destination column with a relation type and a join type. Only
 * JoinType has side effects: setting it regenerates the SQL through the main user interface, then
 * raises PropertyChanged. The other setters raise no notification, and the parameterless
 * constructor leaves both columns null.
 */
namespace VisualQueryBuilder.Entities
{
    using System.ComponentModel;
    using Enums;
    using Windows;

    public class Relation : INotifyPropertyChanged
    {
        private RelationType _type;
        private JoinType _jtype;

        private ColumnEntity _source;
        private ColumnEntity _dest;

        public Relation()
        {
        }

        public Relation(ColumnEntity source, ColumnEntity destination, RelationType type)
        {
            _source = source;
            _dest = destination;
            _type = type;
        }

        /// <summary>
        /// With no type given, the relation type defaults to RelationType.Null.
        /// </summary>
        public Relation(ColumnEntity source, ColumnEntity destination) : this(source, destination, RelationType.Null)
        {
        }

        public RelationType Type { get => _type; set => _type = value; }

        public JoinType JoinType
        {
            get => _jtype;
            set
            {
                _jtype = value;
                GlobalAccess.MainUserInterface.GenerateSQL();

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("JoinType"));
                }
            }
        }

        public ColumnEntity Source { get => _source; set => _source = value; }

        public ColumnEntity Destination { get => _dest; set => _dest = value; }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
