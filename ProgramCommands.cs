/*
 * Program-wide commands that a window issues when it is done, such as "software update under
 * way". The part of the program that receives them is not in the sources, so a command is only
 * kept as the last one issued.
 */
internal enum CommandKind
{
    NONE,
    UPDATE_SW
}

internal static class ProgramCommands
{
    public static CommandKind LastCommand { get; private set; }

    public static void Issue(CommandKind command, string argument)
    {
        LastCommand = command;
    }
}
