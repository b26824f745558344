namespace PRIVARA.Graphics
{
    /// <summary>A number of log cycles the y axis can span.</summary>
    public class LogCycleItem : BaseGraphicsToolbarItem
    {
        public LogCycleItem(int id, string label)
            : base(label)
        {
            Id = id;
        }

        public int Id { get; }
    }
}
