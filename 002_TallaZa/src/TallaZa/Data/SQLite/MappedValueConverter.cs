/*
 * Passes a value through only when its runtime type exactly equals the requested type, and returns
 * null for null. Any other case throws NotSupportedException, for example an int read for a long
 * column.
 */
using SQLite4Unity3d;
using System;

namespace TallaZa.Data.SQLite
{
    public class MappedValueConverter : IMappedValueConverter
    {
        public object ConvertToMappedType(object obj, Type mappedType)
        {
            if (obj == null)
            {
                return null;
            }

            var type = obj.GetType();
            if (type == mappedType) {
                return obj;
            }

            throw new NotSupportedException("Cannot convert obj " + obj + " to " + mappedType);
        }
    }
}
