/// <summary>
/// Three named placement values: Middle, Bottom and Bottom02.
/// </summary>
public enum Position
{
	Middle,
	Bottom,
	Bottom02
}
