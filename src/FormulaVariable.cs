/// <summary>
/// A named variable in a formula, read from the parameters when evaluated.
/// </summary>
public class FormulaVariable : FormulaComponent
{
    private string name;

    public FormulaVariable(string name)
    {
        this.name = name;
    }

    public override float GetValue(FormulaParams parameters)
    {
        return parameters.GetNumParam(name);
    }

    public override string DebugStr()
    {
        return name;
    }
}
