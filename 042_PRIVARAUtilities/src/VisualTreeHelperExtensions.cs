using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Documents;

namespace PRIVARA.Utilities
{
    public static class VisualTreeHelperExtensions
    {
        public static T GetVisualChild<T>(this DependencyObject obj) where T : DependencyObject
        {
            // Non-Visual objects, Visual3D included, give null. Each child is tested before its
            // subtree, so the first T in preorder is returned.
            if (!(obj is Visual))
                return default(T);

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                var currentChild = VisualTreeHelper.GetChild(obj, i);
                if (currentChild != null && currentChild is T)
                    return (T)currentChild;

                T childOfChild = GetVisualChild<T>(currentChild);

                if (childOfChild != null)
                    return childOfChild;
            }

            return null;
        }
        public static DependencyObject GetGenericVisualChild<T>(this DependencyObject element)
        {
            if (element == null)
                return null;

            // The element itself is tested first, so an element that is already a T comes back
            // unchanged. T has no constraint and may be an interface.
            if (element is T)
                return element;

            // element must be a Visual or Visual3D, because GetChildrenCount throws for other
            // objects.
            var count = VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < count; i++)
            {
                var child = GetGenericVisualChild<T>(VisualTreeHelper.GetChild(element, i));
                if (child != null)
                    return child;
            }
            return null;
        }
        /// <summary>
        /// Finds a child of a given item in the visual tree.
        /// </summary>
        /// <param name="parent">A direct parent of the queried item.</param>
        /// <typeparam name="T">The type of the queried item.</typeparam>
        /// <param name="name">x:Name or Name of child.</param>
        /// <returns>The first child item that matches the submitted type parameter and name. 
        /// If no matching item can be found, null is returned.</returns>
        public static T FindVisualChildByName<T>(this DependencyObject parent, string name)
            where T : FrameworkElement
        {
            if (parent == null)
                return null;

            // A non-null parent must be a Visual or Visual3D, because GetChildrenCount throws for
            // other objects.
            var childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                if (parent != null)
                {
                    // An unset Name reads as an empty string, so name "" matches the first unnamed
                    // T and null matches nothing. Each child is tested before its own subtree.
                    if (child is T && (((T)child).Name == name))
                    {
                        return (T)child;
                    }

                    var result = FindVisualChildByName<T>(child, name);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }

            return null;
        }

        public static FrameworkElement GetDescendantByName(this DependencyObject parent, string name)
        {
            // Non-Visual objects, Visual3D included, end this branch with null, so 3D subtrees are
            // never entered.
            if (!(parent is Visual))
                return null;

            // based on FindVisualChildByName<T>
            var childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < childrenCount; i++)
            {
                var dependencyChild = VisualTreeHelper.GetChild(parent, i);
                var child = dependencyChild as FrameworkElement;
                // The empty-name check means an empty or null name never matches, so only
                // explicitly named elements are found. A match is returned without searching below
                // it.
                if (child != null && !string.IsNullOrEmpty(child.Name) && child.Name == name)
                {
                    return child;
                }
                else // must make this else, otherwise it will search children of matching children that are named equal
                {
                    var result = GetDescendantByName(dependencyChild, name);
                    if (result != null && !string.IsNullOrEmpty(result.Name) && result.Name == name)
                    {
                        return result;
                    }
                }
            }

            return null;
        }



        /// <summary>
        /// Finds a direct or indirect relationship between 2 visual tree elements.
        /// This function first checks the dependencyObject and dependencyObject2 are the same, 
        /// then checks for a visual relationship. If this fails,
        /// this function checks for a logical relationship.
        /// </summary>
        /// <param name="dependencyObject">This DependencyObject will have it's parent check for dependencyObject2.</param>
        /// <param name="dependencyObject2">Parent of dependencyObject, or dependencyObject parent's parent etc.. </param>
        /// <returns></returns>
        public static bool AreRelated(DependencyObject dependencyObject, DependencyObject dependencyObject2)
        {
            //If both of the dependency objects (managers), point to the same instance, 
            //then no need to search for a parent-child relationship - return true
            if (dependencyObject == dependencyObject2)
                return true;

            //Find a Visual tree relationship
            var found = FindAncestor(dependencyObject, dependencyObject2);
            // The checks run in a fixed order: visual ancestor, visual descendant, then the
            // logical tree in the same two directions. The first true ends the search. Because
            // both directions are tried, either argument may be the ancestor.
            if (!found)
                found = FindChild(dependencyObject, dependencyObject2);

            //Searching for a relationship in visual tree will sometimes fail
            //if no Visual or Media Element exists in the tree. So check to see
            //if there is a logical tree relationship in that case
            if (!found)
            {
                // The logical tree is consulted only when neither visual walk finds a link.
                found = FindLogAncestor(dependencyObject, dependencyObject2);
                if (!found)
                    found = FindLogChild(dependencyObject, dependencyObject2);
            }

            return found;
        }

        /// <summary>
        /// Finds a Child of a given item in the visual tree.
        /// </summary>
        /// <param name="parent">A direct parent of the queried item.</param>
        /// <typeparam name="T">The type of the queried item.</typeparam>
        /// <param name="childName">x:Name or Name of child. </param>
        /// <returns>The first child item that matches the submitted type parameter. 
        /// If no matching item can be found, 
        /// null is returned.</returns>
        public static T FindChild<T>(this DependencyObject parent, string childName)
           where T : DependencyObject
        {
            // Confirm parent and childName are valid. 
            if (parent == null)
                return null;

            //Check if this is a Visual element
            if (!(parent is Visual))
                return null;

            T foundChild = null;

            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                // If the child is not of the request child type child
                var childType = child as T;
                // A child that is not T is searched in depth before its later siblings, so the
                // first match in preorder wins.
                if (childType == null)
                {
                    // recursively drill down the tree
                    foundChild = FindChild<T>(child, childName);

                    // If the child is found, break so we do not overwrite the found child. 
                    if (foundChild == null)
                        continue;
                    else
                        break;
                }

                else if (!string.IsNullOrEmpty(childName))
                {
                    // A T child with a different name is skipped together with its subtree, so a
                    // match nested inside that T is not reached. When a name is given, only
                    // FrameworkElement candidates can match. An empty or null childName accepts
                    // the first T.
                    var frameworkElement = child as FrameworkElement;
                    // If the child's name is set for search
                    if (frameworkElement == null || frameworkElement.Name != childName)
                        continue;
                }

                // child element found.
                foundChild = (T)child;
                break;
            }

            return foundChild;
        }


        /// <summary>
        /// Walks the visual tree to find a child of the 
        /// specified type. This function returns the first 
        /// visual child of the specified type T
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="depObj"></param>
        /// <returns></returns>
        public static T GetChildOfType<T>(this DependencyObject depObj)
            where T : DependencyObject
        {
            if (depObj == null)
                return null;

            if (!(depObj is Visual))
                return null;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                var child = VisualTreeHelper.GetChild(depObj, i);

                // The child itself is tested before its subtree, so the first T in preorder wins.
                var result = (child as T) ?? GetChildOfType<T>(child);
                if (result != null) return result;
            }
            return null;
        }


        /// <summary>
        /// GetAncestorByType returns the first ancestor of 
        /// child that this node is a child of that 
        /// conforms to Type T
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="child"></param>
        /// <returns></returns>
        public static T1 GetAncestorByType<T1, T2>(this DependencyObject child)
            where T1 : DependencyObject
        {
            if (child == null)
                return null;

            //Check if this is a Visual element
            if (!(child is Visual))
                return null;

            DependencyObject result = null;
            var parent = VisualTreeHelper.GetParent(child);
            while (parent != null)
            {
                // The walk stops at the first ancestor of type T2 and returns null, so T2 bounds
                // the search. An ancestor that is both T2 and T1 also gives null, because this
                // test runs before the T1 test.
                if (parent is T2)
                    break; // return if it is the null object, this generic must be set to an ancestor or self. 

                result = parent as T1;
                if (result != null)
                    break;

                parent = VisualTreeHelper.GetParent(parent);
            }

            return result as T1;
        }

        /// <summary>
        /// GetAncestorByType returns the first ancestor of 
        /// child that this node is a child of that 
        /// conforms to Type T
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="child"></param>
        /// <returns></returns>
        public static T GetAncestorByType<T>(this DependencyObject child)
            where T : DependencyObject
        {
            if (child == null)
                return null;

            //Check if this is a Visual element
            if (!(child is Visual))
                return null;

            DependencyObject result = null;
            // The search starts at the parent, so child itself is never returned even when it is a
            // T.
            var parent = VisualTreeHelper.GetParent(child);
            while (parent != null)
            {
                result = parent as T;
                if (result != null)
                    break;

                parent = VisualTreeHelper.GetParent(parent);
            }

            return result as T;
        }


        /// <summary>
        /// Finds the ancestor by name.
        /// </summary>
        /// <param name="child">The child.</param>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public static FrameworkElement GetAncestorByName(this DependencyObject child, string name)
        {
            // A blank name returns null at once, so an ancestor whose Name is empty can never be
            // matched.
            if (child == null || string.IsNullOrWhiteSpace(name))
                return null;

            //Check if this is a Visual element
            if (!(child is Visual))
                return null;

            FrameworkElement result = null;
            var parent = VisualTreeHelper.GetParent(child);
            while (parent != null)
            {
                // find the matching child
                result = parent as FrameworkElement;
                // An ancestor that is not a FrameworkElement has no Name. It is passed over, and
                // the walk continues.
                if (result != null)
                {
                    if (result.Name == name)
                        return result;
                }

                parent = VisualTreeHelper.GetParent(parent);
            }

            return null;
        }

        /// <summary>
        /// Return the ancestor of the specified Type for the
        /// provided DependencyObject
        /// </summary>
        /// <param name="dependencyObject">A Visual DependencyObject for which to search for its ancestors</param>
        /// <param name="pType">The Type of the antecedent we seek</param>
        /// <returns>The object of the same type as the pType parameter</returns>
        public static object GetAncestorFromType(DependencyObject dependencyObject, Type pType)
        {
            //Check if this is a Visual element
            if (!(dependencyObject is Visual))
                return null;

            //Cannot be set to the same parent given we useed this offset variable
            //to keep track of each previous visual parent iteration
            DependencyObject parent = dependencyObject, offset = dependencyObject;
            while (parent != null)
            {
                // The test is exact type equality, so an ancestor whose type derives from pType
                // does not match. offset holds the last level reached, so each step climbs from
                // there. The loop ends when the parent above the root is null.
                parent = VisualTreeHelper.GetParent(offset);
                //When the ancestors' type is found
                if (parent != null && pType == parent.GetType())
                    return parent;
                else
                    offset = parent;
            };
            return null;
        }

        /// <summary>
        /// Determines if two objects are related in the visual tree.
        /// </summary>
        /// <param name="dependencyObject">A dependency object to find, or verify the existance of, dependencyObject2 in its visual tree.</param>
        /// <param name="dependencyObject2">A dependency object who should possibly exists in the visual tree of dependencyObject.</param>
        /// <returns></returns>
        public static bool FindAncestor(DependencyObject dependencyObject, DependencyObject dependencyObject2)
        {
            //Check if the DependencyObject can be looked for in the Ancestors search
            if (dependencyObject == dependencyObject2)
                return true;

            //Check if this is a Visual element
            if (!(dependencyObject is Visual))
                return false;

            // The walk starts at the parent and ends once GetParent returns null above the root.
            DependencyObject parent = dependencyObject;
            do
            {

                parent = VisualTreeHelper.GetParent(parent);
                if (parent == dependencyObject2)
                    return true; // this is the base case
            } // 'the ancestors' case
            while (parent != null && parent != dependencyObject2);

            return false;
        }
        /// <summary>
        /// Finds a child of a DependencyObject.
        /// </summary>
        /// <param name="dependencyObject">The potential parent dependency object.</param>
        /// <param name="dependencyObject2">The potential decendent of dependencyObject.</param>
        /// <returns>Returns true if dependencyObject2 is a child of dependencyObject.</returns>
        public static bool FindChild(DependencyObject dependencyObject, DependencyObject dependencyObject2)
        {
            if (!(dependencyObject is Visual))
                return false;

            DependencyObject parent = dependencyObject;
            bool match = false;

            var childCount = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < childCount; i++)
            {
                // Ancestors Case when dependencyObject = "parent" we are searching for dependencyObject 2 = "child"
                var child = VisualTreeHelper.GetChild(parent, i);
                // The child is compared before its subtree is searched. A non-Visual child,
                // Visual3D included, ends that branch with false.
                if (child == dependencyObject2) // 'the base case #1'
                {
                    match = true;
                    break;
                }

                // Descendents Case when dependencyObject = "child" we are tracing up to see if dependencyObject 2 is its parent.
                var dep = child;
                if (dep != null)
                {
                    match = FindChild(dep, dependencyObject2); // 'the base cast #2'
                    if (match)
                        break;
                }
            }

            // if the first loop fails
            return match;
        }

        /// <summary>
        /// Finds a logical ancestor/decendent relationship between two dependency objects.
        /// </summary>
        /// <param name="dependencyObject">The potential ancestor of dependencyObject2.</param>
        /// <param name="dependencyObject2">The potential decendent of dependencyObject.</param>
        /// <returns>True if a logical is found, false if a logical is not found.</returns>
        //While using the logical tree helper is more efficient, it's really
        //only useful for looking though the tree in a XAML Context.
        public static bool FindLogAncestor(DependencyObject dependencyObject, DependencyObject dependencyObject2)
        {
            DependencyObject parent = dependencyObject;
            do
            {
                // LogicalTreeHelper.GetParent throws for null, so dependencyObject must not be
                // null. The loop test stops before a null parent would be passed back in.
                parent = LogicalTreeHelper.GetParent(parent);
                if (parent == dependencyObject2)
                    return true; // this is the base case
            } // 'the ancestors' case
            while (parent != null && parent != dependencyObject2);

            return false;
        }

        /// <summary>
        /// Finds a logical decendent/ancestor relationship between two dependency objects.
        /// </summary>
        /// <param name="dependencyObject">The potential ancestor.</param>
        /// <param name="dependencyObject2">The potential decendent.</param>
        /// <returns></returns>
        public static bool FindLogChild(DependencyObject dependencyObject, DependencyObject dependencyObject2)
        {
            DependencyObject parent = dependencyObject;
            bool found = false;

            foreach (var child in LogicalTreeHelper.GetChildren(parent))
            {//Ancestors Case when dependencyObject = "parent" we are searching for dependencyObject 2 = "child"
                if (child == dependencyObject2) // 'the base case #1'
                {
                    found = true;
                    break;
                }

                // Descendents Case when dependencyObject = "child" we are tracing up to see if dependencyObject 2 is its parent.
                var dep = child as DependencyObject;
                // Logical children can be plain objects such as strings. These have no logical
                // children of their own, so the cast skips them.
                if (dep != null)
                {
                    found = FindLogChild(dep, dependencyObject2); // 'the base cast #2'
                    if (found)
                        break;
                }
            }

            // if the first loop fails
            return found;
        }

        public static T FindAncestor<T>(this DependencyObject dependencyObject) where T : class
        {
            //Check if this is a Visual element
            if (!(dependencyObject is Visual))
                return null;

            DependencyObject parent = dependencyObject;
            do
            {
                // T is only constrained to class, so it may be an interface. Reaching the root
                // without a match yields null.
                parent = VisualTreeHelper.GetParent(parent);
            } while (parent != null && !(parent is T));

            return parent as T;
        }

        /// <summary>
        /// Given a xx,xx,xx ... map string, where the value is an index for the
        /// children at a depth of those quanties for the given ordinal value, 
        /// find the exact DO. The string "," "0" input would be representative of 
        /// the Window's first control, the first child of that control's first 
        /// child.
        /// </summary>
        /// <param name="d">Starting dependency object</param>
        /// <param name="mapString">String representation of the map ordinal 
        /// values, seperated by ","</param>
        /// <returns>Child DO who's var mapString evaluates to. if no results,
        /// returns the initial object.</returns>
        public static DependencyObject GetDescendentByOrdinalMap(this DependencyObject d, string mapString)
        {
            if (string.IsNullOrWhiteSpace(mapString))
                throw new ArgumentNullException("mapString");

            // Empty entries are dropped, so "0,,1" walks the same path as "0,1". Example: "0,2,1"
            // takes child 0 of d, then that child's child 2, then that one's child 1.
            string[] ordinalStrings = mapString.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            DependencyObject currentInstance = d; // set the context
            foreach (var ordinalString in ordinalStrings)
            {
                int ordinalValue;
                // Int32.TryParse accepts surrounding spaces, so "0, 1" parses. A blank entry such
                // as " " between two commas survives the split and throws here.
                if (!Int32.TryParse(ordinalString, out ordinalValue))
                    throw new InvalidOperationException();

                int count = VisualTreeHelper.GetChildrenCount(currentInstance);
                // An out-of-range or negative index leaves currentInstance where it is, so the
                // remaining indices apply one level higher than written. A map in which every
                // index misses returns d itself.
                if (ordinalValue >= 0 && ordinalValue < count)
                    currentInstance = VisualTreeHelper.GetChild(currentInstance, ordinalValue);
            } // foreach ordinal at this deapth


            return currentInstance;
        }

        /// <summary>
        /// Returns DependencyObjects that are of the specified type. The tree remains at fixed depth. C matches passed type 
        /// A
        /// | | \
        /// A1 B2 C3
        /// | | | |
        /// A1 B2 A3 B3
        /// | | |\ |
        /// C1 C2 C3 C3 = C3, C3
        /// 
        /// If a node is recursed into and has no matches, its results are empty.
        ///
        /// Result would be T = {C1, C2, C3, C3, C3}
        /// </summary> 
        /// <param name="d"></param>
        /// <returns>Candidates for a map of the form X,Z,X,X == [(c1, 0,1,0,0), (c2, 0,1,0,1), (c3, 0,1,2,1), (c3,0,1,2,2), (c3,0,2,0,2)].
        /// All cx's are DepObj's that could be mapped to their string representations. The List could be reverseds via sorting, if need be. 
        /// </returns>
        /// <example><code>
        /// Collection&lt; KeyValuePair&lt; DependencyObject, string &gt; &gt; results = owningWindow.GetDescendentOrdinalMapsByType( typeof( Textblock ) );
        /// </code>
        /// </example> 
        public static IList<KeyValuePair<DependencyObject, string>> GetDescendantOrdinalMapsByType(this DependencyObject d, Type t, string mapString = null)
        {
            if (t == null)
                throw new ArgumentNullException("t");

            // A null mapString gives an empty builder. A non-empty one gets a comma so that the
            // child index becomes a new level: "0,2" with child 3 gives "0,2,3". This is the
            // format GetDescendentByOrdinalMap reads.
            StringBuilder sb = new StringBuilder(mapString);

            if (!string.IsNullOrWhiteSpace(mapString))
                sb.Append(",");

            var results = new List<KeyValuePair<DependencyObject, string>>();
            // d must be a Visual or Visual3D, because GetChildrenCount throws for null and for
            // other objects.
            int count = VisualTreeHelper.GetChildrenCount(d);
            var nextLevel = new List<DependencyObject>();
            var nextLevelOrdinals = new List<int>();
            for (int i = 0; i < count; i++)
            {
                var currentChild = VisualTreeHelper.GetChild(d, i);
                // Only the exact type t matches. An instance of a subclass is not reported but is
                // searched like any other element. A matching child's own subtree is never
                // searched, so a t nested inside another t is not listed.
                if (currentChild.GetType() == t)
                    results.Add(new KeyValuePair<DependencyObject, string>(currentChild, sb.ToString() + i.ToString()));
                else
                {
                    nextLevel.Add(currentChild);
                    nextLevelOrdinals.Add(i);
                }
            }

            // recurse down the depth map of the tree -> preoder style. 
            count = nextLevel.Count;
            // All matches among the direct children are added before any subtree is searched, so
            // the order is level by level within each parent rather than strict preorder. Example:
            // children [X, t, Y], where X holds a t at index 0, give "1" before "0,0".
            for (int i = 0; i < count; i++)
            {
                var subResults = GetDescendantOrdinalMapsByType(nextLevel[i], t, sb.ToString() + nextLevelOrdinals[i].ToString());
                if (subResults.Count > 0) // possibly avoids resize (powers of 2)
                    results.AddRange(subResults); // directly modifies the internal buffer of results
            }
            return results;
        }

        /// <summary>
        /// Gets a list of DependencyObjects that are decended from param d of a 
        /// specific type. 
        /// </summary>
        /// <typeparam name="T">Type restriction on the child.</typeparam>
        /// <param name="d">DependencyObject to recursively search through.</param>
        /// <returns>The collection children D 'is defined as' such that : d = c or d is an ancestor of c</returns>
        public static IList<T> GetDescendentsByType<T>(this DependencyObject d)
            where T : DependencyObject
        {
            if (d == null)
                return null;

            var results = new List<T>();
            // d must be a Visual or Visual3D, because GetChildrenCount throws for other objects.
            int count = VisualTreeHelper.GetChildrenCount(d);
            var nextLevel = new List<DependencyObject>();
            for (int i = 0; i < count; i++)
            {
                var currentChild = VisualTreeHelper.GetChild(d, i);
                var t = currentChild as T;
                // As in GetDescendantOrdinalMapsByType, a match's subtree is not searched, and a
                // level's matches come before deeper ones.
                if (t != null)
                    results.Add(t);
                else
                    nextLevel.Add(currentChild);
            }

            // recurse down the depth map of the tree -> preoder style. 
            foreach (var child in nextLevel)
            {
                var subSet = GetDescendentsByType<T>(child);
                if (subSet.Count > 0) // possibly avoids resize
                    results.AddRange(subSet); // directly modifies the internal buffer of results
            }

            return results;
        }

        /// <summary>
        /// Gets the first decendent by type.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="d"></param>
        /// <returns></returns>
         public static T GetFirstDescendentsByType<T>(this DependencyObject d)
            where T : DependencyObject
        {
            if (d == null)
                return null;

            T result = null;
            int count = VisualTreeHelper.GetChildrenCount(d);
            for (int i = 0; i < count; i++)
            {
                var currentChild = VisualTreeHelper.GetChild(d, i);
                result = currentChild as T;
                if (result == null) // check the child's children
                {
                    // This is the same preorder search as GetChildOfType, but without the Visual
                    // check, so d must be a Visual or Visual3D.
                    result = GetFirstDescendentsByType<T>(currentChild);
                    if (result != null) // We got a result!
                        break; // This for loop may still recurse, we dont want another result.
                } // else we go back the previous call -> return the temp result. 
                else // we found a result...
                {
                    return result; // only return the first! 
                } // result encountered at prior call, return it! 
            }

            return result;
        }


    }
}
