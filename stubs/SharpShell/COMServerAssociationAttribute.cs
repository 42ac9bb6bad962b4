// Stand-in for SharpShell's association attribute: only what the extension uses. Nothing reads it
// here; on Windows it tells the registration which items the handler is offered for.
using System;

namespace SharpShell.Attributes
{
    public enum AssociationType
    {
        AllFiles,
        Directory,
        DirectoryBackground
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class COMServerAssociationAttribute : Attribute
    {
        public COMServerAssociationAttribute(AssociationType associationType)
        {
            AssociationType = associationType;
        }

        public AssociationType AssociationType { get; private set; }
    }
}
