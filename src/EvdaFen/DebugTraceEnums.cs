/*
 * Defines debug trace severity levels and trace modes, with Diagnostic and Off as the zero-valued
 * defaults.
 */
namespace EvdaFen
{
	public enum EvdaFenDebugTraceLevel
	{
		Diagnostic,
		Warning,
		Error
	}

	public enum EvdaFenDebugTraceModes
	{
		Off,
		OnlyIncluded,
		All
	}
}
