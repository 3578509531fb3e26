/*
 * Splits a sequence lazily into arrays of up to size items, growing each buffer as elements arrive
 * instead of allocating size slots up front.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.TorvaNia.Domain.Services.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Expects a positive size. The source is read only when the result is enumerated, and
        /// every yielded array is new. 7 items with size 3 give arrays of 3, 3 and 1.
        /// </summary>
        public static IEnumerable<TSource[]> Chunk<TSource>(this IEnumerable<TSource> source, int size)
        {
            return ChunkIterator(source, size);
        }

        private static IEnumerable<TSource[]> ChunkIterator<TSource>(IEnumerable<TSource> source, int size)
        {
            using (var e = source.GetEnumerator())
            {
                // Before allocating anything, make sure there's at least one element.
                if (e.MoveNext())
                {
                    // The buffer starts at min(size, 4). With size 10 it grows to 8, then to 10
                    // (the doubled 16, capped at size).
                    int arraySize = Math.Min(size, 4), i;

                    do
                    {
                        TSource[] array = new TSource[arraySize];
                        array[0] = e.Current;
                        i = 1;

                        // When size is 4 or less the first buffer is already full size, so the
                        // else branch fills it without resizing.
                        if (size != array.Length)
                        {
                            while (i < size && e.MoveNext())
                            {
                                if (i >= array.Length)
                                {
                                    // Doubling uses uint so that 2 * length cannot overflow before
                                    // it is capped at size.
                                    arraySize = (int)Math.Min((uint)size, 2 * (uint)array.Length);
                                    Array.Resize(ref array, arraySize);
                                }

                                array[i] = e.Current;
                                i++;
                            }
                        }
                        else
                        {
                            TSource[] local = array;
                            while ((uint)i < (uint)local.Length && e.MoveNext())
                            {
                                local[i++] = e.Current;
                            }
                        }

                        // Only a final partial chunk is shorter, and it is trimmed to its element
                        // count.
                        if (i != array.Length)
                        {
                            Array.Resize(ref array, i);
                        }

                        yield return array;
                    }
                    while (i >= size && e.MoveNext());
                }
            }
        }
    }
}
