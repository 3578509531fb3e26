/*
 * Builds a fixed table of 72 position entries for one machine, each pairing a text label with two
 * address/port integer pairs. The constructor stores the machine name, and allPositionInformation
 * puts it in front of every label, so that name is the only input that changes the output. Labels
 * run from -01-01 to -08-09, in eight groups of nine. Inside each group PortOne steps from 1 to 9,
 * and each group sets its own second pair. Each call creates fresh LORRIFEN_Object instances and a
 * new list, so callers share nothing between calls except the stored name.
 */
using System.Collections.Generic;

namespace LORRIFEN
{
    /// <summary>
    /// Holds one machine name and expands it into the position table. It has no other state, and
    /// nothing in the class changes the name after construction.
    /// </summary>
    class LORRIFEN_Class
    {
        /// <summary>
        /// Starts as an empty string, but the constructor overwrites it with whatever is passed,
        /// null included. With null, C# string concatenation treats the value as empty, so the
        /// labels would come out as just "-01-01" through "-08-09".
        /// </summary>
        private string machineName = string.Empty;

        /// <summary>
        /// Nothing is checked or trimmed here. The name is stored as given and used verbatim as the
        /// label prefix, so "M1" yields labels "M1-01-01" through "M1-08-09".
        /// </summary>
        public LORRIFEN_Class(string MachineName)
        {
            // This is only an assignment. Separate instances each keep their own name and produce
            // their own, independent set of labels.
            this.machineName = MachineName;
        }

