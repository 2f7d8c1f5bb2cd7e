/*
 * Feeds a fixed table of opcode and operand triples through one ArithmeticEvaluator and prints
 * each row with its result and the result's runtime type name.
 */
using System;
using System.Reflection.Emit;

ArithmeticEvaluator evaluator = new ArithmeticEvaluator();
object[][] runs =
{
    new object[] { OpCodes.Sub, 10, 3 },
    new object[] { OpCodes.Sub, 5L, 7 },
    new object[] { OpCodes.Sub_Ovf_Un, 1u, 2u },
    new object[] { OpCodes.Mul, 6, 7 },
    new object[] { OpCodes.Mul, 1.5f, 4f },
    new object[] { OpCodes.Mul_Ovf, int.MaxValue, 2 },
    new object[] { OpCodes.Div, -7, 2 },
    new object[] { OpCodes.Div_Un, -2, 2 },
    new object[] { OpCodes.Div, 1, 0 },
    new object[] { OpCodes.Rem, 7L, 3 },
    new object[] { OpCodes.Rem_Un, -1, 2 },
    new object[] { OpCodes.Sub, (short)5, 'A' },
};
foreach (object[] run in runs)
{
    string result;
    try
    {
        object value = evaluator.Evaluate((OpCode)run[0], run[1], run[2]);
        result = value + " (" + value.GetType().Name + ")";
    }
    catch (Exception e)
    {
        // Catching per row keeps the loop going; the exception's type name, for example
        // OverflowException, is printed in place of a value.
        result = e.GetType().Name;
    }
    Console.WriteLine(run[0] + " " + run[1] + " " + run[2] + " = " + result);
}
