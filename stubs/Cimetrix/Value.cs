// Stand-in for Cimetrix CIMControlFramework: the values that requests and list variables carry.
using System.Collections.Generic;
using System.Linq;

namespace Cimetrix.Value
{
    public class CxValue
    {
        private readonly object mValue;

        protected CxValue(object value)
        {
            mValue = value;
        }

        public static CxValue Create(object value)
        {
            return new CxValue(value);
        }

        public object GetValue()
        {
            return mValue;
        }
    }

    public class AValue : CxValue
    {
        public AValue(string value)
            : base(value)
        {
        }
    }

    /// <summary>
    /// A list of values; GetValue gives the values of its items.
    /// </summary>
    public class LValue : CxValue
    {
        public LValue(IEnumerable<CxValue> values)
            : base(values.Select(x => x.GetValue()).ToArray())
        {
        }
    }
}
