using System;
using System.Collections.Generic;

namespace Galrito.CompactTalk.Framework.Drivers
{
    public class IORequestResponseElement
    {
        public string Type { get; set; }
        /// <summary>
        /// Arguments is initialised inline, so it is never null on a fresh element.
        /// </summary>
        public Dictionary<string, string> Arguments = new Dictionary<string, string>();
    }

    public class IORequestResult
    {
        // The Message ID as recieved from the remote device.
        public int MessageID { get; set; }

        // The Command as recieved from the remote device.
        public string Command { get; set; }

        // The Status of the response
        public IORequestStatus Status { get; set; }

        // The raw response string as recieved from the remote device.
        public string ResponseString { get; set; }

        /// <summary>
        /// Both collections start empty rather than null, so callers can add to them or iterate
        /// them without null checks.
        /// </summary>
        public Dictionary<string, string> Arguments = new Dictionary<string, string>();
        public List<IORequestResponseElement> Elements = new List<IORequestResponseElement>();

        // The error code if the status is not OK
        public int ErrorCode { get; set; }

        // The error message if the status is not OK
        public string ErrorMessage { get; set; }

        // The data recieved in case of a incoming read (FC3/FC4) response.
        public ushort[] Data { get; set; }

        // Parses the ResponseString to check if it's valid. Also updates the Status variable.
        // Override this function in subclasses
        // True if the ResponseString was valid
        // @return
        public virtual bool Parse()
        {
            // The base accepts any response and leaves Status, ErrorCode and Data untouched.
            // Overrides must set these themselves.
            return true;
        }
    }
}
