using System.Collections.Generic;
using System.Text;
using TorvaNia.VendingMachines.Adapters.SignifiToolbox.Definitions;

namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Frames
{
    /// <summary>
    /// Cuts the received text into whole frames ("%...\n"). Text before a start marker is dropped,
    /// an unfinished frame waits for the rest.
    /// </summary>
    internal class FrameSplitter
    {
        private readonly StringBuilder _pending = new StringBuilder();

        public List<string> Add(string text)
        {
            var frames = new List<string>();
            foreach (var c in text)
            {
                if (c == GeneralDefinitions.SOF)
                {
                    _pending.Clear();
                }
                else if (_pending.Length == 0)
                {
                    continue;
                }

                _pending.Append(c);
                if (c == GeneralDefinitions.EOF)
                {
                    frames.Add(_pending.ToString());
                    _pending.Clear();
                }
            }
            return frames;
        }

        public static string Build(string rawCommand) => GeneralDefinitions.SOF_String + rawCommand + GeneralDefinitions.EOF_String;
    }
}
