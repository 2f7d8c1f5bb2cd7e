/*
 * Wraps single values of many kinds (small and unsigned integers, bool, char, references,
 * pointers, boxed structs, arrays and methods) behind the shared Operand and TypedValue interface,
 * so the evaluator can read and write them as boxed objects, clone them, and narrow them to other
 * integer widths. Types of 32 bits or less widen to an IntValue through ToTypedValue, and ulong
 * widens to a LongValue. The ReadableValue subclasses behave like storage locations rather than
 * values: field, array-element, paired and wrapped operands forward reads to another place and
 * route writes back into it. The pointer-like wrappers keep a raw value next to an integer wrapper
 * built from it, so both must change together in SetValue.
 */
using System;
using System.Reflection;

public partial class ArithmeticEvaluator
{
    private sealed partial class ShortValue : ArithmeticEvaluator.Operand
    {
        public override ArithmeticEvaluator.Operand Clone()
        {
            // The clone carries the current short, so later SetValue calls on either operand do
            // not change the value the other was built with.
            return new ArithmeticEvaluator.ShortValue(this.value);
        }

        public override object GetValue()
        {
            return this.value;
        }

        /// <summary>
        /// Convert.ToInt16 turns null into 0 and throws OverflowException for numbers outside
        /// -32768..32767 rather than truncating them.
        /// </summary>
        public override void SetValue(object obj)
        {
            this.value = Convert.ToInt16(obj);
        }

        /// <summary>
        /// Presents the short as a 32-bit integer operand by sign-extending through ToInt32, so -5
        /// stays -5.
        /// </summary>
        public override ArithmeticEvaluator.TypedValue ToTypedValue()
        {
            return new ArithmeticEvaluator.IntValue(this.ToInt32());
        }

        /// <summary>
        /// In an unchecked context the cast keeps the low 8 bits, so 300 gives 44 and -1 gives -1.
        /// </summary>
        public override sbyte ToSByte()
        {
            return (sbyte)this.value;
        }

        public override byte ToByte()
        {
            return (byte)this.value;
        }

        public override short ToInt16()
        {
            return this.value;
        }

        /// <summary>
        /// Reinterprets the bits in an unchecked context, so -1 becomes 65535.
        /// </summary>
        public override ushort ToUInt16()
        {
            return (ushort)this.value;
        }

        public override int ToInt32()
        {
            return this.value;
        }

        /// <summary>
        /// Sign-extends before reinterpreting, so -1 becomes 4294967295 in an unchecked context.
        /// </summary>
        public override uint ToUInt32()
        {
            return (uint)this.value;
        }
    }

    private sealed partial class UShortValue : ArithmeticEvaluator.Operand
    {
        /// <summary>
        /// Holds the unsigned 16-bit value, range 0..65535, that every conversion below starts
        /// from.
        /// </summary>
        private ushort value;

        public override Type GetValueType()
        {
            return typeof(ushort);
        }

        public override ArithmeticEvaluator.Operand Clone()
        {
            return new ArithmeticEvaluator.UShortValue(this.value);
        }

        public override object GetValue()
        {
            return this.value;
        }

        public override void SetValue(object obj)
        {
            // Convert.ToUInt16 gives 0 for null and throws OverflowException for negative input
            // instead of wrapping it.
            this.value = Convert.ToUInt16(obj);
        }

        /// <summary>
        /// Zero-extends through ToInt32, so 65535 becomes the int 65535 rather than -1.
        /// </summary>
        public override ArithmeticEvaluator.TypedValue ToTypedValue()
        {
            return new ArithmeticEvaluator.IntValue(this.ToInt32());
        }

        public override sbyte ToSByte()
        {
            return (sbyte)this.value;
        }

        public override byte ToByte()
        {
            return (byte)this.value;
        }

        /// <summary>
        /// In an unchecked context values above 32767 wrap negative, so 65535 gives -1.
        /// </summary>
        public override short ToInt16()
        {
            return (short)this.value;
        }

        public override ushort ToUInt16()
        {
            return this.value;
        }

        public override int ToInt32()
        {
            return this.value;
        }

        public override uint ToUInt32()
        {
            return this.value;
        }
    }

