/*
 * Binds command-line strings to the public properties of an app object that carry
 * ArgumentAttribute. The constructor builds one ParameterDefinition per marked property.
 * ParseArguments tries each argument as a named form against the parameters through ParseNamed and
 * ParseStringArgument. Arguments that match no name are collected and handed out in Position order
 * to positional parameters not already set by name. Finally, ParseArguments checks that mandatory
 * properties are non-null. Every assignment goes through SetParameterValue, which logs it and
 * writes it with SetValueConverted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Eldatix.CD.Reflection;

namespace Eldatix.CD.ConsoleApplication
{
    sealed class ArgumentParser
    {
        private readonly object _app;
        private readonly ParameterDefinition[] _params;
        const BindingFlags FlattenPublicInstance = BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy;

        public ArgumentParser(object app)
        {
            if (app == null)
            {
                throw new ArgumentNullException(nameof(app));
            }

            _app = app;
            // Public instance properties, including inherited ones, are scanned; those without the
            // attribute are ignored.
            _params = 
                (from prop in _app.GetType().GetProperties(FlattenPublicInstance)
                 let attr = prop.GetCustomAttribute<ArgumentAttribute>()
                 where attr != null
                 select new ParameterDefinition(prop, attr)).ToArray();
        }

        public void ParseArguments(string[] args)
        {
            Log.ParsingArguments(string.Join(" ", args));

            // This list shrinks as named arguments claim parameters, so a positional property that
            // was given by name is not filled a second time.
            var positionals = _params.Where(p => p.IsPositional)
                .OrderBy(p => p.Position)
                .ToList();
            var positionalArgs = new List<string>();
            foreach (string arg in args)
            {
                bool parsed = false;
                // Parameters are tried in declaration order and the first match wins; an argument
                // matching no name becomes positional.
                foreach (var param in _params)
                {
                    parsed = ParseNamed(param, arg);
                    if (parsed)
                    {
                        positionals.Remove(param);
                        break;
                    }
                }

                if (!parsed)
                {
                    positionalArgs.Add(arg);
                }
            }
            
            // Example: with two positional parameters, one of them set by name, only one leftover
            // is allowed and a second throws. Positional parameters left without a value are
            // simply not set.
            if (positionalArgs.Count > positionals.Count)
            {
                throw new InvalidOperationException("Too many positional arguments specified.");
            }

            // assign remaining positional parameters in order
            foreach (var pair in positionalArgs.Zip(positionals, Tuple.Create))
            {
                // For a positional value the raw argument is both the value and the argument text
                // that is logged.
                this.SetParameterValue(pair.Item2, pair.Item1, pair.Item1);
            }
            // The check is by null, so a value-type property such as bool or int never fails it,
            // because its boxed default is not null.
            foreach (var param in _params.Where(p => p.Mandatory))
            {
                if (param.Property.GetValue(_app, null) == null)
                {
                    throw new InvalidOperationException(
                        string.Format("Mandatory argument {0} not specified.", param.ParameterName));
                }
            }
        }

        private bool ParseNamed(ParameterDefinition param, string arg)
        {
            // Bool parameters are flags. For example, "-verbose" sets a property named Verbose to
            // true. "-Verbose:false" does not match the flag and becomes positional unless another
            // parameter claims it.
            if (param.PropertyType == typeof(bool))
            {
                var prefix = "-" + param.ParameterName;
                if (IgnoreCaseEquals(arg, prefix))
                {
                    this.SetParameterValue(param, true, arg);
                    return true;
                }
            }
            else
            {
                // Non-bool parameters take the form "-Name:value". For example, "-out:C:\tmp" with
                // the name Out yields "C:\tmp", and "-out:" yields an empty string, which still
                // counts as a match.
                var value = this.ParseStringArgument(arg, param);
                if (value != null)
                {
                    this.SetParameterValue(param, value, arg);
                    return true;
                }
            }
            return false;
        }

        private string ParseStringArgument(string arg, ParameterDefinition param)
        {
            var prefix = "-" + param.ParameterName + ":";
            if (IgnoreCaseStartsWith(arg, prefix))
            {
                var value = arg.Substring(prefix.Length);
                return value;
            }
            return null;
        }

        private void SetParameterValue(ParameterDefinition param, object value, string argument)
        {
            Log.ArgumentParsed(param.Property.Name, argument, value != null ? value.ToString() : null);
            try
            {
                param.Property.SetValueConverted(_app, value);
            }
            catch (Exception exc)
            {
                // The failure is logged with the exception text and rethrown, so parsing stops at
                // the first value that cannot be assigned.
                Log.UnableToSetArgument(param.ParameterName, argument, exc.ToString());
                throw;
            }
        }

        static bool IgnoreCaseEquals(string x, string y) => string.Equals(x, y, StringComparison.OrdinalIgnoreCase);

        static bool IgnoreCaseStartsWith(string value, string prefix)
        {
            if (value == null) throw new ArgumentNullException(nameof(value));
            if (prefix == null) throw new ArgumentNullException(nameof(prefix));
            return value.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
        }
        
        static CDConsoleAppEventSource Log => CDConsoleAppEventSource.Log;

        sealed class ParameterDefinition
        {
            public ParameterDefinition(PropertyInfo property, ArgumentAttribute attr)
            {
                this.Attribute = attr;
                this.Property = property;
            }

            public bool Mandatory => this.Attribute.Mandatory;
            public bool IsPositional => this.Attribute.Position >= 0;
            /// <summary>
            /// A name given in the attribute replaces the property name, both for matching and in
            /// the mandatory-argument error.
            /// </summary>
            public string ParameterName => this.Attribute.ArgumentName ?? this.Property.Name;
            public int? Position => IsPositional ? (int?)this.Attribute.Position : null;
            public Type PropertyType => this.Property.PropertyType;

            public PropertyInfo Property { get; }
            private ArgumentAttribute Attribute { get; }
        }
    }
}
