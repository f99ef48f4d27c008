using System.Windows.Input;

/// <summary>
/// Runs a command that takes no parameter, as views do from their own handlers.
/// </summary>
public static class CommandExtensions
{
	public static void Execute(this ICommand command)
	{
		command.Execute(null);
	}
}
