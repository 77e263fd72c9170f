/// <summary>
/// The single unlock shown for research marked "comingsoon".
/// </summary>
public class ComingSoonUnlock : ITextAndSprite
{
    public ComingSoonUnlock()
    {
    }

    public string Id
    {
        get { return "comingsoon"; }
    }

    public string DisplayName
    {
        get { return "Coming soon"; }
    }

    public string Sprite
    {
        get { return "research_comingsoon"; }
    }
}
