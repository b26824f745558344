/*
 * Holds one named parameter slot with its kind and text value, comparable by name.
 */
using System;

namespace databaseTransfer
{
    public enum nodeTypeEnum { root=1,param=2,infoOnly=3 };
    public class cmdLineElement : IComparable<cmdLineElement>
    {
        public string node { get; set; }
        public nodeTypeEnum nodeType { get; set; }
        public string nodeValue { get; set; }

        /// <summary>
        /// Orders by node name ignoring case, so "FileName" and "Filename" compare equal, and a
        /// null name sorts first.
        /// </summary>
        public int CompareTo(cmdLineElement struc)
        {
            return string.Compare(this.node, struc.node, true);
        }
    }
}