    /// <summary>
    /// Stores a boolean and exposes it numerically only through ToInt32 and ToTypedValue.
    /// </summary>
    private sealed class BoolValue : ArithmeticEvaluator.Operand
    {
        private bool value;

        public BoolValue(bool value)
        {
            this.value = value;
        }

        public override ArithmeticEvaluator.Operand Clone()
        {
            return new ArithmeticEvaluator.BoolValue(this.value);
        }

        public override object GetValue()
        {
            return this.value;
        }

        public override void SetValue(object obj)
        {
            // Convert.ToBoolean maps null to false and any nonzero number to true.
            this.value = Convert.ToBoolean(obj);
        }

        public override ArithmeticEvaluator.TypedValue ToTypedValue()
        {
            return new ArithmeticEvaluator.IntValue(this.ToInt32());
        }

        /// <summary>
        /// Uses the usual numeric encoding of a boolean: false gives 0 and true gives 1, which is
        /// the value ToTypedValue wraps.
        /// </summary>
        public override int ToInt32()
        {
            if (!this.value)
            {
                return 0;
            }
            return 1;
        }
    }

    private sealed class CharValue : ArithmeticEvaluator.Operand
    {
        /// <summary>
        /// A UTF-16 code unit, treated numerically as its 0..65535 code.
        /// </summary>
        private char value;

        public CharValue(char value)
        {
            this.value = value;
        }

        public override ArithmeticEvaluator.Operand Clone()
        {
            return new ArithmeticEvaluator.CharValue(this.value);
        }

        public override object GetValue()
        {
            return this.value;
        }

        public override void SetValue(object obj)
        {
            // Convert.ToChar gives '\0' for null and throws for numbers outside 0..65535 and for
            // strings that are not exactly one character long.
            this.value = Convert.ToChar(obj);
        }

        public override ArithmeticEvaluator.TypedValue ToTypedValue()
        {
            // Widens the character code, so 'A' becomes the int 65.
            return new ArithmeticEvaluator.IntValue(this.ToInt32());
        }

        public override sbyte ToSByte()
        {
            return (sbyte)this.value;
        }

        public override byte ToByte()
        {
            return (byte)this.value;
        }

        public override short ToInt16()
        {
            return (short)this.value;
        }

        /// <summary>
        /// char converts implicitly to ushort with the same 16-bit code, so no cast is needed.
        /// </summary>
        public override ushort ToUInt16()
        {
            return this.value;
        }

        public override int ToInt32()
        {
            return this.value;
        }

        public override uint ToUInt32()
        {
            return this.value;
        }
    }

    private sealed partial class ByteValue : ArithmeticEvaluator.Operand
    {
        /// <summary>
        /// Holds 0..255; every wider conversion below is implicit, and only ToSByte can change the
        /// meaning of the value.
        /// </summary>
        private byte value;

        public override Type GetValueType()
        {
            return typeof(byte);
        }

        public override ArithmeticEvaluator.Operand Clone()
        {
            return new ArithmeticEvaluator.ByteValue(this.value);
        }

        public override object GetValue()
        {
            return this.value;
        }

        public override void SetValue(object obj)
        {
            // Convert.ToByte gives 0 for null and throws OverflowException for values outside
            // 0..255.
            this.value = Convert.ToByte(obj);
        }

        public override ArithmeticEvaluator.TypedValue ToTypedValue()
        {
            return new ArithmeticEvaluator.IntValue(this.ToInt32());
        }

        /// <summary>
        /// In an unchecked context 128..255 wrap to -128..-1, so 200 gives -56.
        /// </summary>
        public override sbyte ToSByte()
        {
            return (sbyte)this.value;
        }

        public override byte ToByte()
        {
            return this.value;
        }

        public override short ToInt16()
        {
            return this.value;
        }

        public override ushort ToUInt16()
        {
            return this.value;
        }

        public override int ToInt32()
        {
            return this.value;
        }

        public override uint ToUInt32()
        {
            return this.value;
        }
    }

    private sealed class SByteValue : ArithmeticEvaluator.Operand
    {
        /// <summary>
        /// Signed 8-bit storage, -128..127, sign-extended by every wider signed conversion.
        /// </summary>
        private sbyte value;

