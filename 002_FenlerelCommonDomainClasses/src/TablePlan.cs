/*
 * Stores a venue's named table plan as text and expands such text into individual table names.
 * GetTables strips whitespace, splits on commas, and either passes each part through unchanged or
 * treats it as a two-part range. For a range, SplitAlphaNumeric divides each end at its first
 * digit, so the letter prefixes and numbers can be compared and counted.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Fenlerel.Common.DomainClasses
{
    /*
    The table plan is a comma-separated list of tables.
    Ranges such as 'A1-A10' or 'A1-C1' are expanded into individual tables.
*/
    public class TablePlan : BaseClass
    {
        public Guid TablePlanEntityID { get; set; }
        public Guid VenueEntityID { get; set; }
        public string Name { get; set; }
        public string Tables { get; set; }

        /// <summary>
        /// Returns an empty list for null, empty or whitespace-only input. Duplicates are kept, and
        /// an empty part between two commas comes out as an empty name.
        /// </summary>
        public static ICollection<string> GetTables(string source) {
            ICollection<string> result = new List<string>();
            if (source == null) return result;
            source = Regex.Replace(source, @"\s+", "");//removing all whitespaces
            if (String.IsNullOrEmpty(source)) return result;
            var tableOptions = source.Split(',');
            foreach (var option in tableOptions) {
                if (option.Contains("-")) {
                    var s = option.Split('-');
                    // A part with more than one hyphen fails this test and is added unchanged, as
                    // is any part naming a single table.
                    if (s.Length == 2) {
                        var from = SplitAlphaNumeric(s[0]);
                        var to = SplitAlphaNumeric(s[1]);
                        try
                        {
                            // With the same prefix, the numbers are counted: A1-A3 gives A1, A2,
                            // A3 and 7-9 gives 7, 8, 9. Leading zeros are dropped, so A01-A03
                            // gives A1, A2, A3.
                            if (from.alpha == to.alpha) {
                                var start = Convert.ToInt32(from.numeric);
                                var stop = Convert.ToInt32(to.numeric);
                                // A reversed or single-item range such as A3-A1 or A2-A2 adds
                                // nothing.
                                if (stop > start) {
                                    for (int i = start;i <= stop;i++) {
                                        result.Add(from.alpha + i.ToString());
                                    }
                                }
                            } else if (from.alpha.Length == 1
                            && to.alpha.Length == 1
                            && from.numeric == to.numeric) {
                                //handle the case of "A1-C1"
                                //all single letter, same numeric
                                if (to.alpha[0] > from.alpha[0]) {
                                    // Steps through character codes, so A1-C1 gives A1, B1, C1;
                                    // mixed case follows code order, so a1-C1 adds nothing.
                                    for (var c = from.alpha[0]; c <= to.alpha[0]; c++) {
                                        result.Add(c + from.numeric);
                                    }
                                }
                            }
                        } catch(FormatException) {
                            //ignore invalid data
                        }
                        
                        // Every two-part range ends here, whether it expanded, added nothing, or
                        // had a number part Convert.ToInt32 could not read (as in A-B5); none of
                        // these adds the raw text.
                        continue;
                    }
                }
                result.Add(option);
            }
            return result;
        }

        private class TableDef {
            public string alpha;
            public string numeric;
        }

        /// <summary>
        /// Splits at the first digit only: B12 gives B and 12, while A1B2 gives A and 1B2, which
        /// then fails Convert.ToInt32 in GetTables.
        /// </summary>
        private static TableDef SplitAlphaNumeric(string input) {
            var match = Regex.Match(input, @"\d");
            var result = new TableDef();
            if (match.Success) {
                if (match.Index > 0) {
                    result.alpha = input.Substring(0, match.Index);
                    result.numeric = input.Substring(match.Index);
                } else {
                    //string is "1234" so assume no alpha part
                    result.alpha = "";
                    result.numeric = input;
                }
            } else {
                //string is "abcd" so assume no numeric part
                result.alpha = input;
                result.numeric = "";
            }
            return result;
        }
    } //end of tableplan
}
