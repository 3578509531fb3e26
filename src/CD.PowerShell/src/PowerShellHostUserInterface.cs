/*
 * A host user interface that turns each console write from a script into a message on
 * ScriptMessageHandler. The method called decides the message kind: plain writes become
 * information, and debug, verbose, warning and error lines go to their own kinds. Colours are
 * discarded. Prompts, credential requests and ReadLine throw NotImplementedException, so a script
 * that asks for input fails instead of waiting. Progress records are dropped.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Host;
using System.Security;
using Eldatix.CD.PowerShell.Interfaces;

namespace Eldatix.CD.PowerShell
{
    internal class PowerShellHostUserInterface: PSHostUserInterface
    {
        /// <summary>
        /// messageOutputType decides whether text reaches messageHandler as it arrives or only as
        /// whole lines.
        /// </summary>
        public PowerShellHostUserInterface(IMessageHandler messageHandler, MessageOutput messageOutputType)
        {
            RawUI = new PowerShellHostRawUserInterface();
            MessageHandler = new ScriptMessageHandler(messageHandler, messageOutputType);
        }

        /// <summary>
        /// Exposed so its Errors, Warnings and Flush can be reached through this interface.
        /// </summary>
        public ScriptMessageHandler MessageHandler { get; }

        public override PSHostRawUserInterface RawUI { get; }

        public override Dictionary<string, PSObject> Prompt(string caption, string message, Collection<FieldDescription> descriptions)
            => throw this.CreateNotImplementedException($"{nameof(Prompt)} method");

        public override int PromptForChoice(string caption, string message, Collection<ChoiceDescription> choices, int defaultChoice)
            => throw this.CreateNotImplementedException($"{nameof(PromptForChoice)} method");

        public override PSCredential PromptForCredential(string caption, string message, string userName, string targetName)
            => throw this.CreateNotImplementedException($"{nameof(PromptForCredential)} method");

        public override PSCredential PromptForCredential(
            string caption,
            string message,
            string userName,
            string targetName,
            PSCredentialTypes allowedCredentialTypes,
            PSCredentialUIOptions options)
            => throw this.CreateNotImplementedException($"{nameof(PromptForCredential)} method");

        public override string ReadLine() => throw this.CreateNotImplementedException($"{nameof(ReadLine)} method");

        public override SecureString ReadLineAsSecureString()
            => throw this.CreateNotImplementedException($"{nameof(ReadLineAsSecureString)} method");
            
        /// <summary>
        /// lineFinished is false, so a line built from several Write calls stays open until a
        /// WriteLine closes it.
        /// </summary>
        public override void Write(string message)
        {
            MessageHandler.AddInformationMessage(message, false);
        }

        public override void WriteLine()
        {
            // An empty message with lineFinished true closes the current line. In line mode,
            // Write("a") followed by WriteLine() yields the single line "a".
            MessageHandler.AddInformationMessage("", true);
        }

        /// <summary>
        /// The colours are ignored, so the text goes out the same way as in plain Write.
        /// </summary>
        public override void Write(ConsoleColor foregroundColor, ConsoleColor backgroundColor, string message)
        {
            MessageHandler.AddInformationMessage(message, false);
        }

        public override void WriteLine(ConsoleColor foregroundColor, ConsoleColor backgroundColor, string message)
        {
            MessageHandler.AddInformationMessage(message, true);
        }

        public override void WriteLine(string message)
        {
            MessageHandler.AddInformationMessage(message, true);
        }

        public override void WriteDebugLine(string message)
        {
            MessageHandler.AddDebugMessage(message, true);
        }

        public override void WriteVerboseLine(string message)
        {
            MessageHandler.AddVerboseMessage(message, true);
        }

        public override void WriteWarningLine(string message)
        {
            MessageHandler.AddWarningMessage(message, true);
        }

        /// <summary>
        /// No script call stack is available here, so the outputter receives only the message text.
        /// </summary>
        public override void WriteErrorLine(string message)
        {
            MessageHandler.AddErrorMessage(message, null, true);
        }

        public override void WriteProgress(long sourceId, ProgressRecord record)
        {
        }
    }
}
