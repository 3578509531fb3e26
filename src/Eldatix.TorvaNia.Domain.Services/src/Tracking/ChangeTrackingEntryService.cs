using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Eldatix.TorvaNia.Domain.Model.Tracking;
using Eldatix.TorvaNia.Infrastructure.NonSql;
using Eldatix.TorvaNia.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using QueryableExtensions = System.Data.Entity.QueryableExtensions;

namespace Eldatix.TorvaNia.Domain.Services.Tracking
{
    /// <summary>
    /// Reads the current customer's change-tracking entries and lists the field paths that differ
    /// between an entry's initial and new state.
    /// </summary>
    public class ChangeTrackingEntryService : IChangeTrackingEntryService
    {
        /// <summary>
        /// Matched against the whole path and against each dot-separated segment, so "Lines.[0].Id"
        /// is dropped as well as "Id".
        /// </summary>
        private static readonly HashSet<string> ExcludedStateDifferenceProperties = new HashSet<string> {
            "Id", "Version", "CreatedOn", "LastModified", "CustomerId", "CreatedBy", "ModifiedBy"
        };

        private readonly INonSqlReadOnlyClient _nonSqlClient;

        public ChangeTrackingEntryService(INonSqlClientFactory nonSqlClientFactory)
        {
            _nonSqlClient = nonSqlClientFactory.CreateChangeTrackingReadOnlyClient();
        }

        public IQueryable<ChangeTrackingEntry> Get()
        {
            // Every query is scoped to the customer of the current thread's principal, and entries
            // without an EntityId are never returned.
            var customerId = Thread.CurrentPrincipal.GetCustomerId();

            return _nonSqlClient.Get<ChangeTrackingEntry>()
                    .Where(x => x.EntityId != null)
                    .Where(x => x.CustomerId == customerId);
        }

        /// <summary>
        /// SingleOrDefault runs in memory on the filtered results: no match gives null, and more
        /// than one match throws.
        /// </summary>
        public ChangeTrackingEntry Get(string id) => Get().Where(x => x.Id == id).AsEnumerable().SingleOrDefault();

        /// <summary>
        /// EntityType is matched against the simple type name only, without its namespace.
        /// </summary>
        protected IQueryable<ChangeTrackingEntry<T>> Get<T>()
        {
            var customerId = Thread.CurrentPrincipal.GetCustomerId();

            return _nonSqlClient.Get<ChangeTrackingEntry<T>>()
                    .Where(x => x.EntityId != null)
                    .Where(x => x.CustomerId == customerId)
                    .Where(x => x.EntityType == typeof(T).Name);
        }

        /// <summary>
        /// Collapses element paths onto their array, so "Lines.[2]" and "Lines[0].Qty" both become
        /// "Lines". Each array name is listed once, after the paths that are not array elements.
        /// </summary>
        protected static IEnumerable<string> UpdateArrayDifferences(IEnumerable<string> differences)
        {
            var pattern = @"^(.+?)\.\[\d+\]$|^(.+?)\[\d+\].*$";
            var matches = differences.Select(x => new { Value = x, Match = Regex.Match(x, pattern) }).ToList();
            return matches.Where(x => !x.Match.Success).Select(x => x.Value).Concat(matches.Where(x => x.Match.Success).Select(x => x.Match.Groups.Cast<Group>().Skip(1).First(g => g.Success).Value).Distinct());
        }

        /// <summary>
        /// A null path is dropped by the last filter, and any path containing "InternalId" anywhere
        /// is dropped too.
        /// </summary>
        protected virtual IEnumerable<string> UpdateStateDifferences(ChangeTrackingEntry entry, IEnumerable<string> differences) => differences
            .Where(x => !ExcludedStateDifferenceProperties.Contains(x))
            .Where(x => x?.Contains("InternalId") != true)
            .Where(x => x?.Split('.').All(y => !ExcludedStateDifferenceProperties.Contains(y)) == true);