        /// <summary>
        /// Returns 72 entries in label order, built anew on each call, so a caller may change or
        /// reorder the returned list and objects without affecting later calls. The values are
        /// literals, not computed. They follow a pattern: entry k, counting from 0, has group k/9+1
        /// and PortOne k%9+1. For example, k = 10 gives group 2 and PortOne 2, which is label
        /// -02-02. Changing one group means editing its nine blocks by hand and keeping the list at
        /// the end in step.
        /// </summary>
        public List<LORRIFEN_Object> allPositionInformation()
        {
            // Group 01 starts here. Every block repeats the same five assignments, so a new object
            // holds its field defaults (a null label and zeros) only until those five run.
            LORRIFEN_Object lorriFen_Object1 = new LORRIFEN_Object();
            // The label is the machine name, a hyphen, a two-digit group, a hyphen and a two-digit
            // slot. Zero-padding keeps ordinal string order the same as numeric order for one
            // prefix, so "-01-09" sorts before "-02-01".
            lorriFen_Object1.PositionNo = this.machineName + "-01-01";
            // AddressOne is 2 in all 72 entries, so the first pair differs between entries only by
            // PortOne.
            lorriFen_Object1.AddressOne = 2;
            // PortOne always equals the slot number in the label: 1 here, rising to 9 at the end
            // of every group.
            lorriFen_Object1.PortOne = 1;
            // For groups 01 to 06, AddressTwo is also 2, the same value as AddressOne.
            lorriFen_Object1.AddressTwo = 2;
            // PortTwo is fixed for a whole group. It is 10 for all nine entries of group 01 and
            // rises by one per group to 15 for group 06, so PortTwo = group + 9 in that range. For
            // group 01 that gives 1 + 9 = 10.
            lorriFen_Object1.PortTwo = 10;
            // Entry -01-02 differs from -01-01 only in PortOne (2 instead of 1) and in the slot
            // digits of its label. The remaining blocks of the group step the same way.
            LORRIFEN_Object lorriFen_Object2 = new LORRIFEN_Object();
            lorriFen_Object2.PositionNo = this.machineName + "-01-02";
            lorriFen_Object2.AddressOne = 2;
            lorriFen_Object2.PortOne = 2;
            lorriFen_Object2.AddressTwo = 2;
            lorriFen_Object2.PortTwo = 10;
            LORRIFEN_Object lorriFen_Object3 = new LORRIFEN_Object();
            lorriFen_Object3.PositionNo = this.machineName + "-01-03";
            lorriFen_Object3.AddressOne = 2;
            lorriFen_Object3.PortOne = 3;
            lorriFen_Object3.AddressTwo = 2;
            lorriFen_Object3.PortTwo = 10;
            LORRIFEN_Object lorriFen_Object4 = new LORRIFEN_Object();
            lorriFen_Object4.PositionNo = this.machineName + "-01-04";
            lorriFen_Object4.AddressOne = 2;
            lorriFen_Object4.PortOne = 4;
            lorriFen_Object4.AddressTwo = 2;
            lorriFen_Object4.PortTwo = 10;
            LORRIFEN_Object lorriFen_Object5 = new LORRIFEN_Object();
            lorriFen_Object5.PositionNo = this.machineName + "-01-05";
            lorriFen_Object5.AddressOne = 2;
            lorriFen_Object5.PortOne = 5;
            lorriFen_Object5.AddressTwo = 2;
            lorriFen_Object5.PortTwo = 10;
            LORRIFEN_Object lorriFen_Object6 = new LORRIFEN_Object();
            lorriFen_Object6.PositionNo = this.machineName + "-01-06";
            lorriFen_Object6.AddressOne = 2;
            lorriFen_Object6.PortOne = 6;
            lorriFen_Object6.AddressTwo = 2;
            lorriFen_Object6.PortTwo = 10;
            LORRIFEN_Object lorriFen_Object7 = new LORRIFEN_Object();
            lorriFen_Object7.PositionNo = this.machineName + "-01-07";
            lorriFen_Object7.AddressOne = 2;
            lorriFen_Object7.PortOne = 7;
            lorriFen_Object7.AddressTwo = 2;
            lorriFen_Object7.PortTwo = 10;
            LORRIFEN_Object lorriFen_Object8 = new LORRIFEN_Object();
            lorriFen_Object8.PositionNo = this.machineName + "-01-08";
            lorriFen_Object8.AddressOne = 2;
            lorriFen_Object8.PortOne = 8;
            lorriFen_Object8.AddressTwo = 2;
            lorriFen_Object8.PortTwo = 10;
            // Slot 09 is the last in each group. PortOne never exceeds 9, so the values 1 to 9
            // cover the first pair's port for all 72 entries.
            LORRIFEN_Object lorriFen_Object9 = new LORRIFEN_Object();
            lorriFen_Object9.PositionNo = this.machineName + "-01-09";
            lorriFen_Object9.AddressOne = 2;
            lorriFen_Object9.PortOne = 9;
            lorriFen_Object9.AddressTwo = 2;
            lorriFen_Object9.PortTwo = 10;
            // Group 02 restarts PortOne at 1 and moves PortTwo to 11. The pair (AddressOne,
            // PortOne) therefore repeats in every group, and only the second pair and the label
            // tell entry -01-01 from -02-01.
            LORRIFEN_Object lorriFen_Object10 = new LORRIFEN_Object();
            lorriFen_Object10.PositionNo = this.machineName + "-02-01";
            lorriFen_Object10.AddressOne = 2;
            lorriFen_Object10.PortOne = 1;
            lorriFen_Object10.AddressTwo = 2;
            // 11 follows the group + 9 rule: 2 + 9.
            lorriFen_Object10.PortTwo = 11;
            LORRIFEN_Object lorriFen_Object11 = new LORRIFEN_Object();
            lorriFen_Object11.PositionNo = this.machineName + "-02-02";
            lorriFen_Object11.AddressOne = 2;
            lorriFen_Object11.PortOne = 2;
            lorriFen_Object11.AddressTwo = 2;
            lorriFen_Object11.PortTwo = 11;
            LORRIFEN_Object lorriFen_Object12 = new LORRIFEN_Object();
            lorriFen_Object12.PositionNo = this.machineName + "-02-03";
            lorriFen_Object12.AddressOne = 2;
            lorriFen_Object12.PortOne = 3;
            lorriFen_Object12.AddressTwo = 2;
            lorriFen_Object12.PortTwo = 11;
            LORRIFEN_Object lorriFen_Object13 = new LORRIFEN_Object();
            lorriFen_Object13.PositionNo = this.machineName + "-02-04";
            lorriFen_Object13.AddressOne = 2;
            lorriFen_Object13.PortOne = 4;
            lorriFen_Object13.AddressTwo = 2;
            lorriFen_Object13.PortTwo = 11;
            LORRIFEN_Object lorriFen_Object14 = new LORRIFEN_Object();
            lorriFen_Object14.PositionNo = this.machineName + "-02-05";
            lorriFen_Object14.AddressOne = 2;
            lorriFen_Object14.PortOne = 5;
            lorriFen_Object14.AddressTwo = 2;
            lorriFen_Object14.PortTwo = 11;
            LORRIFEN_Object lorriFen_Object15 = new LORRIFEN_Object();
            lorriFen_Object15.PositionNo = this.machineName + "-02-06";
            lorriFen_Object15.AddressOne = 2;
            lorriFen_Object15.PortOne = 6;
            lorriFen_Object15.AddressTwo = 2;
            lorriFen_Object15.PortTwo = 11;
            LORRIFEN_Object lorriFen_Object16 = new LORRIFEN_Object();
            lorriFen_Object16.PositionNo = this.machineName + "-02-07";
            lorriFen_Object16.AddressOne = 2;
            lorriFen_Object16.PortOne = 7;
            lorriFen_Object16.AddressTwo = 2;
            lorriFen_Object16.PortTwo = 11;
            LORRIFEN_Object lorriFen_Object17 = new LORRIFEN_Object();
            lorriFen_Object17.PositionNo = this.machineName + "-02-08";
            lorriFen_Object17.AddressOne = 2;
            lorriFen_Object17.PortOne = 8;
            lorriFen_Object17.AddressTwo = 2;
            lorriFen_Object17.PortTwo = 11;
            LORRIFEN_Object lorriFen_Object18 = new LORRIFEN_Object();
            lorriFen_Object18.PositionNo = this.machineName + "-02-09";
            lorriFen_Object18.AddressOne = 2;
            lorriFen_Object18.PortOne = 9;
            lorriFen_Object18.AddressTwo = 2;
            lorriFen_Object18.PortTwo = 11;
            // Group 03 uses address 2, port 12 as its second pair (3 + 9), with the same PortOne
            // steps 1 to 9.
            LORRIFEN_Object lorriFen_Object19 = new LORRIFEN_Object();
            lorriFen_Object19.PositionNo = this.machineName + "-03-01";
            lorriFen_Object19.AddressOne = 2;
            lorriFen_Object19.PortOne = 1;
            lorriFen_Object19.AddressTwo = 2;
            lorriFen_Object19.PortTwo = 12;
            LORRIFEN_Object lorriFen_Object20 = new LORRIFEN_Object();
            lorriFen_Object20.PositionNo = this.machineName + "-03-02";
            lorriFen_Object20.AddressOne = 2;
            lorriFen_Object20.PortOne = 2;
            lorriFen_Object20.AddressTwo = 2;
            lorriFen_Object20.PortTwo = 12;
            LORRIFEN_Object lorriFen_Object21 = new LORRIFEN_Object();
            lorriFen_Object21.PositionNo = this.machineName + "-03-03";
            lorriFen_Object21.AddressOne = 2;
            lorriFen_Object21.PortOne = 3;
            lorriFen_Object21.AddressTwo = 2;
            lorriFen_Object21.PortTwo = 12;
            LORRIFEN_Object lorriFen_Object22 = new LORRIFEN_Object();
            lorriFen_Object22.PositionNo = this.machineName + "-03-04";
            lorriFen_Object22.AddressOne = 2;
            lorriFen_Object22.PortOne = 4;
            lorriFen_Object22.AddressTwo = 2;
            lorriFen_Object22.PortTwo = 12;
            LORRIFEN_Object lorriFen_Object23 = new LORRIFEN_Object();
            lorriFen_Object23.PositionNo = this.machineName + "-03-05";
            lorriFen_Object23.AddressOne = 2;
            lorriFen_Object23.PortOne = 5;
            lorriFen_Object23.AddressTwo = 2;
            lorriFen_Object23.PortTwo = 12;
            LORRIFEN_Object lorriFen_Object24 = new LORRIFEN_Object();
            lorriFen_Object24.PositionNo = this.machineName + "-03-06";
            lorriFen_Object24.AddressOne = 2;
            lorriFen_Object24.PortOne = 6;
            lorriFen_Object24.AddressTwo = 2;
            lorriFen_Object24.PortTwo = 12;
            LORRIFEN_Object lorriFen_Object25 = new LORRIFEN_Object();
            lorriFen_Object25.PositionNo = this.machineName + "-03-07";
            lorriFen_Object25.AddressOne = 2;
            lorriFen_Object25.PortOne = 7;
            lorriFen_Object25.AddressTwo = 2;
            lorriFen_Object25.PortTwo = 12;
            LORRIFEN_Object lorriFen_Object26 = new LORRIFEN_Object();
            lorriFen_Object26.PositionNo = this.machineName + "-03-08";
            lorriFen_Object26.AddressOne = 2;
            lorriFen_Object26.PortOne = 8;
            lorriFen_Object26.AddressTwo = 2;
            lorriFen_Object26.PortTwo = 12;
            LORRIFEN_Object lorriFen_Object27 = new LORRIFEN_Object();
            lorriFen_Object27.PositionNo = this.machineName + "-03-09";
            lorriFen_Object27.AddressOne = 2;
            lorriFen_Object27.PortOne = 9;
            lorriFen_Object27.AddressTwo = 2;
            lorriFen_Object27.PortTwo = 12;
            // Group 04 keeps AddressTwo 2 and moves PortTwo to 13 (4 + 9) for all nine slots.
            LORRIFEN_Object lorriFen_Object28 = new LORRIFEN_Object();
            lorriFen_Object28.PositionNo = this.machineName + "-04-01";
            lorriFen_Object28.AddressOne = 2;
            lorriFen_Object28.PortOne = 1;
            lorriFen_Object28.AddressTwo = 2;
            lorriFen_Object28.PortTwo = 13;
            LORRIFEN_Object lorriFen_Object29 = new LORRIFEN_Object();
            lorriFen_Object29.PositionNo = this.machineName + "-04-02";
            lorriFen_Object29.AddressOne = 2;
            lorriFen_Object29.PortOne = 2;
            lorriFen_Object29.AddressTwo = 2;
            lorriFen_Object29.PortTwo = 13;
            LORRIFEN_Object lorriFen_Object30 = new LORRIFEN_Object();
            lorriFen_Object30.PositionNo = this.machineName + "-04-03";
            lorriFen_Object30.AddressOne = 2;
            lorriFen_Object30.PortOne = 3;
            lorriFen_Object30.AddressTwo = 2;
            lorriFen_Object30.PortTwo = 13;
            LORRIFEN_Object lorriFen_Object31 = new LORRIFEN_Object();
            lorriFen_Object31.PositionNo = this.machineName + "-04-04";
            lorriFen_Object31.AddressOne = 2;
            lorriFen_Object31.PortOne = 4;
            lorriFen_Object31.AddressTwo = 2;
            lorriFen_Object31.PortTwo = 13;
            LORRIFEN_Object lorriFen_Object32 = new LORRIFEN_Object();
            lorriFen_Object32.PositionNo = this.machineName + "-04-05";
            lorriFen_Object32.AddressOne = 2;
            lorriFen_Object32.PortOne = 5;
            lorriFen_Object32.AddressTwo = 2;
            lorriFen_Object32.PortTwo = 13;
            LORRIFEN_Object lorriFen_Object33 = new LORRIFEN_Object();
            lorriFen_Object33.PositionNo = this.machineName + "-04-06";
            lorriFen_Object33.AddressOne = 2;
            lorriFen_Object33.PortOne = 6;
            lorriFen_Object33.AddressTwo = 2;
            lorriFen_Object33.PortTwo = 13;
            LORRIFEN_Object lorriFen_Object34 = new LORRIFEN_Object();
            lorriFen_Object34.PositionNo = this.machineName + "-04-07";
            lorriFen_Object34.AddressOne = 2;
            lorriFen_Object34.PortOne = 7;
            lorriFen_Object34.AddressTwo = 2;
            lorriFen_Object34.PortTwo = 13;
            LORRIFEN_Object lorriFen_Object35 = new LORRIFEN_Object();
            lorriFen_Object35.PositionNo = this.machineName + "-04-08";
            lorriFen_Object35.AddressOne = 2;
            lorriFen_Object35.PortOne = 8;
            lorriFen_Object35.AddressTwo = 2;
            lorriFen_Object35.PortTwo = 13;
            LORRIFEN_Object lorriFen_Object36 = new LORRIFEN_Object();
            lorriFen_Object36.PositionNo = this.machineName + "-04-09";
            lorriFen_Object36.AddressOne = 2;
            lorriFen_Object36.PortOne = 9;
            lorriFen_Object36.AddressTwo = 2;
            lorriFen_Object36.PortTwo = 13;
            // Group 05 uses PortTwo 14 (5 + 9), again with AddressTwo 2 and PortOne following the
            // slot.
            LORRIFEN_Object lorriFen_Object37 = new LORRIFEN_Object();
            lorriFen_Object37.PositionNo = this.machineName + "-05-01";
            lorriFen_Object37.AddressOne = 2;
            lorriFen_Object37.PortOne = 1;
            lorriFen_Object37.AddressTwo = 2;
            lorriFen_Object37.PortTwo = 14;
            LORRIFEN_Object lorriFen_Object38 = new LORRIFEN_Object();
            lorriFen_Object38.PositionNo = this.machineName + "-05-02";
            lorriFen_Object38.AddressOne = 2;
            lorriFen_Object38.PortOne = 2;
            lorriFen_Object38.AddressTwo = 2;
            lorriFen_Object38.PortTwo = 14;
            LORRIFEN_Object lorriFen_Object39 = new LORRIFEN_Object();
            lorriFen_Object39.PositionNo = this.machineName + "-05-03";
            lorriFen_Object39.AddressOne = 2;
            lorriFen_Object39.PortOne = 3;
            lorriFen_Object39.AddressTwo = 2;
            lorriFen_Object39.PortTwo = 14;
            LORRIFEN_Object lorriFen_Object40 = new LORRIFEN_Object();
            lorriFen_Object40.PositionNo = this.machineName + "-05-04";
            lorriFen_Object40.AddressOne = 2;
            lorriFen_Object40.PortOne = 4;
            lorriFen_Object40.AddressTwo = 2;
            lorriFen_Object40.PortTwo = 14;
            LORRIFEN_Object lorriFen_Object41 = new LORRIFEN_Object();
            lorriFen_Object41.PositionNo = this.machineName + "-05-05";
            lorriFen_Object41.AddressOne = 2;
            lorriFen_Object41.PortOne = 5;
            lorriFen_Object41.AddressTwo = 2;
            lorriFen_Object41.PortTwo = 14;
            LORRIFEN_Object lorriFen_Object42 = new LORRIFEN_Object();
            lorriFen_Object42.PositionNo = this.machineName + "-05-06";
            lorriFen_Object42.AddressOne = 2;
            lorriFen_Object42.PortOne = 6;
            lorriFen_Object42.AddressTwo = 2;
            lorriFen_Object42.PortTwo = 14;
            LORRIFEN_Object lorriFen_Object43 = new LORRIFEN_Object();
            lorriFen_Object43.PositionNo = this.machineName + "-05-07";
            lorriFen_Object43.AddressOne = 2;
            lorriFen_Object43.PortOne = 7;
            lorriFen_Object43.AddressTwo = 2;
            lorriFen_Object43.PortTwo = 14;
            LORRIFEN_Object lorriFen_Object44 = new LORRIFEN_Object();
            lorriFen_Object44.PositionNo = this.machineName + "-05-08";
            lorriFen_Object44.AddressOne = 2;
            lorriFen_Object44.PortOne = 8;
            lorriFen_Object44.AddressTwo = 2;
            lorriFen_Object44.PortTwo = 14;
            LORRIFEN_Object lorriFen_Object45 = new LORRIFEN_Object();
            lorriFen_Object45.PositionNo = this.machineName + "-05-09";
            lorriFen_Object45.AddressOne = 2;
            lorriFen_Object45.PortOne = 9;
            lorriFen_Object45.AddressTwo = 2;
            lorriFen_Object45.PortTwo = 14;
            // Group 06 is the last group where AddressTwo is 2 and the group + 9 rule gives
            // PortTwo.
            LORRIFEN_Object lorriFen_Object46 = new LORRIFEN_Object();
            lorriFen_Object46.PositionNo = this.machineName + "-06-01";
            lorriFen_Object46.AddressOne = 2;
            lorriFen_Object46.PortOne = 1;
            lorriFen_Object46.AddressTwo = 2;
            // 15 is the highest PortTwo value in the table.
            lorriFen_Object46.PortTwo = 15;
            LORRIFEN_Object lorriFen_Object47 = new LORRIFEN_Object();
            lorriFen_Object47.PositionNo = this.machineName + "-06-02";
            lorriFen_Object47.AddressOne = 2;
            lorriFen_Object47.PortOne = 2;
            lorriFen_Object47.AddressTwo = 2;
            lorriFen_Object47.PortTwo = 15;
            LORRIFEN_Object lorriFen_Object48 = new LORRIFEN_Object();
            lorriFen_Object48.PositionNo = this.machineName + "-06-03";
            lorriFen_Object48.AddressOne = 2;
            lorriFen_Object48.PortOne = 3;
            lorriFen_Object48.AddressTwo = 2;
            lorriFen_Object48.PortTwo = 15;
            LORRIFEN_Object lorriFen_Object49 = new LORRIFEN_Object();
            lorriFen_Object49.PositionNo = this.machineName + "-06-04";
            lorriFen_Object49.AddressOne = 2;
            lorriFen_Object49.PortOne = 4;
            lorriFen_Object49.AddressTwo = 2;
            lorriFen_Object49.PortTwo = 15;
            LORRIFEN_Object lorriFen_Object50 = new LORRIFEN_Object();
            lorriFen_Object50.PositionNo = this.machineName + "-06-05";
            lorriFen_Object50.AddressOne = 2;
            lorriFen_Object50.PortOne = 5;
            lorriFen_Object50.AddressTwo = 2;
            lorriFen_Object50.PortTwo = 15;
            LORRIFEN_Object lorriFen_Object51 = new LORRIFEN_Object();
            lorriFen_Object51.PositionNo = this.machineName + "-06-06";
            lorriFen_Object51.AddressOne = 2;
            lorriFen_Object51.PortOne = 6;
            lorriFen_Object51.AddressTwo = 2;
            lorriFen_Object51.PortTwo = 15;
            LORRIFEN_Object lorriFen_Object52 = new LORRIFEN_Object();
            lorriFen_Object52.PositionNo = this.machineName + "-06-07";
            lorriFen_Object52.AddressOne = 2;
            lorriFen_Object52.PortOne = 7;
            lorriFen_Object52.AddressTwo = 2;
            lorriFen_Object52.PortTwo = 15;
            LORRIFEN_Object lorriFen_Object53 = new LORRIFEN_Object();
            lorriFen_Object53.PositionNo = this.machineName + "-06-08";
            lorriFen_Object53.AddressOne = 2;
            lorriFen_Object53.PortOne = 8;
            lorriFen_Object53.AddressTwo = 2;
            lorriFen_Object53.PortTwo = 15;
            LORRIFEN_Object lorriFen_Object54 = new LORRIFEN_Object();
            lorriFen_Object54.PositionNo = this.machineName + "-06-09";
            lorriFen_Object54.AddressOne = 2;
            lorriFen_Object54.PortOne = 9;
            lorriFen_Object54.AddressTwo = 2;
            lorriFen_Object54.PortTwo = 15;
            // Group 07 leaves the earlier pattern. AddressTwo becomes 3 and PortTwo drops to 1, so
            // group + 9 (which would give 16) no longer matches. Any formula that derives PortTwo
            // from the group number has to treat groups 07 and 08 separately.
            LORRIFEN_Object lorriFen_Object55 = new LORRIFEN_Object();
            lorriFen_Object55.PositionNo = this.machineName + "-07-01";
            lorriFen_Object55.AddressOne = 2;
            lorriFen_Object55.PortOne = 1;
            // AddressTwo is 3 only in groups 07 and 08. Every other entry uses 2.
            lorriFen_Object55.AddressTwo = 3;
            lorriFen_Object55.PortTwo = 1;
            LORRIFEN_Object lorriFen_Object56 = new LORRIFEN_Object();
            lorriFen_Object56.PositionNo = this.machineName + "-07-02";
            lorriFen_Object56.AddressOne = 2;
            lorriFen_Object56.PortOne = 2;
            lorriFen_Object56.AddressTwo = 3;
            lorriFen_Object56.PortTwo = 1;
            LORRIFEN_Object lorriFen_Object57 = new LORRIFEN_Object();
            lorriFen_Object57.PositionNo = this.machineName + "-07-03";
            lorriFen_Object57.AddressOne = 2;
            lorriFen_Object57.PortOne = 3;
            lorriFen_Object57.AddressTwo = 3;
            lorriFen_Object57.PortTwo = 1;
            LORRIFEN_Object lorriFen_Object58 = new LORRIFEN_Object();
            lorriFen_Object58.PositionNo = this.machineName + "-07-04";
            lorriFen_Object58.AddressOne = 2;
            lorriFen_Object58.PortOne = 4;
            lorriFen_Object58.AddressTwo = 3;
            lorriFen_Object58.PortTwo = 1;
            LORRIFEN_Object lorriFen_Object59 = new LORRIFEN_Object();
            lorriFen_Object59.PositionNo = this.machineName + "-07-05";
            lorriFen_Object59.AddressOne = 2;
            lorriFen_Object59.PortOne = 5;
            lorriFen_Object59.AddressTwo = 3;
            lorriFen_Object59.PortTwo = 1;
            LORRIFEN_Object lorriFen_Object60 = new LORRIFEN_Object();
            lorriFen_Object60.PositionNo = this.machineName + "-07-06";
            lorriFen_Object60.AddressOne = 2;
            lorriFen_Object60.PortOne = 6;
            lorriFen_Object60.AddressTwo = 3;
            lorriFen_Object60.PortTwo = 1;
            LORRIFEN_Object lorriFen_Object61 = new LORRIFEN_Object();
            lorriFen_Object61.PositionNo = this.machineName + "-07-07";
            lorriFen_Object61.AddressOne = 2;
            lorriFen_Object61.PortOne = 7;
            lorriFen_Object61.AddressTwo = 3;
            lorriFen_Object61.PortTwo = 1;
            LORRIFEN_Object lorriFen_Object62 = new LORRIFEN_Object();
            lorriFen_Object62.PositionNo = this.machineName + "-07-08";
            lorriFen_Object62.AddressOne = 2;
            lorriFen_Object62.PortOne = 8;
            lorriFen_Object62.AddressTwo = 3;
            lorriFen_Object62.PortTwo = 1;
            LORRIFEN_Object lorriFen_Object63 = new LORRIFEN_Object();
            lorriFen_Object63.PositionNo = this.machineName + "-07-09";
            lorriFen_Object63.AddressOne = 2;
            lorriFen_Object63.PortOne = 9;
            lorriFen_Object63.AddressTwo = 3;
            lorriFen_Object63.PortTwo = 1;
            // Group 08 repeats group 07's numbers exactly. Entry -08-n has the same four values as
            // -07-n; for example, -07-01 and -08-01 are both (2, 1, 3, 1). Only the label
            // separates them, so a lookup by the four numbers alone matches two entries.
            LORRIFEN_Object lorriFen_Object64 = new LORRIFEN_Object();
            lorriFen_Object64.PositionNo = this.machineName + "-08-01";
            lorriFen_Object64.AddressOne = 2;
            lorriFen_Object64.PortOne = 1;
            lorriFen_Object64.AddressTwo = 3;
            lorriFen_Object64.PortTwo = 1;
            LORRIFEN_Object lorriFen_Object65 = new LORRIFEN_Object();
            lorriFen_Object65.PositionNo = this.machineName + "-08-02";
            lorriFen_Object65.AddressOne = 2;
            lorriFen_Object65.PortOne = 2;
            lorriFen_Object65.AddressTwo = 3;
            lorriFen_Object65.PortTwo = 1;
            LORRIFEN_Object lorriFen_Object66 = new LORRIFEN_Object();
            lorriFen_Object66.PositionNo = this.machineName + "-08-03";
            lorriFen_Object66.AddressOne = 2;
            lorriFen_Object66.PortOne = 3;
            lorriFen_Object66.AddressTwo = 3;
            lorriFen_Object66.PortTwo = 1;
            LORRIFEN_Object lorriFen_Object67 = new LORRIFEN_Object();
            lorriFen_Object67.PositionNo = this.machineName + "-08-04";
            lorriFen_Object67.AddressOne = 2;
            lorriFen_Object67.PortOne = 4;
            lorriFen_Object67.AddressTwo = 3;
            lorriFen_Object67.PortTwo = 1;
            LORRIFEN_Object lorriFen_Object68 = new LORRIFEN_Object();
            lorriFen_Object68.PositionNo = this.machineName + "-08-05";
            lorriFen_Object68.AddressOne = 2;
            lorriFen_Object68.PortOne = 5;
            lorriFen_Object68.AddressTwo = 3;
            lorriFen_Object68.PortTwo = 1;
            LORRIFEN_Object lorriFen_Object69 = new LORRIFEN_Object();
            lorriFen_Object69.PositionNo = this.machineName + "-08-06";
            lorriFen_Object69.AddressOne = 2;
            lorriFen_Object69.PortOne = 6;
            lorriFen_Object69.AddressTwo = 3;
            lorriFen_Object69.PortTwo = 1;
            LORRIFEN_Object lorriFen_Object70 = new LORRIFEN_Object();
            lorriFen_Object70.PositionNo = this.machineName + "-08-07";
            lorriFen_Object70.AddressOne = 2;
            lorriFen_Object70.PortOne = 7;
            lorriFen_Object70.AddressTwo = 3;
            lorriFen_Object70.PortTwo = 1;
            LORRIFEN_Object lorriFen_Object71 = new LORRIFEN_Object();
            lorriFen_Object71.PositionNo = this.machineName + "-08-08";
            lorriFen_Object71.AddressOne = 2;
            lorriFen_Object71.PortOne = 8;
            lorriFen_Object71.AddressTwo = 3;
            lorriFen_Object71.PortTwo = 1;
            // This is -08-09, the 72nd and last entry: 8 groups of 9 slots.
            LORRIFEN_Object lorriFen_Object72 = new LORRIFEN_Object();
            lorriFen_Object72.PositionNo = this.machineName + "-08-09";
            lorriFen_Object72.AddressOne = 2;
            lorriFen_Object72.PortOne = 9;
            lorriFen_Object72.AddressTwo = 3;
            lorriFen_Object72.PortTwo = 1;
            // The initializer lists the variables in declaration order, so index i in the result
            // holds lorriFen_Object(i+1), and label order matches list order. A block added above
            // but not added to this list is built and never returned.
            return new List<LORRIFEN_Object>()
            {
                lorriFen_Object1,
                lorriFen_Object2,
                lorriFen_Object3,
                lorriFen_Object4,
                lorriFen_Object5,
                lorriFen_Object6,
                lorriFen_Object7,
                lorriFen_Object8,
                lorriFen_Object9,
                lorriFen_Object10,
                lorriFen_Object11,
                lorriFen_Object12,
                lorriFen_Object13,
                lorriFen_Object14,
                lorriFen_Object15,
                lorriFen_Object16,
                lorriFen_Object17,
                lorriFen_Object18,
                lorriFen_Object19,
                lorriFen_Object20,
                lorriFen_Object21,
                lorriFen_Object22,
                lorriFen_Object23,
                lorriFen_Object24,
                lorriFen_Object25,
                lorriFen_Object26,
                lorriFen_Object27,
                lorriFen_Object28,
                lorriFen_Object29,
                lorriFen_Object30,
                lorriFen_Object31,
                lorriFen_Object32,
                lorriFen_Object33,
                lorriFen_Object34,
                lorriFen_Object35,
                lorriFen_Object36,
                lorriFen_Object37,
                lorriFen_Object38,
                lorriFen_Object39,
                lorriFen_Object40,
                lorriFen_Object41,
                lorriFen_Object42,
                lorriFen_Object43,
                lorriFen_Object44,
                lorriFen_Object45,
                lorriFen_Object46,
                lorriFen_Object47,
                lorriFen_Object48,
                lorriFen_Object49,
                lorriFen_Object50,
                lorriFen_Object51,
                lorriFen_Object52,
                lorriFen_Object53,
                lorriFen_Object54,
                lorriFen_Object55,
                lorriFen_Object56,
                lorriFen_Object57,
                lorriFen_Object58,
                lorriFen_Object59,
                lorriFen_Object60,
                lorriFen_Object61,
                lorriFen_Object62,
                lorriFen_Object63,
                lorriFen_Object64,
                lorriFen_Object65,
                lorriFen_Object66,
                lorriFen_Object67,
                lorriFen_Object68,
                lorriFen_Object69,
                lorriFen_Object70,
                lorriFen_Object71,
                lorriFen_Object72
            };
        }
    }
}
