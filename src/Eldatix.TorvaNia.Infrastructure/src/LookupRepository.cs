/*
 * Base class for lookup repositories. Subclasses supply the lookup set through Get and may
 * override GetTranslations, which returns an empty sequence by default. The protected helpers
 * build Lookup objects from enum member names, and LookupTranslations from enum values or string
 * lists, optionally filtering the values and mapping each to a display name. Every translation is
 * resolved through GetTranslation, which reads a ResourceManager string under a key prefix joined
 * with the value and falls back to the value itself.
 */
using Eldatix.TorvaNia.Domain.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;

namespace Eldatix.TorvaNia.Infrastructure
{
    public abstract class LookupRepository : ILookupRepository
    {
        public abstract IQueryable<Lookup> Get();

        public virtual IEnumerable<LookupTranslations> GetTranslations()
        {
            return Array.Empty<LookupTranslations>();
        }

        /// <summary>
        /// Uses the enum's type name as the lookup Id and its member names, after the optional
        /// filter, as Values. T has no Enum constraint here, so a non-enum T makes Enum.GetNames
        /// throw ArgumentException.
        /// </summary>
        protected Lookup FromEnum<T>(Func<string, bool> valueFilter = null)
        {
            var values = Enum.GetNames(typeof(T));
            if (valueFilter != null)
            {
                values = values.Where(valueFilter).ToArray();
            }
            return new Lookup() { Id = typeof(T).Name, Values = values };
        }

        protected LookupTranslations EnumTranslations<T>(ResourceManager lookupTranslations) where T : Enum
        {
            // In this default overload, the resource key prefix is the enum type name, no filter
            // is applied, and each value's name is its ToString().
            return EnumTranslations<T>(lookupTranslations, typeof(T).Name, null, x => x.ToString());
        }

        protected LookupTranslations EnumTranslations<T>(ResourceManager lookupTranslations, Func<T, bool> valueFilter) where T : Enum
        {
            return EnumTranslations<T>(lookupTranslations, typeof(T).Name, valueFilter, x => x.ToString());
        }

        /// <summary>
        /// Passes null as the filter, so every enum value is translated, each named by the supplied
        /// visitor.
        /// </summary>
        protected LookupTranslations EnumTranslations<T>(ResourceManager lookupTranslations, Func<T, string> valueVisitor) where T : Enum
        {
            return ValuesTranslations(typeof(T).Name, (T[])Enum.GetValues(typeof(T)), lookupTranslations, typeof(T).Name, null, valueVisitor);
        }

        protected LookupTranslations EnumTranslations<T>(ResourceManager lookupTranslations, string lookupResourceKey) where T : Enum
        {
            return EnumTranslations<T>(lookupTranslations, lookupResourceKey, null, x => x.ToString());
        }

        protected LookupTranslations EnumTranslations<T>(ResourceManager lookupTranslations, string lookupResourceKey, Func<T, bool> valueFilter, Func<T, string> valueVisitor) where T : Enum
        {
            return ValuesTranslations(typeof(T).Name, (T[])Enum.GetValues(typeof(T)), lookupTranslations, lookupResourceKey, valueFilter, valueVisitor);
        }

        protected LookupTranslations ValuesTranslations<T>(string[] values, ResourceManager lookupTranslations, Func<string, bool> valueFilter = null)
        {
            return ValuesTranslations(typeof(T).Name, values, lookupTranslations, typeof(T).Name, valueFilter);
        }

        protected LookupTranslations ValuesTranslations(string typeName, string[] values, ResourceManager lookupTranslations, Func<string, bool> valueFilter = null)
        {
            return ValuesTranslations(typeName, values, lookupTranslations, typeName, valueFilter);
        }

        /// <summary>
        /// This is the core builder that all the other overloads reduce to. typeName becomes the
        /// result's Name, while lookupResourceKey only prefixes the resource keys, so the two can
        /// differ. ToArray evaluates the values immediately, so the resource lookups happen here
        /// and not when Translations is read.
        /// </summary>
        protected LookupTranslations ValuesTranslations<T>(string typeName, IEnumerable<T> values, ResourceManager lookupTranslations, string lookupResourceKey, Func<T, bool> valueFilter = null, Func<T, string> valueVisitor = null)
        {
            if (valueFilter != null)
            {
                values = values.Where(valueFilter);
            }
            return new LookupTranslations()
            {
                Name = typeName,
                Translations = values.Select(x =>
                {
                    // Without a visitor, a string value is used as it is and any other value is
                    // named by its ToString().
                    var name = valueVisitor != null ? valueVisitor(x) : (x as string ?? x.ToString());
                    return new NameValuePair()
                    {
                        Name = name,
                        Value = GetTranslation(lookupTranslations, lookupResourceKey, name)
                    };
                }).ToArray()
            };
        }

        /// <summary>
        /// A multi-word value becomes a PascalCase key. For example, "on hold" with key "Status" is
        /// looked up as "StatusOnHold", while "Active" is looked up as "StatusActive".
        /// ResourceManager.GetString returns null for a missing resource, and in that case the
        /// original value, not the built key, is returned.
        /// </summary>
        protected static string GetTranslation(ResourceManager lookupTranslations, string key, string value)
        {
            string specificKeyValue = null;
            if (!string.IsNullOrWhiteSpace(value))
            {
                var parts = value.Split(' ');
                if (parts.Length > 1)
                {
                    specificKeyValue = string.Join(string.Empty, parts.Select(x => CapitalizeFirstLetter(x)));
                }
            }
            return lookupTranslations.GetString(key + (specificKeyValue ?? value)) ?? value;
        }

        /// <summary>
        /// Uppercases only the first character and leaves the rest unchanged. Null or blank input
        /// is returned as it is.
        /// </summary>
        static string CapitalizeFirstLetter(string value)
        {
            if (string.IsNullOrWhiteSpace(value) || value?.Length < 1)
            {
                return value;
            }

            return value.First().ToString().ToUpper() + value.Substring(1);
        }
    }
}