        public SByteValue(sbyte value)
        {
            this.value = value;
        }

        public override Type GetValueType()
        {
            return typeof(sbyte);
        }

        public override ArithmeticEvaluator.Operand Clone()
        {
            return new ArithmeticEvaluator.SByteValue(this.value);
        }

        public override object GetValue()
        {
            return this.value;
        }

        public override void SetValue(object obj)
        {
            // Convert.ToSByte gives 0 for null and throws OverflowException outside -128..127.
            this.value = Convert.ToSByte(obj);
        }

        public override ArithmeticEvaluator.TypedValue ToTypedValue()
        {
            return new ArithmeticEvaluator.IntValue(this.ToInt32());
        }

        public override sbyte ToSByte()
        {
            return this.value;
        }

        /// <summary>
        /// In an unchecked context -1 becomes 255, because the bits are reinterpreted.
        /// </summary>
        public override byte ToByte()
        {
            return (byte)this.value;
        }

        public override short ToInt16()
        {
            return this.value;
        }

        /// <summary>
        /// Sign-extends, then reinterprets, so -1 becomes 65535 in an unchecked context.
        /// </summary>
        public override ushort ToUInt16()
        {
            return (ushort)this.value;
        }

        public override int ToInt32()
        {
            return this.value;
        }

        /// <summary>
        /// Sign-extends, then reinterprets, so -1 becomes 4294967295 in an unchecked context.
        /// </summary>
        public override uint ToUInt32()
        {
            return (uint)this.value;
        }
    }

    private sealed class UIntValue : ArithmeticEvaluator.Operand
    {
        private uint value;

        public UIntValue(uint value)
        {
            this.value = value;
        }

        public override Type GetValueType()
        {
            return typeof(uint);
        }

        public override ArithmeticEvaluator.Operand Clone()
        {
            return new ArithmeticEvaluator.UIntValue(this.value);
        }

        public override object GetValue()
        {
            return this.value;
        }

        public override void SetValue(object obj)
        {
            // Convert.ToUInt32 gives 0 for null and throws OverflowException for negative input.
            this.value = Convert.ToUInt32(obj);
        }

        /// <summary>
        /// Goes through ToInt32, so in an unchecked context any value above int.MaxValue wraps:
        /// 4294967295 becomes the IntValue -1.
        /// </summary>
        public override ArithmeticEvaluator.TypedValue ToTypedValue()
        {
            return new ArithmeticEvaluator.IntValue(this.ToInt32());
        }

        public override sbyte ToSByte()
        {
            return (sbyte)this.value;
        }

        public override byte ToByte()
        {
            return (byte)this.value;
        }

        /// <summary>
        /// Keeps only the low 16 bits in an unchecked context, so 65536 gives 0.
        /// </summary>
        public override short ToInt16()
        {
            return (short)this.value;
        }

        public override ushort ToUInt16()
        {
            return (ushort)this.value;
        }

        public override int ToInt32()
        {
            return (int)this.value;
        }

        public override uint ToUInt32()
        {
            return this.value;
        }
    }

    private sealed class ULongValue : ArithmeticEvaluator.Operand
    {
        /// <summary>
        /// The only operand here whose range, up to 18446744073709551615, exceeds what a LongValue
        /// can hold.
        /// </summary>
        private ulong value;

        public ULongValue(ulong value)
        {
            this.value = value;
        }

        public override Type GetValueType()
        {
            return typeof(ulong);
        }

        public override ArithmeticEvaluator.Operand Clone()
        {
            return new ArithmeticEvaluator.ULongValue(this.value);
        }

        public override object GetValue()
        {
            return this.value;
        }

        public override void SetValue(object obj)
        {
            // Convert.ToUInt64 gives 0 for null and throws OverflowException for negative input.
            this.value = Convert.ToUInt64(obj);
        }

        /// <summary>
        /// Widens to a 64-bit signed operand; in an unchecked context values above long.MaxValue
        /// wrap negative, so ulong.MaxValue becomes -1.
        /// </summary>
        public override ArithmeticEvaluator.TypedValue ToTypedValue()
        {
            return new ArithmeticEvaluator.LongValue(this.ToInt64());
        }

