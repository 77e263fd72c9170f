// Stands in for the Google Analytics V3 plug-in's AppViewHitBuilder: a screen-view hit.
public class AppViewHitBuilder : HitBuilder<AppViewHitBuilder>
{
	internal string screenName = "";

	public AppViewHitBuilder SetScreenName(string screenName)
	{
		this.screenName = screenName;
		return this;
	}
}
