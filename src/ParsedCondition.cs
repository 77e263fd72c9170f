/*
 * Evaluates one and/or node of a parsed condition tree. GetValue passes the same parameters to
 * both children, and the short-circuit && and || skip the right side once the left side decides.
 */
using UnityEngine;

/// <summary>
/// A binary boolean node: &amp; (and) or | (or).
/// </summary>
public class ParsedCondition : ConditionComponent
{
    private ConditionComponent left;
    private ConditionComponent right;
    private string op;

    public ParsedCondition(ConditionComponent left, ConditionComponent right, string op)
    {
        this.left = left;
        this.right = right;
        this.op = op;
    }

    public override bool GetValue(FormulaParams parameters)
    {
        switch (op)
        {
            case "&":
                return left.GetValue(parameters) && right.GetValue(parameters);
            case "|":
                return left.GetValue(parameters) || right.GetValue(parameters);
            // An unknown operator logs an error and counts as false instead of throwing.
            default:
                Debug.LogErrorFormat("Unknown condition operator: {0}", op);
                return false;
        }
    }

    public override string DebugStr()
    {
        return string.Format("({0} {1} {2})", left.DebugStr(), op, right.DebugStr());
    }
}
