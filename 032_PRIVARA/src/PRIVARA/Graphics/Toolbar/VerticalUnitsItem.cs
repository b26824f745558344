namespace PRIVARA.Graphics
{
    /// <summary>A base unit the y axis values are shown in (1 daily, 2 monthly).</summary>
    public class VerticalUnitsItem : BaseGraphicsToolbarItem
    {
        public VerticalUnitsItem(int id, string label)
            : base(label)
        {
            Id = id;
        }

        public int Id { get; }
    }
}
