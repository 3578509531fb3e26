/*
 * Turns one raw response line into a typed report object. FrameResponse.Parse checks the start and
 * end markers, strips them, splits the rest on commas, and sets Type from the first two characters
 * of the four-character Id. Report.Parse then hands the frame to the matching family parser by
 * Type. Any frame whose Id matches none of the five prefixes becomes an ExceptionReport.
 * ReportArgumentException carries the offending frame text so that parse failures can show what
 * was received.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorvaNia.VendingMachines.Adapters.SignifiToolbox.Definitions;

namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports
{
    internal class Report
    {
        /// <summary>
        /// Holds the parsed frame; subclasses read their fields from it in their own constructors.
        /// </summary>
        public Report(FrameResponse frame)
        {
            Frame = frame;
        }

        public FrameResponse Frame { get; }

        public override string ToString()
        {
            // Falls back to the type name when no frame is attached.
            if (Frame is null)
                return base.ToString();
            return Frame.ToString();
        }

        public static Report Parse(string response)
        {
            // Example: "%WRds12,3\n" gives fields ["WRds12", "3"], Id "WRds" and Type "WR", so
            // WarningReport.ParseFrame is called.
            FrameResponse frame = FrameResponse.Parse(response);
            ReportArgumentException.ThrowIfFrameInvalid(frame);
            Report report;
            switch (frame.Type)
            {
                case "IR":
                    report = InfoReport.ParseFrame(frame);
                    break;
                case "FR":
                    report = FailReport.ParseFrame(frame);
                    break;
                case "ER":
                    report = ErrorReport.ParseFrame(frame);
                    break;
                case "WR":
                    report = WarningReport.ParseFrame(frame);
                    break;
                case "RR":
                    report = RegReport.ParseFrame(frame);
                    break;
                // Type stays null when the Id prefix is unknown, so this branch also takes those
                // frames.
                default:
                    report = new ExceptionReport(frame);
                    break;
            }
            return report;
        }

        /// <summary>
        /// Read-only view over the comma-separated fields of one frame. Field 0 packs the
        /// four-character Id followed by its first data value.
        /// </summary>
        public class FrameResponse : IEnumerable<string>
        {
            private readonly string[] _frame;

            public FrameResponse(string[] frame)
            {
                _frame = frame;
            }

            public static FrameResponse Parse(string response)
            {
                // Only '%' and '\n' are accepted as frame delimiters, and both are removed before
                // splitting.
                if (response[0] != '%')
                    throw new ReportArgumentException("Invalid response. SOF not found.", response);
                if (response[response.Length - 1] != '\n')
                    throw new ReportArgumentException("Invalid response. EOF not found.", response);
                response = response.Substring(1, response.Length - 2);

                // Split keeps empty fields, so ",," yields empty strings at those positions.
                string[] parts = response.Split(',');
                var frame = new FrameResponse(parts);
                // Id throws if field 0 has fewer than four characters, so a short first field
                // fails here before Type is set.
                string frameId = frame.Id;
                if (frameId.StartsWith("IR"))
                    frame.Type = "IR";
                else if (frameId.StartsWith("FR"))
                    frame.Type = "FR";
                else if (frameId.StartsWith("ER"))
                    frame.Type = "ER";
                else if (frameId.StartsWith("WR"))
                    frame.Type = "WR";
                else if (frameId.StartsWith("RR"))
                    frame.Type = "RR";
                return frame;
            }

            public string Type { get; private set; }
            public int Length => _frame.Length;

            public string this[int index] => _frame[index];

            IEnumerator<string> IEnumerable<string>.GetEnumerator()
            {
                return ((IEnumerable<string>)_frame).GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return _frame.GetEnumerator();
            }

            /// <summary>
            /// First four characters of field 0, for example "WRds" from "WRds12".
            /// </summary>
            public string Id
            {
                get
                {
                    if (_frame[0].Length < 4)
                        throw new ReportArgumentException("Invalid report frame id.", this);
                    return _frame[0].Substring(0, 4);
                }
            }

            /// <summary>
            /// The part of field 0 after the Id, for example "12" from "WRds12"; at least one
            /// character is required.
            /// </summary>
            public string Data0
            {
                get
                {
                    if (_frame[0].Length < 5)
                        throw new ReportArgumentException("Invalid report frame data.", this);
                    return _frame[0].Substring(4);
                }
            }

            /// <summary>
            /// Index 0 parses Data0 and any other index parses that whole field. Convert.ToInt16
            /// throws on non-numeric text or values outside the short range, and an index past the
            /// end throws IndexOutOfRangeException.
            /// </summary>
            public short Get(int index)
            {
                if (index < 0)
                    throw new ArgumentOutOfRangeException(nameof(index));
                if (index == 0)
                    return Convert.ToInt16(Data0);
                return Convert.ToInt16(_frame[index]);
            }

            /// <summary>
            /// Maps a one-character field to an enum through its character code, so "A" gives the
            /// enum value 65. Enum.ToObject does not check that the value is defined, and fields of
            /// any other length return unknownValue. Index 0 is rejected because field 0 holds the
            /// Id.
            /// </summary>
            public T GetCharEnum<T>(int index, T unknownValue = default) where T : Enum
            {
                if (index < 1)
                    throw new ArgumentOutOfRangeException(nameof(index), "Character code parameter position out of range");
                string s = _frame[index];
                if (s.Length != 1)
                    return unknownValue;
                return (T)Enum.ToObject(typeof(T), (UInt16)(s[0]));
            }

            /// <summary>
            /// Rebuilds the frame text from the fields, using the start marker, separator and
            /// escaped end marker defined in GeneralDefinitions.
            /// </summary>
            public override string ToString()
            {
                return GeneralDefinitions.SOF_String
                       + string.Join(GeneralDefinitions.DataSeparator_String, _frame)
                       + GeneralDefinitions.EOF_Escaped;
            }
        }
    }

    /// <summary>
    /// Keeps the frame as text rather than as an object, so the message stays readable after the
    /// frame is gone.
    /// </summary>
    internal class ReportArgumentException : ArgumentException
    {
        public ReportArgumentException(string message, string frame) : base(message)
        {
            Frame = frame;
        }

        public string Frame { get; }

        public ReportArgumentException(string message, Report.FrameResponse frame)
            : this(message, frame != null ? frame.ToString() : null)
        {
        }

        /// <summary>
        /// Puts the frame text, or "-" when there is none, before the standard exception text.
        /// </summary>
        public override string ToString()
        {
            return "Frame: " + (Frame ?? "-") + Environment.NewLine + base.ToString();
        }

        public static void ThrowIfFrameInvalid(Report.FrameResponse frame)
        {
            if (frame == null || frame.Length == 0)
                throw new ReportArgumentException("Invalid frame.", frame);
        }

        /// <summary>
        /// Demands at least expectedLength fields and names the report family in the message.
        /// Building the message reads Id, which can itself throw if field 0 is shorter than four
        /// characters.
        /// </summary>
        public static void ThrowIfFrameLengthInvalid(Report.FrameResponse frame, int expectedLength)
        {
            ThrowIfFrameInvalid(frame);
            if (frame.Length < expectedLength)
            {
                ReportArgumentException ex;
                switch (frame.Type)
                {
                    case "IR":
                        ex = new ReportArgumentException($"Invalid info report frame ({frame.Id}).", frame);
                        break;
                    case "WR":
                        ex = new ReportArgumentException($"Invalid warning report frame ({frame.Id}).", frame);
                        break;
                    case "FR":
                        ex = new ReportArgumentException($"Invalid fail report frame ({frame.Id}).", frame);
                        break;
                    case "RR":
                        ex = new ReportArgumentException($"Invalid reg report frame ({frame.Id}).", frame);
                        break;
                    case "ER":
                        ex = new ReportArgumentException($"Invalid error report frame ({frame.Id}).", frame);
                        break;
                    default:
                        ex = new ReportArgumentException($"Invalid frame and unknown type ({frame.Id}).", frame);
                        break;
                }
                throw ex;
            }
        }
    }
}
