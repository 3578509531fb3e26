using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol
{
#pragma warning disable CA1031 // Do not catch general exception types

    /// <summary>
    /// Message compiler that knows how to produce and parse all data messages that can be transferred to and from TB board
    /// </summary>
    internal class ProtocolCompiler
    {
        /// <summary>
        /// Helper constant storing the current component name to be used i.g. for logging etc
        /// </summary>
        private const string _name4Log = "LantarioTB300Adapter.ProtocolCompiler";

        /// <summary>
        /// ASCII character used as Start protocol placeholder
        /// </summary>
        internal const byte STX = 0x2;

        /// <summary>
        /// ASCII character used as Start protocol placeholder
        /// </summary>
        internal static readonly string STX_string = ((char)STX).ToString();

        /// <summary>
        /// ASCII character used as End protocol placeholder
        /// </summary>
        internal const byte ETX = 0x3;

        /// <summary>
        /// ASCII character used as End protocol placeholder
        /// </summary>
        internal static readonly string ETX_string = ((char)ETX).ToString();

        /// <summary>
        /// Defines the delegate to be used to output messages on the client side only
        /// </summary>
        private readonly Action<string> _logger;

        /// <summary>
        /// Creates a new instance of protocol compiler
        /// </summary>
        /// <param name="readerEncoding">Optional encoding used to receive messages, defaults to ANSI</param>
        /// <param name="writerEncoding">Optional encoding used to send messages, defaults to UTF-8</param>
        /// <param name="logger">Optional callback to trace the messages transmitted to the TB</param>
        public ProtocolCompiler(Encoding readerEncoding = null, Encoding writerEncoding = null, Action<string> logger = null)
        {
            // ANSI character set is required by TB300 so by default we use ANSI to read TB data
            ReaderEncoding = readerEncoding ?? Encoding.GetEncoding(1252);

            // We can use UTF-8 to transmit the data to TB since ANSI chracter set is compatible with it
            WriterEncoding = writerEncoding ?? Encoding.UTF8;

            // Set the logger to use when will receive or send data to TB
            _logger = logger;
        }

        /// <summary>
        /// Gets the encoding used to read the messages received from TB 300
        /// </summary>
        public Encoding ReaderEncoding { get; }

        /// <summary>
        /// Gets the encoding used to compile the messages sent to TB 300
        /// </summary>
        public Encoding WriterEncoding { get; }

        /// <summary>
        /// Compiles the specified data using the Lantario TB 300 communication protocol
        /// </summary>
        /// <param name="data">The data to be serialized for sending it to TB 300</param>
        /// <returns>Returns the array of bytes that will be sent to TB 300</returns>
        /// <exception cref="ArgumentException">Thrown in case the specified type cannot be serialized using Lantario protocol</exception>
        public byte[] Compile(TbDataRoot data)
        {
            // Produces one frame: STX, then the serialized XML in WriterEncoding, then ETX. A
            // 10-byte XML payload gives a 12-byte frame with STX at index 0 and ETX at index 11.
            using (var ms = new MemoryStream())
            using (var writer = new StreamWriter(ms, WriterEncoding))
            {
                // Serialize the data into the provided memory stream
                data.Serialize(writer);

                // Assemble the raw data ready to be sent to TB, wrapped between protocol placeholders
                var buffer = new List<byte> { STX };
                buffer.AddRange(ms.ToArray());
                buffer.Add(ETX);
                var rdata = buffer.ToArray();

                // Log the message that will be sent to TB
                _logger?.Invoke($"({DateTimeOffset.UtcNow:HH:mm:ss.fffZ}) {_name4Log} sending data to device:{Environment.NewLine}{GetRawDataString(rdata, WriterEncoding)}");

                // The same array is logged and returned, so the log shows exactly the bytes handed
                // back.
                return rdata;
            }
        }

        /// <summary>
        /// Decompiles the specified response received from Lantario TB using TB 300 protocol
        /// </summary>
        /// <param name="response">The data received from TB</param>
        /// <returns>Returns the typed instances of responses from TB</returns>
        /// <exception cref="FormatException">Thrown if the data could not be deserialized by the specified communication protocol</exception>
        public T[] Decompile<T>(byte[] response) where T : RootElementBase, new()
        {
            // Do not decompile empty messages
            if (response == null || response.Length == 0)
            {
                // Returns null rather than an empty array; the callers here use null-conditional
                // access on the result.
                return null;
            }

            // Log the message that has been received from TB
            _logger?.Invoke($"({DateTimeOffset.UtcNow:HH:mm:ss.fffZ}) {_name4Log} received data from device:{Environment.NewLine}{GetRawDataString(response, ReaderEncoding)}");

            // The whole buffer is validated before splitting. The loop below can then assume that
            // every frame starts right after the previous ETX and that the buffer ends with ETX.
            EnsureValidData(response);

            // Usually there will be one response received, only for some special cases (i.g. when answering to LAYOUT during auto-discovery)
            // the response could contain more messages
            var responses = new List<T>();

            // Now to get rid of the message(s) received we must examine the buffer to find out the protocol placeholders
            // and send each subset of chars to the XML de-serializer to build the typed messages from them
            var position = 0;
            var length = response.Length;
            var etx = -1;
            // Each ETX closes the frame that began at position, and the frame length counts both
            // markers. For STX a b ETX STX c ETX, the first frame starts at 0 with length 4 and
            // the second starts at 4 with length 3. Position then reaches 7, the buffer length.
            while ((etx = Array.FindIndex(response, position, x => x == ETX)) != -1)
            {
                responses.Add(DecompileItem<T>(response, position, etx - position + 1));
                position = etx + 1;
                // Stop once the last ETX is the final byte.
                if (position == length)
                {
                    break;
                }
            }

            return responses.ToArray();
        }

        /// <summary>
        /// Decompiles the specific sequence within the original response received from TB
        /// </summary>
        /// <param name="response">The raw response received from TB</param>
        /// <param name="startIndex">The starting index from response to look for sequence</param>
        /// <param name="length">The length of the sequence</param>
        /// <returns>Returns the typed instance of the response</returns>
        private T DecompileItem<T>(byte[] response, int startIndex, int length) where T : RootElementBase, new()
        {
            // Rechecks this slice's own first and last bytes, since the method accepts any start
            // and length.
            EnsureValidProtocol(response, startIndex, length);

            // Copies only the payload: it starts one past STX and drops both markers. A 4-byte
            // frame yields 2 bytes of XML.
            using (var ms = new MemoryStream())
            {
                // Write all actual data ignoring the protocol placeholders
                ms.Write(response, startIndex + 1, length - 2);
                // Rewinds so the reader starts at the first payload byte, not at the end left by
                // Write.
                ms.Position = 0;

                using (var reader = new StreamReader(ms, ReaderEncoding))
                {
                    // A new T for each frame, so every frame yields its own independent root.
                    var responseItem = new T();
                    responseItem.Deserialize(reader);

                    return responseItem;
                }
            }
        }

        /// <summary>
        /// Checks whether the specified data is valid, i.e. there is no character outside the Lantario protocol and each protocol placeholder is
        /// at the expected index, i.e. STX is always followed by ETX.
        /// </summary>
        /// <param name="data">The buffer containing the data to be checked</param>
        /// <exception cref="FormatException">Thrown if the data does not conform to the Lantario TB 300 communication protocol</exception>
        private void EnsureValidData(byte[] data)
        {
            EnsureValidProtocol(data, 0, data.Length);

            // started and ended are always opposite. Starting with ended set treats the start of
            // the buffer as the point just after a frame.
            var started = false;
            var ended = true;
            for (var i = 0; i < data.Length; i++)
            {
                switch (data[i])
                {
                    // STX is only legal outside a frame, so a second STX before ETX throws.
                    case STX:
                        if (started || !ended)
                        {
                            throw new FormatException($"Unexpected start protocol placeholder (position {i}).");
                        }
                        started = true;
                        ended = false;
                        break;

                    // ETX is only legal inside a frame, so two ETX in a row throw.
                    case ETX:
                        if (!started || ended)
                        {
                            throw new FormatException($"Unexpected end protocol placeholder (position {i}).");
                        }
                        ended = true;
                        started = false;
                        break;

                    // Any other byte outside a frame is rejected, including whitespace between
                    // frames. A frame with no payload passes this scan.
                    default:
                        if (ended == true && started == false)
                        {
                            throw new FormatException($"Unexpected character '{(char)data[i]}' outside protocol boundaries (position {i}).");
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Validates the byte array data to check whether it is surrounded by valid TB protocol placeholders (expects
        /// valid raw data only, i.e. without TB protocol placeholders).
        /// </summary>
        /// <param name="data">The buffer containing data to validate</param>
        /// <param name="startIndex">The start index of data within buffer, including the protocol placeholders</param>
        /// <param name="length">The length of data within buffer, including the protocol placeholders</param>
        private void EnsureValidProtocol(byte[] data, int startIndex, int length)
        {
            EnsureValidSTX(data, startIndex);
            // The last byte of the slice is startIndex + length - 1; for a 4-byte frame at index 4
            // that is index 7.
            EnsureValidETX(data, startIndex + length - 1);
        }

        /// <summary>
        /// Checks whether the character found at specified position is STX, throwing a protocol exception if not
        /// </summary>
        /// <param name="data">The buffer to check</param>
        /// <param name="position">The position within buffer where to expect STX</param>
        private void EnsureValidSTX(byte[] data, int position)
        {
            // Positions at or past the end of the buffer are not checked and pass silently.
            if (position < data.Length && data[position] != STX)
            {
                throw new FormatException($"Start protocol placeholder not found (position {position}).");
            }
        }

        /// <summary>
        /// Checks whether the character found at specified position is ETX, throwing a protocol exception if not
        /// </summary>
        /// <param name="data">The buffer to check</param>
        /// <param name="position">The position within buffer where to expect ETX</param>
        private void EnsureValidETX(byte[] data, int position)
        {
            if (position < data.Length && data[position] != ETX)
            {
                throw new FormatException($"End protocol placeholder not found (position {position}).");
            }
        }

        /// <summary>
        /// Builds the string containing the raw data, with protocol placeholders replaced by readable initials
        /// </summary>
        /// <param name="response">The data to convert</param>
        /// <param name="encoding">The encoding used to read the data</param>
        /// <returns>Human readable version of raw data</returns>
        private string GetRawDataString(byte[] response, Encoding encoding)
        {
            // Decodes the whole buffer and replaces the control bytes with readable tags, so each
            // logged message appears as [STX]...[ETX].
            return encoding.GetString(response)
                   .Replace(STX_string, "[STX]")
                   .Replace(ETX_string, "[ETX]");
        }
    }
}
