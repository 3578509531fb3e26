namespace TorvaNia.VendingMachines.Adapters.AutoCrib
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading;

    /// <summary>
    /// Reply lines received from the machine since the last Clear. Lines may arrive from another
    /// thread (serial port); the checks can wait for them.
    /// </summary>
    public class MachineResponses
    {
        /// <summary>
        /// Matches any line.
        /// </summary>
        public const string AnyCode = "!ANY!";

        private readonly List<string> _lines = new List<string>();
        private readonly object _sync = new object();

        public bool HasData
        {
            get { lock (_sync) { return _lines.Count > 0; } }
        }

        public void Add(params string[] lines)
        {
            if (lines == null)
            {
                return;
            }

            lock (_sync)
            {
                _lines.AddRange(lines.Where(x => x != null));
            }
        }

        public void Clear()
        {
            lock (_sync)
            {
                _lines.Clear();
            }
        }

        public string[] GetLines()
        {
            lock (_sync)
            {
                return _lines.ToArray();
            }
        }

        /// <summary>
        /// True when a line contains one of the codes ("!ANY!" for any line), waiting up to timeoutSeconds for it.
        /// </summary>
        public bool CheckForCodes(string[] codes, int timeoutSeconds = 0)
        {
            return WaitFor(line => codes.Any(code => code == AnyCode || line.Contains(code)), timeoutSeconds);
        }

        /// <summary>
        /// True when a line matches the regular expression, waiting up to timeoutSeconds for it.
        /// </summary>
        public bool CheckForCodes(string pattern, int timeoutSeconds = 0)
        {
            return WaitFor(line => Regex.IsMatch(line, pattern), timeoutSeconds);
        }

        private bool WaitFor(Func<string, bool> match, int timeoutSeconds)
        {
            var until = DateTime.UtcNow.AddSeconds(timeoutSeconds);
            while (true)
            {
                if (GetLines().Any(match))
                {
                    return true;
                }

                if (DateTime.UtcNow >= until)
                {
                    return false;
                }

                Thread.Sleep(100);
            }
        }
    }
}
