/// <summary>
/// Display element initialised from an object, actions and property values; it can be refreshed and
/// enabled or disabled.
/// </summary>
public interface ISlab
{
	#region Public Methods

	void Refresh();

	void Initialize(object obj, UnityActions actions, object[] properties);

	#endregion Public Methods

	#region Public Properties

	bool Enabled { get; set; }

	#endregion Public Properties
}
