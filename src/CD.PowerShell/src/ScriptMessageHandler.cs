/*
 * Routes five kinds of script output (debug, verbose, information, warning and error) to an
 * IMessageHandler, tagging each with its MessageType. Each kind has its own outputter, so buffered
 * partial lines of one kind never mix with another. All five outputters are of the same class,
 * chosen by MessageOutput. Warnings and errors are also collected in lists until Flush pushes out
 * any buffered text and clears them.
 */
using System;
using System.Collections.Generic;
using Eldatix.CD.PowerShell.Interfaces;

namespace Eldatix.CD.PowerShell
{
    internal class ScriptMessageHandler
    {
        private readonly IMessageOutputter _debugOutputter;
        private readonly IMessageOutputter _verboseOutputter;
        private readonly IMessageOutputter _informationOutputter;
        private readonly IMessageOutputter _warningOutputter;
        private readonly IMessageOutputter _errorOutputter;
        private readonly IMessageHandler _messageHandler;
        
        public ScriptMessageHandler(IMessageHandler messageHandler, MessageOutput type)
        {
            _messageHandler = messageHandler;

            // Each lambda fixes the MessageType, so the outputters only pass strings and never
            // need to know the type.
            _debugOutputter = CreateOutputter(type, (msg) => OnMessage(MessageType.Debug, msg));
            _verboseOutputter = CreateOutputter(type, (msg) => OnMessage(MessageType.Verbose, msg));
            _informationOutputter = CreateOutputter(type, (msg) => OnMessage(MessageType.Information, msg));
            _warningOutputter = CreateOutputter(type, (msg) => OnMessage(MessageType.Warning, msg));
            _errorOutputter = CreateOutputter(type, (msg) => OnMessage(MessageType.Error, msg));

            Warnings = new List<string>();
            Errors = new List<string>();
        }

        public List<string> Errors { get; }

        public List<string> Warnings { get; }

        public void AddDebugMessage(string message, bool lineFinished)
            => _debugOutputter.Add(message, lineFinished);

        public void AddVerboseMessage(string message, bool lineFinished)
            => _verboseOutputter.Add(message, lineFinished);

        public void AddInformationMessage(string message, bool lineFinished)
            => _informationOutputter.Add(message, lineFinished);

        public void AddWarningMessage(string message, bool lineFinished)
        {
            // The raw fragment is recorded before any line buffering, so Warnings holds messages
            // exactly as they were passed in.
            Warnings.Add(message);
            _warningOutputter.Add(message, lineFinished);
        }

        public void AddErrorMessage(string message, string scriptCallStack, bool lineFinished)
        {
            // Errors keeps only the message text. When a call stack is present it is appended
            // after a newline, but only in the text sent to the outputter.
            Errors.Add(message);
            if (!string.IsNullOrEmpty(scriptCallStack))
                message += System.Environment.NewLine + scriptCallStack;

            _errorOutputter.Add(message, lineFinished);
        }

        public void NotifyProgress(ProgressData progressData)
            => OnProgress(progressData);

        /// <summary>
        /// Errors and Warnings are cleared after the outputters flush, so read them before calling
        /// this.
        /// </summary>
        public void Flush()
        {
            _debugOutputter?.Flush();
            _verboseOutputter?.Flush();
            _informationOutputter?.Flush();
            _warningOutputter?.Flush();
            _errorOutputter?.Flush();

            Errors.Clear();
            Warnings.Clear();
        }

        private void OnMessage(MessageType type, string message)
            => _messageHandler.OnMessage(type, message);

        private void OnProgress(ProgressData data)
            => _messageHandler.OnProgress(data);

        /// <summary>
        /// Immediate selects PlainTextOutputter and CompleteLines selects TextLinesOutputter; any
        /// other value throws.
        /// </summary>
        private static IMessageOutputter CreateOutputter(MessageOutput outputType, Action<string> onMessageAdded)
        {
            switch (outputType)
            {
                case MessageOutput.Immediate:
                    return new PlainTextOutputter(onMessageAdded);
                case MessageOutput.CompleteLines:
                    return new TextLinesOutputter(onMessageAdded);
                default:
                    throw InternalsExtensions.CreateInvalidEnumValueException(nameof(outputType), outputType);
            }
        }
    }
}