        public override sbyte ToSByte()
        {
            return (sbyte)this.value;
        }

        public override byte ToByte()
        {
            return (byte)this.value;
        }

        public override short ToInt16()
        {
            return (short)this.value;
        }

        public override ushort ToUInt16()
        {
            return (ushort)this.value;
        }

        /// <summary>
        /// In an unchecked context only the low 32 bits survive, so 4294967296 gives 0.
        /// </summary>
        public override int ToInt32()
        {
            return (int)this.value;
        }

        public override uint ToUInt32()
        {
            return (uint)this.value;
        }

        public override long ToInt64()
        {
            return (long)this.value;
        }

        public override ulong ToUInt64()
        {
            return this.value;
        }
    }

    private sealed partial class ObjectValue : ArithmeticEvaluator.TypedValue
    {
        /// <summary>
        /// Holds any reference or boxed value unchanged; SetValue does no conversion or type check.
        /// </summary>
        private object value;

        public override Type GetValueType()
        {
            return typeof(object);
        }

        /// <summary>
        /// Reports TypeCode.Object whatever runtime type the stored value has.
        /// </summary>
        public override TypeCode GetTypeCode()
        {
            return TypeCode.Object;
        }

        public override ArithmeticEvaluator.Operand Clone()
        {
            return new ArithmeticEvaluator.ObjectValue(this.value);
        }

        public override object GetValue()
        {
            return this.value;
        }

        public override void SetValue(object obj)
        {
            this.value = obj;
        }

        /// <summary>
        /// Only a null reference counts as empty.
        /// </summary>
        public override bool HasValue()
        {
            return this.value != null;
        }
    }

    private sealed partial class PointerValue : ArithmeticEvaluator.TypedValue
    {
        /// <summary>
        /// The boxed pointer as passed to SetValue, unboxed later with System.Reflection.Pointer.
        /// </summary>
        private object value;

        /// <summary>
        /// The declared pointer type reported by GetValueType; the stored value is always an
        /// object, so this is what keeps the pointer's type.
        /// </summary>
        private Type type;

        /// <summary>
        /// The integer wrapper that every numeric conversion and ToType forwards to, rebuilt by
        /// each SetValue.
        /// </summary>
        private ArithmeticEvaluator.Operand inner;

        public override Type GetValueType()
        {
            return this.type;
        }

        /// <summary>
        /// Follows the process pointer width: 4-byte pointers report UInt32, any other width
        /// UInt64, whatever the wrapper's own signed type is.
        /// </summary>
        public override TypeCode GetTypeCode()
        {
            if (IntPtr.Size != 4)
            {
                return TypeCode.UInt64;
            }
            return TypeCode.UInt32;
        }

        public override ArithmeticEvaluator.Operand Clone()
        {
            return new ArithmeticEvaluator.PointerValue(this.value, this.type);
        }

        public override object GetValue()
        {
            return this.value;
        }

        /// <summary>
        /// The raw boxed pointer is kept for GetValue and ToPointer. All numeric conversions go
        /// through the integer wrapper built from it here, so the two must be set together.
        /// </summary>
        public override void SetValue(object obj)
        {
            this.value = obj;
            this.inner = ArithmeticEvaluator.PointerValue.WrapPointer(obj);
        }

        public override bool HasValue()
        {
            // A null box counts as no value, while WrapPointer turns it into address zero for the
            // numeric conversions.
            return this.value != null;
        }

        public override sbyte ToSByte()
        {
            return this.inner.ToSByte();
        }

        public override short ToInt16()
        {
            return this.inner.ToInt16();
        }

        public override int ToInt32()
        {
            return this.inner.ToInt32();
        }

        public override long ToInt64()
        {
            return this.inner.ToInt64();
        }

        public override byte ToByte()
        {
            return this.inner.ToByte();
        }

        public override ushort ToUInt16()
        {
            return this.inner.ToUInt16();
        }

        public override uint ToUInt32()
        {
            return this.inner.ToUInt32();
        }

        public override ulong ToUInt64()
        {
            return this.inner.ToUInt64();
        }

