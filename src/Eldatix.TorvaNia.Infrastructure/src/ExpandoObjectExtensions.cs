/*
 * Reads, writes and builds nested ExpandoObject trees by treating each level as an
 * IDictionary<string, object> and walking dotted paths such as "a.b.c" one segment at a time.
 * GetExpando and ToExpandoObject are what ExpandoMerge uses to descend into and create child
 * objects, and ConvertToType turns a tree into a typed object through a JSON round trip.
 */
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using Newtonsoft.Json;

namespace Eldatix.TorvaNia.Infrastructure
{
    public static class ExpandoObjectExtensions
    {
        public static void SetValueByPath(this ExpandoObject expandoObject, string field, object value)
        {
            SetValueByPath((IDictionary<string, object>)expandoObject, field, value);
        }

        public static void SetValueByPath(this IDictionary<string, object> expandoObject, string field, object value)
        {
            // There is no escaping: every dot starts a new level, so a key that itself contains a
            // dot cannot be addressed.
            string[] fieldPath = field.Split('.');

            var localExpando = expandoObject;
            for (int i = 0; i < fieldPath.Length; i++)
            {
                string fieldPart = fieldPath[i];
                if (!localExpando.ContainsKey(fieldPart))
                {
                    localExpando.Add(fieldPart, null);
                }

                if (i != fieldPath.Length - 1)
                {
                    // Any non-dictionary value on the way is overwritten: setting "a.b" on {a: 5}
                    // replaces 5 with a new ExpandoObject and stores the value under b.
                    if (!(localExpando[fieldPart] is IDictionary<string, object>))
                    {
                        localExpando[fieldPart] = new ExpandoObject();
                    }
                    localExpando = (IDictionary<string, object>)localExpando[fieldPart];
                }
                else
                {
                    localExpando[fieldPart] = value;
                }
            }
        }

        public static object GetValueByPath(this ExpandoObject expandoObject, string field)
        {
            return GetValueByPath((IDictionary<string, object>)expandoObject, field);
        }

        /// <summary>
        /// Get a value by path
        /// </summary>
        public static object GetValueByPath(this IDictionary<string, object> expandoObject, string field)
        {
            object value = null;
            foreach (string fieldPart in field.Split('.'))
            {
                // A missing segment, or one reached through a non-dictionary value, ends the walk
                // with null; for {a: {b: 3}} the path "a.b" gives 3, while "a.b.c" gives null
                // because 3 is not a dictionary.
                if (expandoObject == null || !expandoObject.ContainsKey(fieldPart))
                {
                    return null;
                }

                value = expandoObject[fieldPart];
                expandoObject = value as IDictionary<string, object>;
            }

            return value;    
        }

        /// <summary>
        /// Get a value by path
        /// </summary>
        public static object GetValueByPathOrDefault(this ExpandoObject expandoObject, string field)
        {
            return GetValueByPathOrDefault((IDictionary<string, object>)expandoObject, field);
        }
        
        /// <summary>
        /// Get a value by path
        /// </summary>
        public static object GetValueByPathOrDefault(this IDictionary<string, object> expandoObject, string field)
        {
            // Walks the path exactly as GetValueByPath does, so both return the same result,
            // including null for a missing path or a stored null.
            object value = null;
            foreach (string fieldPart in field.Split('.'))
            {
                if (expandoObject == null || !expandoObject.ContainsKey(fieldPart))
                {
                    return null;
                }

                value = expandoObject[fieldPart];
                expandoObject = value as IDictionary<string, object>;
            }

            return value;
        }

        public static ExpandoObject ToExpandoObject(this IDictionary<string, object> properties)
        {
            if (properties == null)
            {
                return null;
            }

            // Copies only the top-level entries; nested dictionaries are shared with the source,
            // not cloned.
            IDictionary<string, object> expandoObject = new ExpandoObject();
            foreach (var item in properties)
            {
                expandoObject.Add(item);
            }

            return (ExpandoObject)expandoObject;
        }

        /// <summary>
        /// Recursively get the expando while traversing the tree
        /// </summary>
        public static IDictionary<string, object> GetExpando(this IDictionary<string, object> expando, params string[] keys)
        {
            // return self if no keys are given
            if (keys == null || !keys.Any())
            {
                // With no keys the same instance is returned, not a copy.
                return expando;
            }

            foreach (string key in keys)
            {
                if (expando == null || !expando.ContainsKey(key))
                {
                    return null;
                }

                // A value that is not a dictionary becomes null here, so the method returns null
                // when any key, including the last, points to a scalar or a list.
                expando = expando[key] as IDictionary<string, object>;
            }

            return expando;
        }

        public static T ConvertToType<T>(this ExpandoObject expando, T type)
        {
            var serializedString = JsonConvert.SerializeObject(expando);
            // Only the type of the type argument is used as the shape to deserialize into; its
            // values are ignored, and members absent from the JSON keep their defaults.
            return JsonConvert.DeserializeAnonymousType(serializedString, type);
        }
    }
}
