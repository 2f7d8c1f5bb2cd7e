using System;
using System.Reflection;

public partial class ArithmeticEvaluator
{
    /// <summary>
    /// Subtracts two stack values by the type GetOperationType picks for the pair; unsigned
    /// reinterprets the bits before subtracting and checkOverflow makes overflow throw
    /// OverflowException instead of wrapping.
    /// </summary>
    private unsafe Operand Subtract(Operand left, Operand right, bool checkOverflow, bool unsigned)
    {
        TypeCode type = GetOperationType(left, right);
        switch (type)
        {
            case TypeCode.Int32:
            {
                int result;
                if (unsigned)
                {
                    uint a = left.ToUInt32();
                    uint b = right.ToUInt32();
                    // With checkOverflow, 1u - 2u throws; without it the result wraps to
                    // 0xFFFFFFFF, which the int cast reads as -1.
                    result = (int)(checkOverflow ? checked(a - b) : unchecked(a - b));
                }
                else
                {
                    int a = left.ToInt32();
                    int b = right.ToInt32();
                    result = checkOverflow ? checked(a - b) : unchecked(a - b);
                }
                return new IntValue(result);
            }
            case TypeCode.UInt32:
            {
                int offset;
                if (unsigned)
                {
                    uint a = left.ToUInt32();
                    uint b = right.ToUInt32();
                    // The cast to int stays unchecked even when checkOverflow is set, so a large
                    // unsigned difference can become a negative offset.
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
                // ObjectValue2 or the cast throws.
                ObjectValue2 pointer = left.GetTypeCode() != type ? (ObjectValue2)right : (ObjectValue2)left;
                // The difference becomes the raw address itself, not the pointer's base plus an
                // offset, so 0x1000 minus 0x10 boxes address 0xFF0.
                IntPtr address = new IntPtr(offset);
                return new ObjectValue2(Pointer.Box(address.ToPointer(), pointer.GetValueType()), pointer.GetValueType());
            }
            case TypeCode.Int64:
            {
                long result;
                if (unsigned)
                {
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
                long offset;
                if (unsigned)
                {
                    ulong a = left.ToUInt64();
                    ulong b = right.ToUInt64();
                    // On a 32-bit process new IntPtr(long) throws OverflowException for offsets
                    // outside the int range.
                    offset = (long)(checkOverflow ? checked(a - b) : unchecked(a - b));
                }
                else
                {
                    long a = left.ToInt64();
                    long b = right.ToInt64();
                    offset = checkOverflow ? checked(a - b) : unchecked(a - b);
                }
                ObjectValue2 pointer = left.GetTypeCode() != type ? (ObjectValue2)right : (ObjectValue2)left;
                IntPtr address = new IntPtr(offset);
                return new ObjectValue2(Pointer.Box(address.ToPointer(), pointer.GetValueType()), pointer.GetValueType());
            }
            case TypeCode.Single:
            {
                // For floating-point operands the unsigned flag converts each value through
                // ToUnsigned before widening, so negative integer bits are read as large positive
                // numbers.
                float a = (unsigned ? left.ToUnsigned() : left).ToSingle();
                float b = (unsigned ? right.ToUnsigned() : right).ToSingle();
                return new FloatValue(a - b);
            }
            case TypeCode.Double:
            {
                double a = (unsigned ? left.ToUnsigned() : left).ToDouble();
                double b = (unsigned ? right.ToUnsigned() : right).ToDouble();
                return new DoubleValue(a - b);
            }
            default:
                throw new InvalidOperationException();
        }
    }

    /// <summary>
    /// Multiplies with the same type selection and overflow rules as Subtract; no pointer case
    /// exists, so unsigned-typed operands fall through to the exception.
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
                    uint a = left.ToUInt32();
                    uint b = right.ToUInt32();
                    // checked uint multiply throws once the true product exceeds 4294967295, for
                    // example 65536u * 65536u.
                    result = (int)(checkOverflow ? checked(a * b) : unchecked(a * b));
                }
                else
                {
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
                // A Single product is returned as a DoubleValue, unlike Subtract and Divide, which
                // keep FloatValue.
                return new DoubleValue(a * b);
            }
            case TypeCode.Double:
            {
                double a = (unsigned ? left.ToUnsigned() : left).ToDouble();
                double b = (unsigned ? right.ToUnsigned() : right).ToDouble();
                return new DoubleValue(a * b);
            }
            default:
                throw new InvalidOperationException();
        }
    }

    /// <summary>
    /// Divides without any overflow flag; integer cases use C# division, which truncates toward
    /// zero, so -7 / 2 gives -3.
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
                    uint a = left.ToUInt32();
                    uint b = right.ToUInt32();
                    // A zero divisor throws DivideByZeroException in the integer cases, while
                    // float and double cases yield infinity or NaN.
                    result = (int)(a / b);
                }
                else
                {
                    int a = left.ToInt32();
                    int b = right.ToInt32();
                    // int.MinValue / -1 throws OverflowException here regardless of checking mode.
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
    /// The type comes from the left operand alone, not GetOperationType, so right is converted to
    /// whatever width left has.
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
                    uint a = left.ToUInt32();
                    uint b = right.ToUInt32();
                    // Bits are reinterpreted as unsigned first, so -1 % 2 here computes 4294967295
                    // % 2 and returns 1.
                    return new IntValue((int)(a % b));
                }
                int x = left.ToInt32();
                int y = right.ToInt32();
                // The sign of a C# remainder follows the dividend, so -7 % 2 gives -1 and 7 % -2
                // gives 1.
                return new IntValue(x % y);
            }
            case TypeCode.Int64:
            {
                if (unsigned)
                {
                    ulong a = left.ToUInt64();
                    ulong b = right.ToUInt64();
                    return new LongValue((long)(a % b));
                }
                long x = left.ToInt64();
                long y = right.ToInt64();
                return new LongValue(x % y);
            }
            // Floating-point and pointer operands are not accepted for remainder and raise
            // InvalidOperationException.
            default:
                throw new InvalidOperationException();
        }
    }
}
