/*
 * Marks a field or property for the editor, with an optional display name.
 */
using System;

namespace Elrenex.Core.Component
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class EditorMemberAttribute : Attribute
    {
        /// <summary>
        /// Name stays null when no argument is given.
        /// </summary>
        public EditorMemberAttribute(string name = null)
        {
            Name = name;
        }

        public string Name { set; get; }
    }
}
