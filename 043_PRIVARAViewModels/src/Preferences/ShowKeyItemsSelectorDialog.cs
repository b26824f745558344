/*
 * Delegate that shows a selector over items and returns the chosen object; separators and bold
 * items are passed as integer lists.
 */
using System.Collections;
using System.Collections.Generic;

namespace PRIVARA.ViewModels.Preferences
{
    public delegate object ShowKeyItemsSelectorDialog(string title, IEnumerable items, object selectedItem, string displayMemberPath, List<int> separators, List<int> boldItems);
}
