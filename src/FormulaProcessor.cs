/*
 * Parses text formulas into trees that are evaluated later against a FormulaParams object.
 * ConditionComponent.Parse splits a condition at its '|' and '&' connectives. It turns each
 * comparison into a ConditionPhrase (numeric) or a ConditionPhraseString (quoted text or bracketed
 * string parameter), then joins them into ParsedCondition nodes by operator weight. Each side of a
 * numeric comparison goes to FormulaComponent.Parse, which does the same for arithmetic operators
 * and parentheses and ends in FormulaConstant or FormulaVariable leaves. Structural errors found
 * by either Parse are logged, and Parse returns null instead of throwing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class ConditionComponent
{
    public abstract bool GetValue(FormulaParams parameters);

    public abstract string DebugStr();

    /// <summary>
    /// Splits the text at every '|' or '&amp;' so that parts alternate with operators; blank pieces
    /// are dropped, which lets the count check below reject malformed input. Example: "&amp;x&gt;1"
    /// gives parts ["x&gt;1"] and operators ["&amp;"], so 1 != 2 and null is returned; an empty
    /// formula gives 0 parts and 0 operators and is rejected the same way.
    /// </summary>
    public static ConditionComponent Parse(string formula)
    {
        var parts = new List<string>();
        var operators = new List<string>();

        int partStart = 0;
        for (int i = 0; i < formula.Length; i++)
        {
            if (IsOperator(formula[i]))
            {
                var partString = formula.Substring(partStart, i - partStart).Trim();
                if (partString.Length > 0)
                    parts.Add(partString);
                operators.Add(formula[i].ToString());
                partStart = i + 1;
            }
        }


        // add last part
        if (partStart < formula.Length)
        {
            var partString = formula.Substring(partStart).Trim();
            parts.Add(partString);
        }

        // check counts
        if (parts.Count != operators.Count + 1)
        {
            Debug.LogErrorFormat("Parts and Operators count is wrong in formula {0}\n{1}\n{2}", formula, "Parts: " + string.Join(" , ", parts.ToArray()), "Operators: " + string.Join(" , ", operators.ToArray()));
            return null;
        }

        if (parts.Count == 1)
        {
            // A quote or '[' marks a string comparison such as [name] = "value"; anything else is
            // taken as a numeric comparison.
            if(parts[0].Contains("\"") || parts[0].Contains("["))
                return new ConditionPhraseString(parts[0]);

            return new ConditionPhrase(parts[0]);
        }

        // A part contains no connective, so the recursive Parse in ParseParts reaches the
        // single-part branch above for any non-blank part.
        return BuildFormulaFromParts(ParseParts(parts), operators);
    }

    static List<ConditionComponent> ParseParts(List<string> partsStr)
    {
        var parts = new List<ConditionComponent>();
        foreach (var partStr in partsStr)
        {
            var valueFormula = Parse(partStr);
            parts.Add(valueFormula);
        }
        return parts;
    }

    /// <summary>
    /// Folds the flat lists into a tree and mutates both lists while doing so. Each round merges
    /// the two operands around the highest-weight operator into one ParsedCondition; the strict
    /// &gt; picks the leftmost on ties. Example: a | b &amp; c has weights 1 and 2, so b &amp; c is
    /// merged first, giving a | (b &amp; c). Needs at least one operator; Parse handles the
    /// single-part case before calling this.
    /// </summary>
    static ConditionComponent BuildFormulaFromParts(List<ConditionComponent> parts, List<string> operators)
    {
        while (operators.Count > 1)
        {
            int maxWeightIndex = 0;
            for (int i = 1; i < operators.Count; i++)
            {
                if (GetOperatorWeight(operators[i]) > GetOperatorWeight(operators[maxWeightIndex]))
                {
                    maxWeightIndex = i;
                }
            }

            var newFormula = new ParsedCondition(parts[maxWeightIndex], parts[maxWeightIndex + 1], operators[maxWeightIndex]);
            parts.RemoveAt(maxWeightIndex);
            parts.RemoveAt(maxWeightIndex);
            operators.RemoveAt(maxWeightIndex);
            parts.Insert(maxWeightIndex, newFormula);
        }

        return new ParsedCondition(parts[0], parts[1], operators[0]);
    }

    /// <summary>
    /// '|' weighs 1 and every other operator 2, so '&amp;' binds tighter.
    /// </summary>
    static int GetOperatorWeight(string op)
    {
        if (op == "|")
        {
            return 1;
        }
        return 2;
    }

    public static bool IsOperator(char ch)
    {
        return ch == '|' || ch == '&';
    }

    /// <summary>
    /// Returns the index of the ')' matching the '(' at openParenthesisPosition, or -1 when none
    /// closes it. Example: in "(a(b))" with the open at 0, depth is 1 at index 2, 0 at index 4, and
    /// below 0 at index 5, which is returned.
    /// </summary>
    static int GetClosingParenthesisPosition(string formula, int openParenthesisPosition)
    {
        int parenthesisDepth = 0;
        for (int i = openParenthesisPosition + 1; i < formula.Length; i++)
        {
            if (formula[i] == '(')
                parenthesisDepth++;
            if (formula[i] == ')')
                parenthesisDepth--;
            if (parenthesisDepth < 0)
                return i;
        }
        return -1;
    }
}

public class ConditionPhrase : ConditionComponent
{
    FormulaComponent phrase0;
    FormulaComponent phrase1;
    Func<float, float, bool> combiner;
    string op;

    public ConditionPhrase(string phrase)
    {
        for (int i = 0; i < phrase.Length; i++)
        {
            // Splits at the first comparison character only; everything after it becomes the
            // right-hand formula.
            if (IsConditionOperator(phrase[i]))
            {
                phrase0 = FormulaComponent.Parse(phrase.Substring(0, i).Trim());
                phrase1 = FormulaComponent.Parse(phrase.Substring(i + 1).Trim());
                op = phrase[i].ToString();
                combiner = GetCombiner(op);
                return;
            }
        }
        Debug.LogError("Operator not found in condition: " + phrase);
        // Without a comparison operator the phrase still builds, logs an error and always
        // evaluates to false.
        combiner = (a, b) => { return false; };
        phrase0 = new FormulaConstant(0);
        phrase1 = new FormulaConstant(0);
        op = string.Empty;
    }

    public override bool GetValue(FormulaParams parameters)
    {
        return combiner(phrase0.GetValue(parameters), phrase1.GetValue(parameters));
    }

    public override string DebugStr()
    {
        return string.Format("({0} {1} {2})", phrase0.DebugStr(), op, phrase1.DebugStr());
    }

    private bool IsConditionOperator(char op)
    {
        return op == '>' || op == '<' || op == '=';
    }

    static Func<float, float, bool> GetCombiner(string op)
    {
        switch (op)
        {
            case ">":
                return Greater;
            case "<":
                return Lesser;
            case "=":
                return IsSame;
            default:
                Debug.LogErrorFormat("Unknown operator: ", op);
                return null;
        }
    }

    static bool Greater(float a, float b)
    {
        return a > b;
    }

    static bool Lesser(float a, float b)
    {
        return a < b;
    }

    static bool IsSame(float a, float b)
    {
        // float.Epsilon is the smallest positive float, so this is in effect exact equality;
        // results that differ by any rounding error compare unequal.
        return Mathf.Abs(a - b) <= float.Epsilon;
    }
}

public class ConditionPhraseString : ConditionComponent
{
    string p0;
    string p1;
    Func<string, string, bool> combiner;

    public ConditionPhraseString(string phrase)
    {
        // Needs exactly one '='; a literal containing '=' gives three pieces and lands in the
        // error branch.
        var parts = phrase.Split(new char[] { '=' });
        if( parts.Length != 2 )
        {
            Debug.LogErrorFormat("Invalid string equation: " + phrase );
            p0 = "a";
            p1 = "b";
            return;
        }
        p0 = parts[0].Trim();
        p1 = parts[1].Trim();
    }

    public override bool GetValue(FormulaParams parameters)
    {
        // Both sides are resolved on every evaluation, so a bracketed parameter reflects the
        // current FormulaParams; C# string == compares ordinally and case-sensitively.
        return Resolve(p0, parameters) == Resolve(p1, parameters);
    }

    public override string DebugStr()
    {
        return string.Format("({0} = {1})", p0, p1);
    }

    /// <summary>
    /// "[faction]" looks up the string parameter faction, and "\"red\"" yields red. Trim strips
    /// every leading and trailing bracket or quote character, not just one. Any other form is
    /// logged and resolves to null.
    /// </summary>
    private string Resolve(string phrase, FormulaParams parameters)
    {
        if(phrase.StartsWith("["))
        {
            return parameters.GetStringParam(phrase.Trim("[]".ToCharArray()));
        }
        if(phrase.StartsWith("\""))
        {
            return phrase.Trim("\"".ToCharArray());
        }
        Debug.LogErrorFormat("Invalid string equation component: " + phrase);
        return null;
    }

}

public abstract class FormulaComponent
{
    public abstract float GetValue(FormulaParams parameters);

    public abstract string DebugStr();

    /// <summary>
    /// Uses the same splitting scheme as ConditionComponent.Parse, with '+', '-', '*', '/', '^' and
    /// ':' as operators. A parenthesised group is also stored whole as one part and parsed
    /// recursively later. Example: "(a+b)*2" yields parts ["a+b", "2"] and operators ["*"]. A
    /// leading minus, as in "-3", leaves one part and one operator, so the count check returns
    /// null.
    /// </summary>
    public static FormulaComponent Parse(string formula)
    {
        var parts = new List<string>();
        var operators = new List<string>();

        int partStart = 0;
        for (int i = 0; i < formula.Length; i++)
        {
            if (IsOperator(formula[i]))
            {
                var partString = formula.Substring(partStart, i - partStart).Trim();
                if (partString.Length > 0)
                    parts.Add(partString);
                operators.Add(formula[i].ToString());
                partStart = i + 1;
            }

            if (formula[i] == '(')
            {
                // Text between the last operator and '(', as in "2(3)" or "f(x)", is rejected
                // here.
                if (formula.Substring(partStart, i - partStart).Trim().Length > 0)
                {
                    Debug.LogErrorFormat("Wrong formula (stuff between operator and parenthesis) at {0}<{1}>{2}", formula.Substring(0, i), formula[i], formula.Length > i ? formula.Substring(i + 1) : string.Empty);
                    return null;
                }
                partStart = i + 1;
                var closingParenthesisPos = GetClosingParenthesisPosition(formula, i);
                if (closingParenthesisPos < 0)
                {
                    Debug.LogErrorFormat("Wrong formula (no closing parenthesis) at {0}<{1}>{2}", formula.Substring(0, i), formula[i], formula.Length > i ? formula.Substring(i + 1) : string.Empty);
                    return null;
                }
                // Jumps the scan to the closing ')' so operators inside the group are not split at
                // this level; the loop's i++ resumes after it.
                i = closingParenthesisPos;
                parts.Add(formula.Substring(partStart, i - partStart).Trim());
                partStart = i + 1;
            }
        }

        // add last part
        if (partStart < formula.Length)
        {
            var partString = formula.Substring(partStart).Trim();
            parts.Add(partString);
        }

        // check counts
        if (parts.Count != operators.Count + 1)
        {
            Debug.LogErrorFormat("Parts and Operators count is wrong in formula {0}\n{1}\n{2}", formula, "Parts: " + string.Join(" , ", parts.ToArray()), "Operators: " + string.Join(" , ", operators.ToArray()));
            return null;
        }

        if (parts.Count == 1)
        {
            // a single parenthesised group: parse its contents
            if (parts[0] != formula.Trim())
                return Parse(parts[0]);

            // constant or variable
            float constVal;
            // Text that float.TryParse accepts, such as "1.5", becomes a constant; anything else,
            // such as a name, becomes a FormulaVariable.
            if (float.TryParse(parts[0], out constVal))
                return new FormulaConstant(constVal);

            // variable
            return new FormulaVariable(parts[0]);
        }

        return BuildFormulaFromParts(ParseParts(parts), operators);
    }

    static List<FormulaComponent> ParseParts(List<string> partsStr)
    {
        var parts = new List<FormulaComponent>();
        foreach (var partStr in partsStr)
        {
            var valueFormula = Parse(partStr);
            parts.Add(valueFormula);
        }
        return parts;
    }

    /// <summary>
    /// Uses the same folding as the condition version and produces ParsedFormula nodes. Ties go to
    /// the leftmost operator, so "8-3-2" groups as (8-3)-2 and "2^3^2" as (2^3)^2.
    /// </summary>
    static FormulaComponent BuildFormulaFromParts(List<FormulaComponent> parts, List<string> operators)
    {
        while (operators.Count > 1)
        {
            int maxWeightIndex = 0;
            for (int i = 1; i < operators.Count; i++)
            {
                if (GetOperatorWeight(operators[i]) > GetOperatorWeight(operators[maxWeightIndex]))
                {
                    maxWeightIndex = i;
                }
            }

            var newFormula = new ParsedFormula(parts[maxWeightIndex], parts[maxWeightIndex + 1], operators[maxWeightIndex]);
            parts.RemoveAt(maxWeightIndex);
            parts.RemoveAt(maxWeightIndex);
            operators.RemoveAt(maxWeightIndex);
            parts.Insert(maxWeightIndex, newFormula);
        }

        return new ParsedFormula(parts[0], parts[1], operators[0]);
    }

    /// <summary>
    /// From loosest to tightest: '+' and '-' weigh 1, '*' and '/' 2, '^' 3 and ':' 4. Example: in
    /// "a+b*c^d", c^d is merged first, then b*(c^d), then the addition.
    /// </summary>
    static int GetOperatorWeight(string op)
    {
        if (op == "+" || op == "-")
        {
            return 1;
        }
        if (op == "^")
        {
            return 3;
        }
        if (op == ":")
        {
            return 4;
        }
        return 2;
    }

    static bool IsOperator(char ch)
    {
        return ch == '+' || ch == '-' || ch == '/' || ch == '*' || ch == '^' || ch == ':';
    }

    static int GetClosingParenthesisPosition(string formula, int openParenthesisPosition)
    {
        int parenthesisDepth = 0;
        for (int i = openParenthesisPosition + 1; i < formula.Length; i++)
        {
            if (formula[i] == '(')
                parenthesisDepth++;
            if (formula[i] == ')')
                parenthesisDepth--;
            if (parenthesisDepth < 0)
                return i;
        }
        return -1;
    }
}

public class FormulaConstant : FormulaComponent
{
    float value;

    public FormulaConstant(float value)
    {
        this.value = value;
    }

    public override float GetValue(FormulaParams parameters)
    {
        return value;
    }

    public override string DebugStr()
    {
        return value.ToString();
    }
}
