/*
 * Produces every ordering of a list of strings, or of the characters of a string. Generate resets
 * the shared fields length and permutations. Recursive then adds each full-length ordering
 * straight into permutations, so calls on one instance must not overlap.
 */
using System;
using System.Collections.Generic;

namespace QuateVia.Tools
{
    public class PermutationGenerator
    {
        int length;

        List<List<String>> permutations;

        public PermutationGenerator()
        {

        }

        public List<List<String>> Generate(List<String> list)
        {
            this.length = list.Count;
            this.permutations = new List<List<string>>();

            foreach (List<String> item in Recursive(list))
                this.permutations.Add(item);

            return this.permutations;
        }

        /// <summary>
        /// Swaps each element into position 0 and prepends it to every ordering of the rest, then
        /// swaps back so the next pass starts from the same order. Example: [a, b, c] yields six
        /// lists, and duplicate inputs give duplicate orderings.
        /// </summary>
        private List<List<String>> Recursive(List<String> list)
        {
            List<List<String>> ret = new List<List<String>>();

            // A list of 0 or 1 items is returned as the caller's own list, not a copy.
            if (list.Count <= 1)
            {
                ret.Add(list);

                return ret;
            }

            for (int i = 0; i < list.Count; i++)
            {
                string tmp = list[0];
                list[0] = list[i];

                list[i] = tmp;

                List<String> remainingList = new List<string>(list);
                remainingList.RemoveAt(0);

                List<String> rList = new List<string>();
                rList.Add(list[0]);

                foreach (List<String> item in Recursive(remainingList))
                {
                    List<String> newList = new List<string>(rList);
                    newList.AddRange(item);

                    // Only the top level builds lists of the full length; shorter ones return to
                    // the calling level.
                    if (newList.Count == this.length)
                        this.permutations.Add(newList);
                    else
                        ret.Add(newList);
                }

                tmp = list[0];
                list[0] = list[i];

                list[i] = tmp;
            }

            return ret;
        }

        /// <summary>
        /// Removes the first occurrence of each character, so repeated characters yield repeated
        /// strings. For example, "ab" gives "ab" and "ba", and an empty string gives an empty list.
        /// </summary>
        public static List<string> FindPermutations(string set)
        {
            List<string> ret = new List<string>();
            if (set.Length == 1)
                ret.Add(set);
            else
            {
                foreach (var c in set)
                {
                    var temp = set.Remove(set.IndexOf(c), 1);
                    foreach (var recres in FindPermutations(temp))
                    {
                        ret.Add(c + recres);
                    }
                }
            }
            return ret;
        }
    }
}
