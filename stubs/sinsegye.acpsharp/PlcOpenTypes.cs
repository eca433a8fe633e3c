// Stand-in for the controller data types of the PLC vendor's library sinsegye.acpsharp:
// plain value holders with the members the driver calls.
using System.Globalization;

namespace sinsegye.acpsharp.plcopen
{
    /// <summary>
    /// Defines a controller value that can be read and written.
    /// </summary>
    public interface IPlcOpenType
    {
        /// <summary>
        /// Gets the value; an array gives its element values.
        /// </summary>
        object GetValue();

        /// <summary>
        /// Writes the value, converted to the controller type; an array takes an array of values
        /// or of controller values, element by element.
        /// </summary>
        void WriteValue(object value);
    }

    /// <summary>
    /// Represents a scalar controller value of the .NET type T.
    /// </summary>
    public abstract class PlcOpenType<T> : IPlcOpenType where T : notnull
    {
        public T Value { get; set; } = default!;

        public object GetValue() => Value;

        public void WriteValue(object value) =>
            Value = (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Represents a one-dimensional controller array of elements of the type T.
    /// </summary>
    public abstract class PlcOpenArray<T> : IPlcOpenType where T : IPlcOpenType, new()
    {
        /// <summary>
        /// Gets the elements, which each array type keeps in its own field.
        /// </summary>
        protected abstract IPlcOpenType[] Items { get; }

        /// <summary>
        /// Creates the given number of elements with default values.
        /// </summary>
        protected static IPlcOpenType[] CreateItems(int length) =>
            Enumerable.Range(0, length).Select(_ => (IPlcOpenType)new T()).ToArray();

        public object GetValue() => Items.Select(item => item.GetValue()).ToArray();

        public void WriteValue(object value)
        {
            // Elements beyond either length are left as they are.
            Array values = (Array)value;

            for (int i = 0; i < Items.Length && i < values.Length; i++)
            {
                object item = values.GetValue(i)!;
                Items[i].WriteValue(item is IPlcOpenType plcItem ? plcItem.GetValue() : item);
            }
        }
    }

    public class BOOL : PlcOpenType<bool> { }
    public class INT : PlcOpenType<short> { }
    public class DINT : PlcOpenType<int> { }
    public class REAL : PlcOpenType<float> { }
    public class LREAL : PlcOpenType<double> { }

    // The array types take a code, which the stand-in does not use, and the length.
    public class BOOL_ARRAY : PlcOpenArray<BOOL>
    {
        private readonly IPlcOpenType[] _oneDimensionalItems;
        public BOOL_ARRAY(int code, int length) => _oneDimensionalItems = CreateItems(length);
        protected override IPlcOpenType[] Items => _oneDimensionalItems;
    }

    public class INT_ARRAY : PlcOpenArray<INT>
    {
        private readonly IPlcOpenType[] _oneDimensionalItems;
        public INT_ARRAY(int code, int length) => _oneDimensionalItems = CreateItems(length);
        protected override IPlcOpenType[] Items => _oneDimensionalItems;
    }

    public class DINT_ARRAY : PlcOpenArray<DINT>
    {
        private readonly IPlcOpenType[] _oneDimensionalItems;
        public DINT_ARRAY(int code, int length) => _oneDimensionalItems = CreateItems(length);
        protected override IPlcOpenType[] Items => _oneDimensionalItems;
    }

    public class REAL_ARRAY : PlcOpenArray<REAL>
    {
        private readonly IPlcOpenType[] _oneDimensionalItems;
        public REAL_ARRAY(int code, int length) => _oneDimensionalItems = CreateItems(length);
        protected override IPlcOpenType[] Items => _oneDimensionalItems;
    }

    public class LREAL_ARRAY : PlcOpenArray<LREAL>
    {
        private readonly IPlcOpenType[] _oneDimensionalItems;
        public LREAL_ARRAY(int code, int length) => _oneDimensionalItems = CreateItems(length);
        protected override IPlcOpenType[] Items => _oneDimensionalItems;
    }
}