        public override float ToSingle()
        {
            return this.inner.ToSingle();
        }

        public override double ToDouble()
        {
            return this.inner.ToDouble();
        }

        public override IntPtr ToIntPtr()
        {
            return this.inner.ToIntPtr();
        }

        public override UIntPtr ToUIntPtr()
        {
            return this.inner.ToUIntPtr();
        }

        /// <summary>
        /// Unboxes the stored pointer directly instead of going through the integer wrapper; null
        /// gives a null pointer, as the wrapper gives zero.
        /// </summary>
        public unsafe override void* ToPointer()
        {
            return this.value != null ? Pointer.Unbox(this.value) : null;
        }

        public override object ToType(Type targetType, bool flag)
        {
            return this.inner.ToType(targetType, flag);
        }

        /// <summary>
        /// Unboxes the pointer's address and wraps it in a signed integer operand as wide as the
        /// process pointer, so numeric conversions see the raw address.
        /// </summary>
        private unsafe static ArithmeticEvaluator.Operand WrapPointer(object obj)
        {
            IntPtr intPtr;
            if (obj != null)
            {
                intPtr = new IntPtr(Pointer.Unbox(obj));
            }
            else
            {
                intPtr = IntPtr.Zero;
            }
            if (IntPtr.Size == 4)
            {
                return new ArithmeticEvaluator.IntValue(intPtr.ToInt32());
            }
            return new ArithmeticEvaluator.LongValue(intPtr.ToInt64());
        }
    }

    private sealed partial class StructValue : ArithmeticEvaluator.TypedValue
    {
        /// <summary>
        /// Holds a boxed value type or null; SetValue rejects anything else.
        /// </summary>
        private object value;

        /// <summary>
        /// Builds an independent box so field writes on the clone do not reach the original: a
        /// fresh default instance of the runtime type gets every public and non-public instance
        /// field copied over by reflection. The copy is shallow, so reference-type fields still
        /// point at the same objects, and a null value clones to null.
        /// </summary>
        public override ArithmeticEvaluator.Operand Clone()
        {
            object copy = null;
            if (this.value != null)
            {
                Type type = this.value.GetType();
                FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                copy = Activator.CreateInstance(type);
                for (int i = 0; i < fields.Length; i++)
                {
                    FieldInfo fieldInfo = fields[i];
                    fieldInfo.SetValue(copy, fieldInfo.GetValue(this.value));
                }
            }
            return new ArithmeticEvaluator.StructValue(copy);
        }

        public override object GetValue()
        {
            return this.value;
        }

        /// <summary>
        /// Null is accepted and any other value must be a boxed value type, otherwise an
        /// ArgumentException is thrown.
        /// </summary>
        public override void SetValue(object obj)
        {
            if (obj != null && !(obj is ValueType))
            {
                throw new ArgumentException();
            }
            this.value = obj;
        }
    }

    private sealed partial class ArrayValue : ArithmeticEvaluator.TypedValue
    {
        private Array array;

        public override ArithmeticEvaluator.Operand Clone()
        {
            return new ArithmeticEvaluator.ArrayValue(this.array);
        }

        public override object GetValue()
        {
            return this.array;
        }

        public override void SetValue(object obj)
        {
            // The cast throws InvalidCastException for anything that is not an Array; null passes
            // through.
            this.array = (Array)obj;
        }

        public override bool HasValue()
        {
            return this.array != null;
        }
    }

    /// <summary>
    /// Base for operands that stand for a storage location rather than a plain value; every
    /// subclass reports that it can be read.
    /// </summary>
    private abstract class ReadableValue : ArithmeticEvaluator.TypedValue
    {
        public override bool CanRead()
        {
            return true;
        }
    }

    /// <summary>
    /// Forwards reads, writes and field writes to another operand, so assignments through this
    /// operand land in that operand's storage.
    /// </summary>
    private sealed class WrappedValue : ArithmeticEvaluator.ReadableValue
    {
        private ArithmeticEvaluator.Operand inner;

        public WrappedValue(ArithmeticEvaluator.Operand inner)
        {
            this.inner = inner;
        }

