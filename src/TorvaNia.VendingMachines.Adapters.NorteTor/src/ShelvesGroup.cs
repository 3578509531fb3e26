/*
 * Sorts shelf numbers and splits them into runs of consecutive values, each reported as a
 * ShelvesGroup with an inclusive Start and End. For example, 5, 1, 2, 3, 7, 8 gives 1–3, 5–5 and
 * 7–8, and an empty input gives no groups.
 */
using System.Collections.Generic;
using System.Linq;

namespace TorvaNia.VendingMachines.Adapters.NorteTor
{
    public class ShelvesGroup
    {
        public int Start { get; private set; }
        public int End { get; private set; }

        public ShelvesGroup(int start, int end)
        {
            Start = start;
            End = end;
        }
    }

    public class ShelvesSplitter
    {
        IReadOnlyCollection<int> _shelves;

        public ShelvesSplitter(IEnumerable<int> shelves)
        {
            if (shelves == null)
                throw new System.ArgumentNullException(nameof(shelves));

            // A sorted copy is taken here, so later changes to the source sequence have no effect.
            _shelves = shelves.OrderBy(x => x).ToArray();
        }

        public IEnumerable<ShelvesGroup> GetShelvesGroups()
        {
            if (!_shelves.Any())
                yield break;

            int? start = null;
            int? end = null;

            using (var e = _shelves.GetEnumerator())
            {
                while (e.MoveNext())
                {
                    var current = e.Current;

                    if (start == null)
                    {
                        start = current;
                        end = current;
                        continue;
                    }

                    // A gap closes the current run; a duplicate also does so, so 2, 2, 3 gives 2–2
                    // and 2–3.
                    if (current != end + 1)
                    {
                        yield return new ShelvesGroup(start.Value, end.Value);
                        start = end = current;
                        continue;
                    }

                    // The next consecutive number extends the current run.
                    end++;
                }
            }

            if (start != null)
                yield return new ShelvesGroup(start.Value, _shelves.Last());
        }
    }
}
