namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Definitions
{
    /// <summary>
    /// Frame markers of the toolbox's text protocol: every frame starts with '%', fields are
    /// comma-separated and a frame ends with a newline.
    /// </summary>
    internal static class GeneralDefinitions
    {
        public const char SOF = '%';
        public const char EOF = '\n';
        public const string SOF_String = "%";
        public const string EOF_String = "\n";
        public const string EOF_Escaped = "\\n";
        public const string DataSeparator_String = ",";
    }
}
