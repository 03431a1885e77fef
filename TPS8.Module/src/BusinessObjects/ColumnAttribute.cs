using System;

namespace TPS8.Module.BusinessObjects
{
    /// <summary>
    /// Marks an importer property as the import column with index ColNo (0 based).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ColumnAttribute : Attribute
    {
        public ColumnAttribute(int colNo)
        {
            ColNo = colNo;
        }

        public int ColNo { get; private set; }
    }
}
