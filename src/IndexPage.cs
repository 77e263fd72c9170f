/// <summary>
/// The help index: one line per help topic, in config order, that opens the topic when clicked.
/// </summary>
public class IndexPage : HelpPage
{
    public IndexPage()
    {
        foreach (string helpId in HelpType.AllTypes)
        {
            HelpType help = EntityTypeGetter<HelpType>.GetEntityType(helpId);
            elements.Add(new HelpTextElement(help.Title, HelpBaseElement.LinkToHelp(helpId)));
        }
    }
}
