/*
 * Evaluates the IL subtraction, multiplication, division and remainder opcodes, with their
 * overflow-checked and unsigned forms, on two boxed values. Evaluate wraps each value in an
 * Operand subclass chosen by its runtime type, sends both to the operation the opcode names and
 * returns the result's boxed value. Subtract, Multiply and Divide take the wider type of the two
 * operands from GetOperationType, while Remainder uses the left operand's type. Operands are read
 * through the Operand conversion chain. Unsigned forms reinterpret the integer bits as uint or
 * ulong, or go through ToUnsigned when the arithmetic is floating-point. Each call builds fresh
 * operand objects and returns a new result.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;

public partial class ArithmeticEvaluator
{
    /// <summary>
    /// The checkOverflow flag picks between explicit checked and unchecked expressions, so the flag
    /// rather than the build setting decides whether integer subtraction throws OverflowException.
    /// Floating-point subtraction does not throw, so those branches ignore it.
    /// </summary>
    private unsafe Operand Subtract(Operand left, Operand right, bool checkOverflow, bool unsigned)
    {
        // The wider type wins, so an int minus a long is done as Int64. A type outside Int32 to
        // Double reaches default and throws.
        TypeCode type = GetOperationType(left, right);
        switch (type)
        {
            case TypeCode.Int32:
            {
                int result;
                if (unsigned)
                {
                    // Example: 3 - 5 as uint throws OverflowException when checked. Unchecked, it
                    // wraps to 4294967294, which the int cast stores as -2 in an unchecked
                    // context.
                    uint a = left.ToUInt32();
                    uint b = right.ToUInt32();
                    result = (int)(checkOverflow ? checked(a - b) : unchecked(a - b));
                }
                else
                {
                    // int.MaxValue - (-1) throws when checkOverflow is set and wraps to
                    // int.MinValue otherwise.
                    int a = left.ToInt32();
                    int b = right.ToInt32();
                    result = checkOverflow ? checked(a - b) : unchecked(a - b);
                }
                return new IntValue(result);
            }
            case TypeCode.UInt32:
            {
                // Both operands, the pointer included, are read as 32-bit integers, and their
                // difference gives the new address as an int.
                int offset;
                if (unsigned)
                {
                    uint a = left.ToUInt32();
                    uint b = right.ToUInt32();
                    offset = (int)(checkOverflow ? checked(a - b) : unchecked(a - b));
                }
                else
                {
                    int a = left.ToInt32();
                    int b = right.ToInt32();
                    offset = checkOverflow ? checked(a - b) : unchecked(a - b);
                }
                // Whichever operand already carries the result type is taken as the pointer, so
                // its element type is kept on the result; the other operand must also be an
                // PointerValue or the cast throws.
                PointerValue pointer = left.GetTypeCode() != type ? (PointerValue)right : (PointerValue)left;
                // The offset becomes an IntPtr and then a raw pointer. Pointer.Box wraps it with
                // the chosen pointer's type, and the same type is given to the new PointerValue,
                // so the result stays typed.
                return new PointerValue(Pointer.Box(new IntPtr(offset).ToPointer(), pointer.GetValueType()), pointer.GetValueType());
            }
            case TypeCode.Int64:
            {
                long result;
                if (unsigned)
                {
                    // Example: unchecked unsigned 0 - 1 gives ulong.MaxValue, which the long cast
                    // turns into -1.
                    ulong a = left.ToUInt64();
                    ulong b = right.ToUInt64();
                    result = (long)(checkOverflow ? checked(a - b) : unchecked(a - b));
                }
                else
                {
                    long a = left.ToInt64();
                    long b = right.ToInt64();
                    result = checkOverflow ? checked(a - b) : unchecked(a - b);
                }
                return new LongValue(result);
            }
            case TypeCode.UInt64:
            {
                // Same as the UInt32 branch but with 64-bit reads. On a 32-bit process, new
                // IntPtr(long) throws OverflowException for an offset outside the int range.
                long offset;
                if (unsigned)
                {
                    ulong a = left.ToUInt64();
                    ulong b = right.ToUInt64();
                    offset = (long)(checkOverflow ? checked(a - b) : unchecked(a - b));
                }
                else
                {
                    long a = left.ToInt64();
                    long b = right.ToInt64();
                    offset = checkOverflow ? checked(a - b) : unchecked(a - b);
                }
                PointerValue pointer = left.GetTypeCode() != type ? (PointerValue)right : (PointerValue)left;
                return new PointerValue(Pointer.Box(new IntPtr(offset).ToPointer(), pointer.GetValueType()), pointer.GetValueType());
            }
            case TypeCode.Single:
            {
                // With unsigned set, an integer operand becomes a DoubleValue holding its bits
                // read as unsigned, and ToSingle then narrows it. A float operand passes through
                // unchanged.
                float a = (unsigned ? left.ToUnsigned() : left).ToSingle();
                float b = (unsigned ? right.ToUnsigned() : right).ToSingle();
                return new FloatValue(a - b);
            }
            case TypeCode.Double:
            {
                // Example: Sub_Ovf_Un with int -1 and double 0.5 reads -1 as 4294967295, giving
                // 4294967294.5.
                double a = (unsigned ? left.ToUnsigned() : left).ToDouble();
                double b = (unsigned ? right.ToUnsigned() : right).ToDouble();
                return new DoubleValue(a - b);
            }
            default:
                throw new InvalidOperationException();
        }
    }

    /// <summary>
    /// Same layout as Subtract but without pointer branches, so a UInt32 or UInt64 operation type
    /// reaches default and throws InvalidOperationException.
    /// </summary>
    private Operand Multiply(Operand left, Operand right, bool checkOverflow, bool unsigned)
    {
        TypeCode type = GetOperationType(left, right);
        switch (type)
        {
            case TypeCode.Int32:
            {
                int result;
                if (unsigned)
                {
                    // Example: 65536 * 65536 as uint throws OverflowException when checked and
                    // wraps to 0 when not.
                    uint a = left.ToUInt32();
                    uint b = right.ToUInt32();
                    result = (int)(checkOverflow ? checked(a * b) : unchecked(a * b));
                }
                else
                {
                    // int.MinValue * -1 throws when checked and stays int.MinValue when unchecked.
                    int a = left.ToInt32();
                    int b = right.ToInt32();
                    result = checkOverflow ? checked(a * b) : unchecked(a * b);
                }
                return new IntValue(result);
            }
            case TypeCode.Int64:
            {
                long result;
                if (unsigned)
                {
                    ulong a = left.ToUInt64();
                    ulong b = right.ToUInt64();
                    // Unchecked, the 64-bit product is reduced modulo 2^64 and then reinterpreted
                    // as long.
                    result = (long)(checkOverflow ? checked(a * b) : unchecked(a * b));
                }
                else
                {
                    long a = left.ToInt64();
                    long b = right.ToInt64();
                    result = checkOverflow ? checked(a * b) : unchecked(a * b);
                }
                return new LongValue(result);
            }
            case TypeCode.Single:
            {
                float a = (unsigned ? left.ToUnsigned() : left).ToSingle();
                float b = (unsigned ? right.ToUnsigned() : right).ToSingle();
                return new FloatValue(a * b);
            }
            case TypeCode.Double:
            {
                // Example: Mul_Ovf_Un with int -2 and double 0.5 reads -2 as 4294967294, giving
                // 2147483647.
                double a = (unsigned ? left.ToUnsigned() : left).ToDouble();
                double b = (unsigned ? right.ToUnsigned() : right).ToDouble();
                return new DoubleValue(a * b);
            }
            default:
                throw new InvalidOperationException();
        }
    }

    /// <summary>
    /// Division has no overflow flag. Integer division by zero throws DivideByZeroException, and
    /// MinValue / -1 throws OverflowException in either context, while floating-point division by
    /// zero gives infinity or NaN.
    /// </summary>
    private Operand Divide(Operand left, Operand right, bool unsigned)
    {
        TypeCode type = GetOperationType(left, right);
        switch (type)
        {
            case TypeCode.Int32:
            {
                int result;
                if (unsigned)
                {
                    // Example: -7 / 2 is 4294967289 / 2 = 2147483644 on this path, but -3 on the
                    // signed path, which truncates toward zero.
                    uint a = left.ToUInt32();
                    uint b = right.ToUInt32();
                    result = (int)(a / b);
                }
                else
                {
                    int a = left.ToInt32();
                    int b = right.ToInt32();
                    result = a / b;
                }
                return new IntValue(result);
            }
            case TypeCode.Int64:
            {
                long result;
                if (unsigned)
                {
                    ulong a = left.ToUInt64();
                    ulong b = right.ToUInt64();
                    // A quotient at or above 2^63 turns negative in the long cast; for example,
                    // ulong.MaxValue / 1 returns -1.
                    result = (long)(a / b);
                }
                else
                {
                    long a = left.ToInt64();
                    long b = right.ToInt64();
                    result = a / b;
                }
                return new LongValue(result);
            }
            case TypeCode.Single:
            {
                float a = (unsigned ? left.ToUnsigned() : left).ToSingle();
                float b = (unsigned ? right.ToUnsigned() : right).ToSingle();
                return new FloatValue(a / b);
            }
            case TypeCode.Double:
            {
                double a = (unsigned ? left.ToUnsigned() : left).ToDouble();
                double b = (unsigned ? right.ToUnsigned() : right).ToDouble();
                return new DoubleValue(a / b);
            }
            default:
                throw new InvalidOperationException();
        }
    }

    /// <summary>
    /// Only the left operand's type picks the branch. The right operand is read through the
    /// matching conversion whatever its own type, so a LongValue right under an Int32 left is cut
    /// by its ToInt32, and a floating-point left throws InvalidOperationException.
    /// </summary>
    private Operand Remainder(Operand left, Operand right, bool unsigned)
    {
        TypeCode type = left.GetTypeCode();
        switch (type)
        {
            case TypeCode.Int32:
            {
                if (unsigned)
                {
                    // Example: -7 rem 3 gives -1 on the signed path, since C# keeps the dividend's
                    // sign, but 0 here, because 4294967289 is a multiple of 3. A zero divisor
                    // throws DivideByZeroException.
                    uint a = left.ToUInt32();
                    uint b = right.ToUInt32();
                    return new IntValue((int)(a % b));
                }
                int x = left.ToInt32();
                int y = right.ToInt32();
                return new IntValue(x % y);
            }
            case TypeCode.Int64:
            {
                if (unsigned)
                {
                    ulong a = left.ToUInt64();
                    ulong b = right.ToUInt64();
                    // The remainder is below the divisor, so the long cast can make it negative
                    // only when the divisor exceeds long.MaxValue.
                    return new LongValue((long)(a % b));
                }
                long x = left.ToInt64();
                long y = right.ToInt64();
                return new LongValue(x % y);
            }
            default:
                throw new InvalidOperationException();
        }
    }

    /// <summary>
    /// Wraps both values in the operand class for their type, runs the operation that the opcode
    /// names and returns the result's value. Any other opcode throws InvalidOperationException.
    /// </summary>
    public object Evaluate(OpCode opCode, object left, object right)
    {
        Operand a = ArithmeticEvaluator.Wrap(left);
        Operand b = ArithmeticEvaluator.Wrap(right);
        Operand result;
        // The overflow flag is set for every opcode but the plain one, and the unsigned flag only
        // for _Un. So Sub is signed and unchecked, Sub_Ovf is signed and checked, and Sub_Ovf_Un
        // is unsigned and checked.
        if (opCode == OpCodes.Sub || opCode == OpCodes.Sub_Ovf || opCode == OpCodes.Sub_Ovf_Un)
        {
            result = this.Subtract(a, b, opCode != OpCodes.Sub, opCode == OpCodes.Sub_Ovf_Un);
        }
        else if (opCode == OpCodes.Mul || opCode == OpCodes.Mul_Ovf || opCode == OpCodes.Mul_Ovf_Un)
        {
            result = this.Multiply(a, b, opCode != OpCodes.Mul, opCode == OpCodes.Mul_Ovf_Un);
        }
        else if (opCode == OpCodes.Div || opCode == OpCodes.Div_Un)
        {
            // Div and Rem have no overflow forms, so only the unsigned flag is passed.
            result = this.Divide(a, b, opCode == OpCodes.Div_Un);
        }
        else if (opCode == OpCodes.Rem || opCode == OpCodes.Rem_Un)
        {
            result = this.Remainder(a, b, opCode == OpCodes.Rem_Un);
        }
        else
        {
            throw new InvalidOperationException();
        }
        // The caller gets a plain boxed number or pointer back, not an Operand.
        return result.GetValue();
    }

    /// <summary>
    /// A boxed pointer keeps no element type, so it is wrapped as void*.
    /// </summary>
    private static Operand Wrap(object value)
    {
        // Case order matters. Every primitive and IntPtr are value types, so they must come before
        // the ValueType case, which would otherwise take them as structs. A null value matches no
        // type pattern and falls to default.
        switch (value)
        {
            case bool v: return new BoolValue(v);
            case char v: return new CharValue(v);
            case sbyte v: return new SByteValue(v);
            case byte v: return new ByteValue(v);
            case short v: return new ShortValue(v);
            case ushort v: return new UShortValue(v);
            case int v: return new IntValue(v);
            case uint v: return new UIntValue(v);
            case long v: return new LongValue(v);
            case ulong v: return new ULongValue(v);
            case float v: return new FloatValue(v);
            case double v: return new DoubleValue(v);
            case IntPtr v: return new IntPtrValue(v);
            case Pointer _: return new PointerValue(value, typeof(void*));
            // Arrays are reference types and must be caught before the default case.
            case Array v: return new ArrayValue(v);
            // Any other boxed value type, such as decimal, is kept whole as a StructValue.
            case ValueType _: return new StructValue(value);
            default: return new ObjectValue(value);
        }
    }

    /// <summary>
    /// Picks the type of a binary operation: of Int32, UInt32 or UInt64 (a pointer), Int64, Single
    /// and Double the later code wins. Any other type gives Object, which every switch sends to
    /// its InvalidOperationException.
    /// </summary>
    private TypeCode GetOperationType(Operand left, Operand right)
    {
        TypeCode a = left.GetTypeCode();
        TypeCode b = right.GetTypeCode();
        // TypeCode numbers run Int32, UInt32, Int64, UInt64, Single, Double in that order, so this
        // range check keeps exactly those six.
        if (a < TypeCode.Int32 || a > TypeCode.Double || b < TypeCode.Int32 || b > TypeCode.Double)
        {
            return TypeCode.Object;
        }
        // Example: Int32 with Int64 gives Int64, and Int64 with Single gives Single, so a long
        // times a float is computed in float.
        return a > b ? a : b;
    }

    /// <summary>
    /// A value on the evaluation stack. A conversion that a subclass does not override comes from
    /// the narrower one that it does: ToInt64 and ToUInt64 widen ToInt32 and ToUInt32, ToSingle
    /// and ToDouble convert ToInt64. An operand with no number throws InvalidOperationException.
    /// </summary>
    private abstract class Operand
    {
        public abstract ArithmeticEvaluator.Operand Clone();

        public abstract object GetValue();

        public abstract void SetValue(object obj);

        public abstract ArithmeticEvaluator.TypedValue ToTypedValue();

        public virtual Type GetValueType()
        {
            object value = this.GetValue();
            // A null value reports object, so this never returns a null type.
            return value != null ? value.GetType() : typeof(object);
        }

        /// <summary>
        /// The type that arithmetic sees: small integers count as Int32 through ToTypedValue.
        /// </summary>
        public virtual TypeCode GetTypeCode()
        {
            return this.ToTypedValue().GetTypeCode();
        }

        public virtual bool HasValue()
        {
            return this.GetValue() != null;
        }

        public virtual bool CanRead()
        {
            return false;
        }

        /// <summary>
        /// Writes into the held object itself; a boxed struct is changed in its box.
        /// </summary>
        public virtual void SetField(FieldInfo fieldInfo, object obj)
        {
            // For an instance field, a null held value makes FieldInfo.SetValue throw.
            fieldInfo.SetValue(this.GetValue(), obj);
        }

        public virtual int ToInt32()
        {
            throw new InvalidOperationException();
        }

        public virtual sbyte ToSByte()
        {
            // The narrow conversions truncate in an unchecked context; for example, an int 300
            // gives 44 as a byte and as an sbyte.
            return (sbyte)this.ToInt32();
        }

        public virtual byte ToByte()
        {
            return (byte)this.ToInt32();
        }

        public virtual short ToInt16()
        {
            return (short)this.ToInt32();
        }

        public virtual ushort ToUInt16()
        {
            return (ushort)this.ToInt32();
        }

        public virtual uint ToUInt32()
        {
            // Reinterprets the bits, so -1 reads as 4294967295.
            return (uint)this.ToInt32();
        }

        public virtual long ToInt64()
        {
            // Sign-extends, so -1 stays -1.
            return this.ToInt32();
        }

        public virtual ulong ToUInt64()
        {
            // Zero-extends through ToUInt32, so an int -1 gives 4294967295 rather than
            // ulong.MaxValue. LongValue overrides this to keep all 64 bits.
            return this.ToUInt32();
        }

        public virtual float ToSingle()
        {
            // Goes through the 64-bit value, so large values round; for example, 16777217 becomes
            // 16777216 as a float.
            return this.ToInt64();
        }

        public virtual double ToDouble()
        {
            return this.ToInt64();
        }

        public virtual IntPtr ToIntPtr()
        {
            // On a 32-bit process, new IntPtr(long) throws OverflowException for values outside
            // the int range.
            return new IntPtr(this.ToInt64());
        }

        public virtual UIntPtr ToUIntPtr()
        {
            return new UIntPtr(this.ToUInt64());
        }

        public unsafe virtual void* ToPointer()
        {
            return this.ToIntPtr().ToPointer();
        }

        public virtual object ToType(Type targetType, bool flag)
        {
            // Convert.ChangeType needs a held value that implements IConvertible and throws
            // InvalidCastException otherwise.
            return Convert.ChangeType(this.GetValue(), targetType);
        }

        /// <summary>
        /// Reads the integer bits as unsigned, as a DoubleValue that floating-point arithmetic can
        /// take; any other operand comes back as it is.
        /// </summary>
        public virtual ArithmeticEvaluator.Operand ToUnsigned()
        {
            // Integer operands that reach arithmetic as Int32 or Int64 are reinterpreted; pointers
            // and floating-point values fall to default.
            switch (this.GetTypeCode())
            {
                case TypeCode.Int32:
                    // Example: an IntValue of -1 becomes 4294967295.0.
                    return new ArithmeticEvaluator.DoubleValue(this.ToUInt32());
                case TypeCode.Int64:
                    // Example: a LongValue of -1 becomes 18446744073709551615, which double rounds
                    // to 2^64.
                    return new ArithmeticEvaluator.DoubleValue(this.ToUInt64());
                default:
                    return this;
            }
        }
    }

    /// <summary>
    /// Base of the values that arithmetic works on; the small integer operands turn into one
    /// through ToTypedValue.
    /// </summary>
    private abstract class TypedValue : ArithmeticEvaluator.Operand
    {
        public override TypeCode GetTypeCode()
        {
            // The code comes from the boxed value's runtime type, so IntValue reports Int32,
            // LongValue Int64, FloatValue Single and DoubleValue Double.
            return Type.GetTypeCode(this.GetValueType());
        }

        public override ArithmeticEvaluator.TypedValue ToTypedValue()
        {
            return this;
        }
    }

    /// <summary>
    /// Overriding ToInt32 alone gives this class every other conversion through the base chain, so
    /// its ToUInt64 of -1 is 4294967295.
    /// </summary>
    private sealed class IntValue : ArithmeticEvaluator.TypedValue
    {
        private int value;

        public IntValue(int value)
        {
            this.value = value;
        }

        public override ArithmeticEvaluator.Operand Clone()
        {
            return new ArithmeticEvaluator.IntValue(this.value);
        }

        public override object GetValue()
        {
            return this.value;
        }

        public override void SetValue(object obj)
        {
            // Convert.ToInt32 rounds a fractional input to the nearest even integer (2.5 gives 2)
            // and throws OverflowException outside the int range.
            this.value = Convert.ToInt32(obj);
        }

        public override int ToInt32()
        {
            return this.value;
        }
    }

    private sealed class LongValue : ArithmeticEvaluator.TypedValue
    {
        private long value;

        public LongValue(long value)
        {
            this.value = value;
        }

        public override ArithmeticEvaluator.Operand Clone()
        {
            return new ArithmeticEvaluator.LongValue(this.value);
        }

        public override object GetValue()
        {
            return this.value;
        }

        public override void SetValue(object obj)
        {
            this.value = Convert.ToInt64(obj);
        }

        public override int ToInt32()
        {
            // Keeps only the low 32 bits in an unchecked context; for example, 4294967301 gives 5.
            // ToUInt32 is not overridden, so it truncates the same way.
            return (int)this.value;
        }

        public override long ToInt64()
        {
            return this.value;
        }

        public override ulong ToUInt64()
        {
            // Reinterprets the bits, so -1 gives ulong.MaxValue.
            return (ulong)this.value;
        }
    }

    /// <summary>
    /// Floating-point values give no integer conversion, so an integer operation that reaches one
    /// throws InvalidOperationException.
    /// </summary>
    private sealed class FloatValue : ArithmeticEvaluator.TypedValue
    {
        private float value;

        public FloatValue(float value)
        {
            this.value = value;
        }

        public override ArithmeticEvaluator.Operand Clone()
        {
            return new ArithmeticEvaluator.FloatValue(this.value);
        }

        public override object GetValue()
        {
            return this.value;
        }

        public override void SetValue(object obj)
        {
            this.value = Convert.ToSingle(obj);
        }

        public override float ToSingle()
        {
            return this.value;
        }

        public override double ToDouble()
        {
            // Widening keeps the float's exact value, so 0.1f reads as about 0.10000000149.
            return this.value;
        }
    }

    /// <summary>
    /// Without a ToInt32 override, integer conversions on this class throw
    /// InvalidOperationException, as they do for FloatValue.
    /// </summary>
    private sealed class DoubleValue : ArithmeticEvaluator.TypedValue
    {
        private double value;

        public DoubleValue(double value)
        {
            this.value = value;
        }

        public override ArithmeticEvaluator.Operand Clone()
        {
            return new ArithmeticEvaluator.DoubleValue(this.value);
        }

        public override object GetValue()
        {
            return this.value;
        }

        public override void SetValue(object obj)
        {
            this.value = Convert.ToDouble(obj);
        }

        public override float ToSingle()
        {
            // Narrows to the nearest float; magnitudes beyond the float range become infinity.
            return (float)this.value;
        }

        public override double ToDouble()
        {
            return this.value;
        }
    }

    private sealed partial class ShortValue
    {
        private short value;

        public ShortValue(short value)
        {
            this.value = value;
        }
    }

    private sealed partial class UShortValue
    {
        public UShortValue(ushort value)
        {
            this.value = value;
        }
    }

    private sealed partial class ByteValue
    {
        public ByteValue(byte value)
        {
            this.value = value;
        }
    }

    private sealed partial class ObjectValue
    {
        public ObjectValue(object value)
        {
            this.value = value;
        }
    }

    private sealed partial class PointerValue
    {
        public PointerValue(object value, Type type)
        {
            // The type is stored before SetValue runs, so it is already in place during that call.
            this.type = type;
            this.SetValue(value);
        }
    }

    private sealed partial class StructValue
    {
        public StructValue(object value)
        {
            this.value = value;
        }
    }

    private sealed partial class ArrayValue
    {
        public ArrayValue(Array array)
        {
            this.array = array;
        }
    }

    private sealed partial class PairValue
    {
        public PairValue(ArithmeticEvaluator.Operand first, ArithmeticEvaluator.Operand second)
        {
            this.first = first;
            this.second = second;
        }
    }

    private sealed partial class ArrayElementValue
    {
        public ArrayElementValue(Array array, int index)
        {
            this.array = array;
            this.index = index;
        }
    }

    private sealed partial class MethodValue
    {
        public MethodValue(MethodBase method)
        {
            this.method = method;
        }
    }

    private sealed partial class IntPtrValue
    {
        public IntPtrValue(IntPtr pointer)
        {
            this.SetValue(pointer);
        }

        public override int ToInt32()
        {
            return this.inner.ToInt32();
        }

        public override long ToInt64()
        {
            return this.inner.ToInt64();
        }

        public override ulong ToUInt64()
        {
            return this.inner.ToUInt64();
        }
    }
}
