/*
 * Selects how the host user interface passes text to message handlers; Immediate is the executor's
 * default, and SetMessageOutput can switch to CompleteLines.
 */
namespace Eldatix.CD.PowerShell
{
    public enum MessageOutput
    {
        Immediate = 0,
        CompleteLines = 1
    }
}