        public override Type GetValueType()
        {
            return this.inner.GetValueType();
        }

        /// <summary>
        /// The clone shares the same inner operand, so writes through either one reach the same
        /// storage.
        /// </summary>
        public override ArithmeticEvaluator.Operand Clone()
        {
            return new ArithmeticEvaluator.WrappedValue(this.inner);
        }

        public override object GetValue()
        {
            return this.inner.GetValue();
        }

        public override void SetValue(object obj)
        {
            this.inner.SetValue(obj);
        }

        /// <summary>
        /// Checks only that an inner operand exists, not whether the inner operand itself holds a
        /// value.
        /// </summary>
        public override bool HasValue()
        {
            return this.inner != null;
        }

        public override void SetField(FieldInfo fieldInfo, object obj)
        {
            this.inner.SetField(fieldInfo, obj);
        }
    }

    /// <summary>
    /// Carries only a type, for cases where a type is known but no value exists; every read or
    /// write throws InvalidOperationException.
    /// </summary>
    private sealed class TypeOnlyValue : ArithmeticEvaluator.ReadableValue
    {
        private Type type;

        public TypeOnlyValue(Type type)
        {
            this.type = type;
        }

        public override Type GetValueType()
        {
            return this.type;
        }

        public override ArithmeticEvaluator.Operand Clone()
        {
            return new ArithmeticEvaluator.TypeOnlyValue(this.type);
        }

        public override object GetValue()
        {
            throw new InvalidOperationException();
        }

        public override void SetValue(object obj)
        {
            throw new InvalidOperationException();
        }

        public override void SetField(FieldInfo fieldInfo, object obj)
        {
            throw new InvalidOperationException();
        }
    }

    private sealed partial class PairValue : ArithmeticEvaluator.ReadableValue
    {
        /// <summary>
        /// The operand whose type and value are reported; second only mirrors what first ends up
        /// holding.
        /// </summary>
        private ArithmeticEvaluator.Operand first;

        private ArithmeticEvaluator.Operand second;

        public override Type GetValueType()
        {
            return this.first.GetValueType();
        }

        public override ArithmeticEvaluator.Operand Clone()
        {
            return new ArithmeticEvaluator.PairValue(this.first, this.second);
        }

        public override object GetValue()
        {
            return this.first.GetValue();
        }

        /// <summary>
        /// The order matters: first converts the incoming object to its own type, then second
        /// receives first's read-back value, so both hold the same converted value rather than the
        /// raw input.
        /// </summary>
        public override void SetValue(object obj)
        {
            this.first.SetValue(obj);
            this.second.SetValue(this.first.GetValue());
        }

        public override bool HasValue()
        {
            return this.first != null;
        }
    }

    /// <summary>
    /// Stands for one field of the value held by a target operand, reading it by reflection on each
    /// access.
    /// </summary>
    private sealed class FieldValue : ArithmeticEvaluator.ReadableValue
    {
        private FieldInfo field;

        private ArithmeticEvaluator.Operand target;

        public FieldValue(FieldInfo field, ArithmeticEvaluator.Operand target)
        {
            this.field = field;
            this.target = target;
        }

        /// <summary>
        /// Reports the field's declared type, not the runtime type of its current contents.
        /// </summary>
        public override Type GetValueType()
        {
            return this.field.FieldType;
        }

        public override ArithmeticEvaluator.Operand Clone()
        {
            return new ArithmeticEvaluator.FieldValue(this.field, this.target);
        }

        public override object GetValue()
        {
            // Reads from the target's current value each time, so changes made through the target
            // become visible here.
            return this.field.GetValue(this.target.GetValue());
        }

        public override void SetValue(object obj)
        {
            // Lets the target do the write, so a target holding a boxed struct, such as an array
            // element, can store the changed copy back.
            this.target.SetField(this.field, obj);
        }
    }

    private sealed partial class ArrayElementValue : ArithmeticEvaluator.ReadableValue
    {
        /// <summary>
        /// An array element located by array and one-dimensional index; reads and writes go
        /// straight to the array.
        /// </summary>
        private Array array;

        private int index;

        public override Type GetValueType()
        {
            return this.array.GetType().GetElementType();
        }

