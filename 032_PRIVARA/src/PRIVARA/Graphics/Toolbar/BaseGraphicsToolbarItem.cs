namespace PRIVARA.Graphics
{
    /// <summary>An entry of a graphics toolbar or option list, shown by its label.</summary>
    public abstract class BaseGraphicsToolbarItem
    {
        protected BaseGraphicsToolbarItem(string label)
        {
            Label = label;
        }

        public string Label { get; }
    }
}
