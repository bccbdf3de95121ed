namespace valdeVex 
{
	/// <summary>
	/// Smart comes first with value zero, so it is the enum's default.
	/// </summary>
	public enum ERodzajSynchronizacjiZamowien 
	{
		/// <summary>
		/// INTELIGENTNA SYNCHRONIZACJA
		/// </summary>
		Smart,
		/// <summary>
		/// Od nowa
		/// </summary>
		OdNowa,
	}

}
