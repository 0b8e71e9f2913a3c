/*
 * Stand-in for the registry of named program commands that a markup check element runs when it is
 * toggled (the command reads the dialog's check states through LayoutForm.IsNamedItemHidden). The
 * commands themselves are not part of the program's sources, so no name is registered: TryDispatch
 * runs nothing and answers false, and the toggle then closes the dialog only by its close flag.
 */
internal static class CommandRegistry
{
    public static bool TryDispatch(string command, LayoutForm form)
    {
        return false;
    }
}
