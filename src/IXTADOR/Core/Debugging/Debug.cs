namespace IXTADOR.Core.Debugging {
	/// <summary>
	/// The library's debug helper; the game only names it by an alias (Debugs) and calls nothing on it.
	/// </summary>
	public static class Debug {
	}
}
