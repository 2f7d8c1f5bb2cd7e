/*
 * Checks ArithmeticEvaluator.Evaluate on Sub, Mul, Div and Rem, including the overflow-checked and
 * unsigned forms, with mixed operand types. Each test runs an opcode and two boxed operands
 * through Run and asserts the boxed result, whose runtime type must also match, or the exception
 * type.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using Xunit;

public class ArithmeticEvaluatorTests
{
    private readonly ArithmeticEvaluator evaluator = new ArithmeticEvaluator();

    private object Run(OpCode opCode, object left, object right)
    {
        return this.evaluator.Evaluate(opCode, left, right);
    }

    [Fact]
    public unsafe void Subtraction()
    {
        // Plain Sub wraps, so int.MinValue - 1 gives int.MaxValue; Sub_Ovf on the same input must
        // throw.
        Assert.Equal(int.MaxValue, this.Run(OpCodes.Sub, int.MinValue, 1));
        Assert.Equal(5L, this.Run(OpCodes.Sub, 7L, 2L));
        Assert.Throws<OverflowException>(() => this.Run(OpCodes.Sub_Ovf, int.MinValue, 1));
        Assert.Throws<OverflowException>(() => this.Run(OpCodes.Sub_Ovf, long.MinValue, 1L));
        // uint operands are evaluated as int, so 1u - 2u comes back as int -1; Sub_Ovf_Un rejects
        // that borrow.
        Assert.Equal(-1, this.Run(OpCodes.Sub, 1u, 2u));
        Assert.Throws<OverflowException>(() => this.Run(OpCodes.Sub_Ovf_Un, 1u, 2u));
        // 0x1000 minus 0x10 is 0xFF0, and the result must still be a boxed pointer that
        // Pointer.Unbox accepts.
        object pointer = this.Run(OpCodes.Sub, Pointer.Box((void*)0x1000, typeof(byte*)), 0x10);
        Assert.Equal(new IntPtr(0xFF0), new IntPtr(Pointer.Unbox(pointer)));
    }

    [Fact]
    public void Multiplication()
    {
        Assert.Equal(-2, this.Run(OpCodes.Mul, int.MaxValue, 2));
        Assert.Equal(6000000000L, this.Run(OpCodes.Mul, 3000000000L, 2L));
        Assert.Equal(3f, this.Run(OpCodes.Mul, 1.5f, 2f));
        Assert.Throws<OverflowException>(() => this.Run(OpCodes.Mul_Ovf, int.MaxValue, 2));
        Assert.Throws<OverflowException>(() => this.Run(OpCodes.Mul_Ovf, long.MaxValue, 2L));
        Assert.Throws<OverflowException>(() => this.Run(OpCodes.Mul_Ovf_Un, 65536u, 65536u));
        // 65536 times 65534 is 4294836224, which fits in 32 unsigned bits; read as int those bits
        // are -131072.
        Assert.Equal(-131072, this.Run(OpCodes.Mul_Ovf_Un, 65536u, 65534u));
    }

    [Fact]
    public void Division()
    {
        Assert.Equal(-3, this.Run(OpCodes.Div, -7, 2));
        // Div_Un reads -2 as 4294967294; half of that is int.MaxValue.
        Assert.Equal(int.MaxValue, this.Run(OpCodes.Div_Un, -2, 2));
        Assert.Equal(2.5f, this.Run(OpCodes.Div, 5f, 2f));
        Assert.Equal(2.5, this.Run(OpCodes.Div, 5.0, 2f));
        Assert.Throws<DivideByZeroException>(() => this.Run(OpCodes.Div, 1, 0));
        Assert.Throws<DivideByZeroException>(() => this.Run(OpCodes.Div_Un, 1L, 0L));
    }

    [Fact]
    public void Remainder()
    {
        Assert.Equal(1L, this.Run(OpCodes.Rem, 7L, 2));
        Assert.Equal(-1, this.Run(OpCodes.Rem, -7, 2L));
        Assert.Equal(1, this.Run(OpCodes.Rem_Un, -1, 2));
        Assert.Throws<InvalidOperationException>(() => this.Run(OpCodes.Rem, 7.0, 2.0));
    }

    [Fact]
    public void MixedOperandKinds()
    {
        Assert.Equal(2, this.Run(OpCodes.Sub, (short)5, (byte)3));
        // 'A' widens to 65 and true to 1, so the product is 65.
        Assert.Equal(65, this.Run(OpCodes.Mul, 'A', true));
        Assert.Equal(1, this.Run(OpCodes.Rem, (byte)7, 2));
        Assert.Throws<InvalidOperationException>(() => this.Run(OpCodes.Sub, new object(), 1));
        Assert.Throws<InvalidOperationException>(() => this.Run(OpCodes.Mul, 1, DateTime.MinValue));
        Assert.Throws<InvalidOperationException>(() => this.Run(OpCodes.Add, 1, 2));
    }

    [Fact]
    public void ConversionsBeforeTheOperation()
    {
        // sbyte -1 sign-extends to -1 and byte 255 zero-extends to 255, so the difference is -256.
        Assert.Equal(-256, this.Run(OpCodes.Sub, (sbyte)-1, (byte)255));
        Assert.Equal(65536, this.Run(OpCodes.Sub, ushort.MaxValue, (short)-1));
        Assert.Equal(-1, this.Run(OpCodes.Sub, uint.MaxValue, 0));
        Assert.Equal(int.MaxValue, this.Run(OpCodes.Div_Un, (short)-2, 2));
        Assert.Equal(long.MaxValue, this.Run(OpCodes.Div_Un, -2L, 2));
        Assert.Equal(4294967295f, this.Run(OpCodes.Sub_Ovf_Un, -1, 0f));
    }
}