        protected IReadOnlyCollection<string> GetStateDifferences(ChangeTrackingEntry entry)
        {
            // Round-tripping through JSON turns any state object into a JObject; a missing state
            // is treated as an empty object.
            var initialState = entry.InitialState != null ? JObject.Parse(JsonConvert.SerializeObject(entry.InitialState)) : null;

            // Argument order does not decide the result, since CompareJson puts the side with more
            // properties first and visits only that side's properties.
            var differences = CompareJson(entry.NewState != null ? JObject.Parse(JsonConvert.SerializeObject(entry.NewState)) : null, initialState, null);

            // Root-level paths start with a dot because the root path is empty, e.g. ".Name";
            // nested paths already read "Address.Street".
            return UpdateStateDifferences(entry, differences.Select(x => x.TrimStart('.'))).ToArray();
        }

        private static IEnumerable<string> CompareJson(JObject json, JObject json2, string path)
        {
            if (json == null && json2 == null)
            {
                return Array.Empty<string>();
            }

            // If one side is null swap the values to make the null json the second object.
            if (json == null)
            {
                json = json2;
                json2 = null;
            }

            // Ensure that the second object is the larger in terms of properties, or empty.
            if (json != null && json2 != null && json2.Count > json.Count)
            {
                // Properties found only on the smaller side are not reported. With equal counts,
                // the first argument is the one iterated.
                var swap = json;
                json = json2;
                json2 = swap;
            }

            if (json2 == null)
            {
                // An empty second object makes TryGetValue fail for every property, so each one is
                // reported as missing.
                json2 = new JObject();
            }

            if (path == null)
            {
                path = json.Path;
            }

            var differences = new List<string>();

            foreach (var property in json.Properties())
            {
                // A property holding JSON null still yields a Null token here, so propertyValue2
                // is null only when the property is absent.
                json2.TryGetValue(property.Name, out var propertyValue2);

                if (propertyValue2 == null)
                {
                    // The json2 object doesn't contain the property specified by the json object;
                    // therefore we add the name of the property in question.
                    if (property.Value.Type == JTokenType.Object)
                    {
                        // Nested object, do comparison.
                        var differencesInObject = CompareJson(JObject.Parse(property.Value.ToString()), null, (!string.IsNullOrWhiteSpace(path) ? path + "." : null) + property.Path);
                        // A missing nested object is reported leaf by leaf, e.g. "Address.Street".
                        // Missing null values and missing empty arrays are not reported.
                        differences.AddRange(differencesInObject);
                    }
                    else if ((property.Value.Type != JTokenType.Array || property.Value.HasValues) && property.Value.Type != JTokenType.Null)
                    {
                        // Filter out empty arrays that are missing.
                        differences.Add(path + "." + property.Path);
                    }
                }
                else
                {
                    // A change of token type is reported even when the values look alike, e.g. 1
                    // against 1.0 (Integer against Float). The exception is null against an empty
                    // array.
                    if (property.Value.Type == JTokenType.Array && propertyValue2.Type == JTokenType.Array)
                    {
                        // If the tokens are arrays we do comparison on each element to find changes.
                        var differencesInArray = CompareJson(JArray.Parse(property.Value.ToString()), JArray.Parse(propertyValue2.ToString()), (!string.IsNullOrWhiteSpace(path) ? path + "." : null)+ property.Path);
                        differences.AddRange(differencesInArray);
                    }
                    else if (property.Value.Type == JTokenType.Object && propertyValue2.Type == JTokenType.Object)
                    {
                        // If the tokens are objects they are compared one by one to find changes.
                        var differencesInObject = CompareJson(JObject.Parse(property.Value.ToString()), JObject.Parse(propertyValue2.ToString()), (!string.IsNullOrWhiteSpace(path) ? path + "." : null) + property.Path);
                        differences.AddRange(differencesInObject);
                    }
                    else if (property.Value.Type != propertyValue2.Type)
                    {
                        // Filter out empty arrays that have been added or removed.
                        if (!IsNullOrEmptyArray(property.Value) || !IsNullOrEmptyArray(propertyValue2))
                        {
                            // If the types are different we do not bother comparing them any further.
                            // The property and def value should therefore not match.
                            differences.Add(path + "." + property.Path);
                        }
                    }
                    else if (property.Value?.Value<string>()?.ToString() != propertyValue2?.Value<string>()?.ToString())
                    {
                        // The two properties are both "primitive" (value tokens) but the properties have different values.
                        // We therefore add the name of the property.
                        differences.Add(path + "." + property.Path);
                    }
                }
            }

            return differences;
        }

