namespace Eldatix.CD.Win32
{
    /// <summary>
    /// nCmdShow values of ShowWindow.
    /// </summary>
    public enum ShowWindowCommand
    {
        Hide = 0,
        Show = 5
    }
}
