namespace PRIVARA.Graphics.Annotations
{
    /// <summary>
    /// Bindings for the annotation editor.
    /// </summary>
    public class AnnotationEditorViewModel
    {
        /// <summary>
        /// One choice of an editor option list: the text shown and the item it stands for.
        /// </summary>
        /// <typeparam name="T">Type of the item chosen.</typeparam>
        public class OptionSelectorItem<T>
        {
            public OptionSelectorItem(string name, T dataItem)
            {
                Name = name;
                DataItem = dataItem;
            }

            public string Name { get; }

            public T DataItem { get; }

            public override string ToString() => Name;
        }
    }
}