        /// <summary>
        /// Elements of the longer array are visited. Objects and arrays are matched by index, and
        /// primitives by value anywhere in the other array.
        /// </summary>
        private static IEnumerable<string> CompareJson(JArray json, JArray json2, string path)
        {
            if (json == null && json2 == null)
            {
                return Array.Empty<string>();
            }

            if (json != null && json2 != null && json2.Count > json.Count)
            {
                var swap = json;
                json = json2;
                json2 = swap;
            }

            // If one side is null swap the values to make the null json the second object.
            if (json == null)
            {
                json = json2;
                json2 = null;
            }

            if (json2 == null)
            {
                json2 = new JArray();
            }

            if (path == null)
            {
                path = json.Path;
            }

            var differences = new List<string>();

            // Support for arrays containing primitive values, such as strings and numbers, that don't have a parent with a name.
            foreach (var token in json)
            {
                // Position is ignored for primitives and counts are not compared, so [1, 2]
                // against [2, 1] gives no difference.
                var secondJsonArray = token is JValue && json2.Any(x => x.Equals(token));

                // Each array was reparsed as its own root, so token.Path is "[n]" and this looks
                // up the same index in the other array.
                var propertyValue2 = json2.SelectToken(token.Path);

                if (!secondJsonArray)
                {
                    // An element past the end of the shorter array gives a path such as
                    // "Lines.[3]".
                    if (!secondJsonArray && propertyValue2 == null)
                    {
                        // The json2 object doesn't contain the property specified by the json object;
                        // therefore we add the name of the property in question.
                        differences.Add(path + "." + token.Path);
                    }
                    else if (token is JObject && propertyValue2 is JObject)
                    {
                        // If the tokens are objects they are compared one by one to find changes.
                        var differencesInObject = CompareJson(JObject.Parse(token.ToString()), JObject.Parse(propertyValue2.ToString()), path + token.Path);
                        // Object elements get no dot before the index, giving paths like
                        // "Lines[0].Qty".
                        differences.AddRange(differencesInObject);
                    }
                    else if (token is JArray && propertyValue2 is JArray)
                    {
                        // If the tokens are arrays we do comparison on each element to find changes.
                        var differencesInObject = CompareJson(JArray.Parse(token.ToString()), JArray.Parse(propertyValue2.ToString()), path + token.Path);
                        differences.AddRange(differencesInObject);
                    }
                    else if (token is JProperty prop && propertyValue2 is JProperty otherProp)
                    {
                        if (prop.Value == otherProp.Value)
                        {
                            continue;
                        }

                        differences.Add(path + "." + prop.Path);
                    }
                    else if (token is JValue && !secondJsonArray) // The arrays contains primitive values, such as strings and numbers, that don't have a parent with a name.
                    {
                        // A primitive with no equal value in the other array is reported by its
                        // index, e.g. "Tags.[1]".
                        differences.Add(path + "." + token.Path);
                    }
                    else
                    {
                        if (token is JProperty jProperty)
                        {
                            differences.Add(path + "." + jProperty.Path);
                        }
                        else
                        {
                            differences.Add(path + "." + propertyValue2.Path);
                        }
                    }
                }
            }

            return differences;
        }

        /// <summary>
        /// C# null, JSON null and an empty array all count as empty, so null against [] is not a
        /// change.
        /// </summary>
        private static bool IsNullOrEmptyArray(JToken token)
        {
            if (token == null || token.Type == JTokenType.Null)
            {
                return true;
            }

            return token.Type == JTokenType.Array && !token.HasValues;
        }
    }
}
