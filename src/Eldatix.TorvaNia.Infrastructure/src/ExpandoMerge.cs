using System.Collections.Generic;
using System.Dynamic;
using System.Linq;

namespace Eldatix.TorvaNia.Infrastructure
{
    public sealed class ExpandoMerge
    {
        public ExpandoMerge()
        {

        }

        /// <summary>
        /// Merges source into target in place and returns that same target. Keys found only in
        /// target are kept.
        /// </summary>
        public IDictionary<string, object> Merge(IDictionary<string, object> target, IDictionary<string, object> source)
        {
            foreach (var key in source)
            {
                Merge(target, source, key.Key);
            }

            return target;
        }

        static void Merge(IDictionary<string, object> target, IDictionary<string, object> source, string key)
        {
            // Key exists
            if (target.ContainsKey(key))
            {
                // get first level child properties
                var targetLevelExpando = source.GetExpando(key);
                // A source list is merged item by item only when every item is a dictionary;
                // any other list replaces the target value as a whole.
                var sourceList = source[key] as IList<object>;
                var targetLevelArray = sourceList != null && sourceList.All(x => x is IDictionary<string, object>) ? sourceList.Cast<IDictionary<string, object>>().ToArray() : null;

                // Arrays are checked before objects, so a list under a key is never merged as an
                // object.
                if (targetLevelArray != null)
                {
                    /*
                     * Merge Array items. 
                     * In some cases the length of the source or target array might differ 
                     * in that case we need to create new items in the array or remove exceeding items in the target array
                     */
                    var targetArray = (target[key] as IList<object>)?.OfType<IDictionary<string, object>>().ToArray();

                    // Target items that are not dictionaries are dropped first. With target 5 and
                    // source 3, the first 3 are kept. With target 2 and source 3, one empty
                    // expando is appended.
                    if (targetArray == null)
                    {
                        // existing array is null -> insert new Expando Objects for all items
                        targetArray = Enumerable.Range(0, targetLevelArray.Length).Select(x => new ExpandoObject().ToExpandoObject()).ToArray();
                    }
                    else if (targetArray.Length < targetLevelArray.Length)
                    {
                        // target array is not big enough -> append Expando Objects
                        targetArray = targetArray.Concat(Enumerable.Range(0, targetLevelArray.Length - targetArray.Length).Select(x => new ExpandoObject().ToExpandoObject())).ToArray();
                    }
                    else if (targetArray.Length > targetLevelArray.Length)
                    {
                        // target array is too big -> remove exceeding items
                        targetArray = targetArray.Take(targetLevelArray.Length).ToArray();
                    }

                    // reassign target array and merge items
                    target[key] = targetArray;

                    for (int i = 0; i < targetLevelArray.Length; i++)
                    {
                        // Recursively call child nodes
                        foreach (var childKey in targetLevelArray[i])
                        {
                            // Items are matched by index, not by any identity key.
                            Merge(targetArray[i], targetLevelArray[i], childKey.Key);
                        }
                    }
                }
                else if (targetLevelExpando != null)
                {
                    // first level existing target child properties, required after target array is resized to contain following properties
                    var targetExpando = target.GetExpando(key);

                    // A scalar or null held in target is replaced by an empty expando before its
                    // children are merged.
                    if (targetExpando == null)
                    {
                        // target object is null -> assign new Expando
                        targetExpando = new ExpandoObject().ToExpandoObject();
                        // This must be stored before recursing, so the child writes land in the
                        // object held by target.
                        target[key] = targetExpando;
                    }

                    foreach (var childKey in targetLevelExpando)
                    {
                        // Recursively call child nodes
                        Merge(targetExpando, targetLevelExpando, childKey.Key);
                    }
                }
                else
                {
                    // Replace existing target value with source value
                    target[key] = source[key];
                }
            }
            else
            {
                // Key doesn't exist, create and assign.
                target.Add(key, source[key]);
            }
        }
    }
}
