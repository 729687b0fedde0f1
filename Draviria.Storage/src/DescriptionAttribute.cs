/*
 * Attribute that attaches a fixed text description to any kind of code element, read back through
 * its Description field.
 */
using System;
using System.Linq;

namespace Draviria.Storage
{
    [AttributeUsage(AttributeTargets.All)]
    public class DescriptionAttribute : Attribute
    {
        public readonly string Description;

        public DescriptionAttribute(string description)
        {
            Description = description;
        }
    }
}
