/*
 * Evaluates one binary node of a parsed formula tree, combining both children's results, computed
 * with the same parameters, by the operator.
 */
using UnityEngine;

/// <summary>
/// A binary arithmetic node: + - * /, ^ (power) and : (a random number between the two sides).
/// </summary>
public class ParsedFormula : FormulaComponent
{
    private FormulaComponent left;
    private FormulaComponent right;
    private string op;

    public ParsedFormula(FormulaComponent left, FormulaComponent right, string op)
    {
        this.left = left;
        this.right = right;
        this.op = op;
    }

    public override float GetValue(FormulaParams parameters)
    {
        // Both sides are always evaluated before the operator is chosen.
        float a = left.GetValue(parameters);
        float b = right.GetValue(parameters);
        switch (op)
        {
            case "+":
                return a + b;
            case "-":
                return a - b;
            case "*":
                return a * b;
            case "/":
                // A zero divisor follows float rules, giving infinity or NaN rather than an
                // exception.
                return a / b;
            case "^":
                return (float)System.Math.Pow(a, b);
            case ":":
                // Picks anew on each evaluation, e.g. 2:5 gives a float from 2 to 5.
                return Random.Range(a, b);
            default:
                Debug.LogErrorFormat("Unknown formula operator: {0}", op);
                return 0f;
        }
    }

    public override string DebugStr()
    {
        return string.Format("({0} {1} {2})", left.DebugStr(), op, right.DebugStr());
    }
}
