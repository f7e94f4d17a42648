/*
 * Wraps single typed values, one class per primitive type, behind the IFISVidValue interface. Each
 * element keeps its value in Value, returns it boxed through GetValue and names its kind through
 * Type. Code that holds only the interface can therefore tell from Type which primitive GetValue
 * will return.
 */
namespace MelmeNix.Vid
{
    /// <summary>
    /// Base of the typed elements. Its constructor stores nothing, and each subclass here assigns
    /// Value in its own constructor. A new subclass has to do the same, or Value keeps the default
    /// of T.
    /// </summary>
    public abstract class WELSAVOVidValueElement<T> : IFISVidValue
    {
        public T Value { get; protected set; }

        protected WELSAVOVidValueElement(T value) { }

        /// <summary>
        /// Value types are boxed, so an int element returns a boxed int that must be unboxed as int
        /// and not as another numeric type.
        /// </summary>
        public object GetValue() => Value;

        /// <summary>
        /// Each subclass pairs its type argument with one WELSAVOValueType member, for example int
        /// with Integer and uint with Uint.
        /// </summary>
        public abstract WELSAVOValueType Type { get; }
    }

    public class WELSAVOVidIntegerValueElement : WELSAVOVidValueElement<int>
    {
        public WELSAVOVidIntegerValueElement(int value): base(value)
        {
            Value = value;
        }
        public override WELSAVOValueType Type => WELSAVOValueType.Integer;
    }

    /// <summary>
    /// A null string is accepted and kept as null.
    /// </summary>
    public class WELSAVOVidStringValueElement : WELSAVOVidValueElement<string>
    {
        public override WELSAVOValueType Type => WELSAVOValueType.String;
        public WELSAVOVidStringValueElement(string value) : base(value) { 
            this.Value = value;
        }
    }


    public class WELSAVOVidDoubleValueElement : WELSAVOVidValueElement<double>
    {
        public override WELSAVOValueType Type => WELSAVOValueType.Double;
        public WELSAVOVidDoubleValueElement(double value) : base(value) {
            this.Value = value;
        }
    }


    public class WELSAVOVidFloatValueElement : WELSAVOVidValueElement<float>
    {
        public override WELSAVOValueType Type => WELSAVOValueType.Float;
        public WELSAVOVidFloatValueElement(float value) : base(value)
        {
            Value = value;
        }
    }

    public class WELSAVOVidUintValueElement : WELSAVOVidValueElement<uint>
    {
        public override WELSAVOValueType Type => WELSAVOValueType.Uint;
        public WELSAVOVidUintValueElement(uint value) : base(value)
        {
            this.Value = value;
        }
    }

    public class WELSAVOVidShortValueElement : WELSAVOVidValueElement<short>
    {
        public override WELSAVOValueType Type => WELSAVOValueType.Short;
        public WELSAVOVidShortValueElement(short value) : base(value)
        {
            this.Value = value;
        }
    }

    public class WELSAVOVidUshortValueElement : WELSAVOVidValueElement<ushort>
    {
        public override WELSAVOValueType Type => WELSAVOValueType.Ushort;
        public WELSAVOVidUshortValueElement(ushort value) : base(value)
        {
            this.Value = value;
        }
    }


    public class WELSAVOVidLongValueElement : WELSAVOVidValueElement<long>
    {
        public override WELSAVOValueType Type => WELSAVOValueType.Long;
        public WELSAVOVidLongValueElement(long value) : base(value)
        {
            this.Value = value;
        }
    }

    public class WELSAVOVidUlongValueElement : WELSAVOVidValueElement<ulong>
    {
        public override WELSAVOValueType Type => WELSAVOValueType.Ulong;
        public WELSAVOVidUlongValueElement(ulong value) : base(value)
        {
            this.Value = value;
        }
    }


    public class WELSAVOVidByteValueElement : WELSAVOVidValueElement<byte>
    {
        public override WELSAVOValueType Type => WELSAVOValueType.Byte;
        public WELSAVOVidByteValueElement(byte value) : base(value)
        {
            this.Value = value;
        }
    }
}
