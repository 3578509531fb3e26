using System.Diagnostics.Tracing;

namespace Eldatix.CD.ConsoleApplication
{
    [EventSource(Name = "Eldatix-CD-ConsoleApplication")]
    sealed class CDConsoleAppEventSource : EventSource
    {
        /// <summary>
        /// Every caller shares this one static instance, so events from all classes go to the same
        /// source.
        /// </summary>
        public static CDConsoleAppEventSource Log { get; } = new CDConsoleAppEventSource();

        /// <summary>
        /// Each method writes one event whose id matches its Event attribute. Started and
        /// UnhnadledException are reported by the base class. ParsingArguments, ArgumentParsed and
        /// UnableToSetArgument come from the argument parser. SettingAppUserModelProperty and
        /// AppUserModelException come from AppUserModel.
        /// </summary>
        [Event(99, Message = "Started '{0}' in '{1}'", Level = EventLevel.Informational)]
        public void Started(string executable, string workingDirectory) => this.WriteEvent(99, executable, workingDirectory);
        [Event(100, Message = "Unhandled exception {0}", Level = EventLevel.Error)]
        public void UnhnadledException(string exception) => this.WriteEvent(100, exception.ToString());
        [Event(101, Message = "Parsing arguments {0}", Level = EventLevel.Verbose)]
        public void ParsingArguments(string args) => this.WriteEvent(101, args);
        /// <summary>
        /// The message text shows the property name and value; the raw argument travels only in the
        /// payload.
        /// </summary>
        [Event(102, Message = "Setting property {0} to '{2}'", Level = EventLevel.Verbose)]
        public void ArgumentParsed(string propertyName, string argument, string value) => this.WriteEvent(102, propertyName, argument, value);
        [Event(103, Message = "Unable to assign parameter {0} from argument '{1}'", Level = EventLevel.Error)]
        public void UnableToSetArgument(string parameterName, string argument, string exception) => this.WriteEvent(103, parameterName, argument, exception);
        /// <summary>
        /// The message text shows only the property id and value; the window handle and format id
        /// are payload only.
        /// </summary>
        [Event(104, Message = "Setting AppUserModel property {2} to '{3}'", Level = EventLevel.Verbose)]
        public void SettingAppUserModelProperty(string hwnd, string formatId, int propertyId, string value) => this.WriteEvent(104, hwnd, formatId, propertyId, value);
        [Event(105, Message = "Exception setting AppUserModel properties: {0}", Level = EventLevel.Warning)]
        public void AppUserModelException(string exception) => this.WriteEvent(105, exception);
    }
}