        public override ArithmeticEvaluator.Operand Clone()
        {
            return new ArithmeticEvaluator.ArrayElementValue(this.array, this.index);
        }

        /// <summary>
        /// Array.GetValue(int) works only on one-dimensional arrays and throws
        /// IndexOutOfRangeException when the index is out of bounds; struct elements come back as
        /// boxed copies.
        /// </summary>
        public override object GetValue()
        {
            return this.array.GetValue(this.index);
        }

        public override void SetValue(object obj)
        {
            this.array.SetValue(obj, this.index);
        }

        /// <summary>
        /// For a struct element the field is set on a boxed copy, so the copy is written back to
        /// the same index; otherwise the change would be lost. For example, setting X on element 2
        /// of an array of points changes the box and then stores it in slot 2. A reference-type
        /// element is changed in place and needs no write-back.
        /// </summary>
        public override void SetField(FieldInfo fieldInfo, object obj)
        {
            object element = this.GetValue();
            fieldInfo.SetValue(element, obj);
            if (element is ValueType)
            {
                this.SetValue(element);
            }
        }
    }

    private sealed partial class MethodValue : ArithmeticEvaluator.TypedValue
    {
        /// <summary>
        /// Holds a method or constructor; exposed numerically only as its entry-point address.
        /// </summary>
        private MethodBase method;

        public override Type GetValueType()
        {
            return typeof(MethodBase);
        }

        public override ArithmeticEvaluator.Operand Clone()
        {
            return new ArithmeticEvaluator.MethodValue(this.method);
        }

        public override object GetValue()
        {
            return this.method;
        }

        public override void SetValue(object obj)
        {
            // The cast throws InvalidCastException for anything that is not a MethodBase; null
            // passes through.
            this.method = (MethodBase)obj;
        }

        public override bool HasValue()
        {
            return this.method != null;
        }

        /// <summary>
        /// Resolves the method's code address through its runtime handle; a null method throws
        /// NullReferenceException.
        /// </summary>
        public override IntPtr ToIntPtr()
        {
            return this.method.MethodHandle.GetFunctionPointer();
        }
    }

    private sealed partial class IntPtrValue : ArithmeticEvaluator.TypedValue
    {
        /// <summary>
        /// The raw pointer returned by GetValue; the numeric conversions use inner instead.
        /// </summary>
        private IntPtr pointer;

        private ArithmeticEvaluator.Operand inner;

        /// <summary>
        /// Chooses the 32- or 64-bit integer wrapper to match the process pointer width, as
        /// PointerValue does.
        /// </summary>
        private static ArithmeticEvaluator.Operand WrapIntPtr(IntPtr intPtr)
        {
            if (IntPtr.Size == 4)
            {
                return new ArithmeticEvaluator.IntValue(intPtr.ToInt32());
            }
            return new ArithmeticEvaluator.LongValue(intPtr.ToInt64());
        }

        /// <summary>
        /// Delegates to the width-matched wrapper, so the reported code follows the process pointer
        /// size.
        /// </summary>
        public override TypeCode GetTypeCode()
        {
            return this.inner.GetTypeCode();
        }

        public override ArithmeticEvaluator.Operand Clone()
        {
            return new ArithmeticEvaluator.IntPtrValue(this.pointer);
        }

        public override object GetValue()
        {
            return this.pointer;
        }

        /// <summary>
        /// Unboxing throws NullReferenceException for null and InvalidCastException for anything
        /// other than a boxed IntPtr; the wrapper is rebuilt so conversions track the new pointer.
        /// </summary>
        public override void SetValue(object obj)
        {
            this.pointer = (IntPtr)obj;
            this.inner = ArithmeticEvaluator.IntPtrValue.WrapIntPtr(this.pointer);
        }

        /// <summary>
        /// Unlike PointerValue, emptiness means a zero address, so IntPtr.Zero reports no value.
        /// </summary>
        public override bool HasValue()
        {
            return this.pointer != IntPtr.Zero;
        }

        public override sbyte ToSByte()
        {
            return this.inner.ToSByte();
        }

        public override short ToInt16()
        {
            return this.inner.ToInt16();
        }
    }
}
