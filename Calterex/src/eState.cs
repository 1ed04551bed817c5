namespace DaldaDor.Plugins
{
	/// <summary>
	/// Steps of the information scenes, held as int in their m_State.
	/// </summary>
	public enum eState
	{
		INIT,
		MAIN,
		ERROR,
		MESSAGE,
	}
}
