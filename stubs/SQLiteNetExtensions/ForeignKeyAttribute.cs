// Stand-in for SQLiteNetExtensions (not served here): the one attribute Posting.cs puts on PostingDB.LocationId,
// naming the table type the column refers to. Nothing reads it at run time.
using System;

namespace SQLiteNetExtensions.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ForeignKeyAttribute : Attribute
    {
        public ForeignKeyAttribute(Type foreignType)
        {
            ForeignType = foreignType ?? throw new ArgumentNullException(nameof(foreignType));
        }

        public Type ForeignType { get; }
    }
}
