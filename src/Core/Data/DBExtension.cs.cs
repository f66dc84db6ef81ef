/*
 * Declares three attributes that only store values and have no behaviour of their own:
 * TableAttribute holds a table name for a class, KeyAttribute holds a key flag for a field, and
 * SplitAttribute holds three characters for a field.
 */
using System;

namespace DBExtension
{
    [AttributeUsage(AttributeTargets.Class)]
    public class TableAttribute : System.Attribute
    {
        public TableAttribute() { }
        public string Table { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class KeyAttribute : System.Attribute
    {
        public KeyAttribute() { }
        public bool IsKey { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SplitAttribute : System.Attribute
    {
        public SplitAttribute() {}
        public char S1 { get; set; }
        public char S2 { get; set; }
        public char S3 { get; set; }
    }
}
