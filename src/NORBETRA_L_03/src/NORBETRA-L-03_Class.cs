/*
 * Builds the fixed table that maps each position code of one machine to two address/port pairs.
 * NORBETRA_L_03_Class keeps the machine name given to its constructor and, on each call to
 * allPositionInformation, creates forty new NORBETRA_L_03_Object records whose codes are that name
 * plus a row-column suffix. The records are plain property holders: the controller in
 * NORBETRA_L_03.cs finds an entry by PositionNo and puts PortOne and PortTwo into the last byte of
 * its two motion frames. Nothing is cached, so every call returns a fresh list with fresh objects.
 */
using System.Collections.Generic;

namespace NORBETRA_L_03
{
    /// <summary>
    /// Holds only the machine name; the table itself is rebuilt from literals on every call, so
    /// separate calls, and lists handed to different callers, share no objects.
    /// </summary>
    class NORBETRA_L_03_Class
    {
        /// <summary>
        /// Prefix for every PositionNo. It starts empty and the constructor overwrites it. String
        /// concatenation treats a null argument as an empty prefix, giving codes such as "-01-01".
        /// </summary>
        private string machineName = string.Empty;
        /// <summary>
        /// Takes the machine name as is, without trimming or checks, so lookups by PositionNo must
        /// use exactly the same spelling and case.
        /// </summary>
        public NORBETRA_L_03_Class(string MachineName)
        {
            machineName = MachineName;
        }
        /// <summary>
        /// Produces forty entries laid out as four rows of ten. The suffix is -RR-CC, with RR from
        /// 01 to 04 and CC from 01 to 10. PortOne equals the column number, PortTwo equals 10 plus
        /// the row number, and both addresses are 2. Entries are added in row-major order, so index
        /// i (0 to 39) holds row i/10+1 and column i%10+1.
        /// </summary>
        public List<NORBETRA_L_03_Object> allPositionInformation()
        {
            // Worked example for machine name M: this first entry is M-01-01 with PortOne 1 and
            // PortTwo 11, which PositionAction turns into two frames ending in bytes 1 and 11.
            NORBETRA_L_03_Object myObject1 = new NORBETRA_L_03_Object();
            // Suffix digits are zero-padded to two places, so row 1 column 1 is -01-01, not -1-1;
            // a lookup that drops the padding finds no entry.
            myObject1.PositionNo = machineName + "-01-01";
            // AddressOne and AddressTwo are 2 in all forty entries; only the ports change from one
            // position to the next.
            myObject1.AddressOne = 2;
            // Ports are stored as int, but PositionAction passes them through byte.Parse, so any
            // value placed here must stay within 0 to 255 or that call throws.
            myObject1.PortOne = 1;
            myObject1.AddressTwo = 2;
            // PortTwo is shared by the whole row: it is 11 for every row 01 entry, so it selects
            // the row while PortOne selects the column.
            myObject1.PortTwo = 11;

            NORBETRA_L_03_Object myObject2 = new NORBETRA_L_03_Object();
            myObject2.PositionNo = machineName + "-01-02";
            myObject2.AddressOne = 2;
            myObject2.PortOne = 2;
            myObject2.AddressTwo = 2;
            myObject2.PortTwo = 11;

            NORBETRA_L_03_Object myObject3 = new NORBETRA_L_03_Object();
            myObject3.PositionNo = machineName + "-01-03";
            myObject3.AddressOne = 2;
            myObject3.PortOne = 3;
            myObject3.AddressTwo = 2;
            myObject3.PortTwo = 11;

            NORBETRA_L_03_Object myObject4 = new NORBETRA_L_03_Object();
            myObject4.PositionNo = machineName + "-01-04";
            myObject4.AddressOne = 2;
            myObject4.PortOne = 4;
            myObject4.AddressTwo = 2;
            myObject4.PortTwo = 11;

            NORBETRA_L_03_Object myObject5 = new NORBETRA_L_03_Object();
            myObject5.PositionNo = machineName + "-01-05";
            myObject5.AddressOne = 2;
            myObject5.PortOne = 5;
            myObject5.AddressTwo = 2;
            myObject5.PortTwo = 11;

            NORBETRA_L_03_Object myObject6 = new NORBETRA_L_03_Object();
            myObject6.PositionNo = machineName + "-01-06";
            myObject6.AddressOne = 2;
            myObject6.PortOne = 6;
            myObject6.AddressTwo = 2;
            myObject6.PortTwo = 11;

            NORBETRA_L_03_Object myObject7 = new NORBETRA_L_03_Object();
            myObject7.PositionNo = machineName + "-01-07";
            myObject7.AddressOne = 2;
            myObject7.PortOne = 7;
            myObject7.AddressTwo = 2;
            myObject7.PortTwo = 11;

            NORBETRA_L_03_Object myObject8 = new NORBETRA_L_03_Object();
            myObject8.PositionNo = machineName + "-01-08";
            myObject8.AddressOne = 2;
            myObject8.PortOne = 8;
            myObject8.AddressTwo = 2;
            myObject8.PortTwo = 11;

            NORBETRA_L_03_Object myObject9 = new NORBETRA_L_03_Object();
            myObject9.PositionNo = machineName + "-01-09";
            myObject9.AddressOne = 2;
            myObject9.PortOne = 9;
            myObject9.AddressTwo = 2;
            myObject9.PortTwo = 11;

            // Last column of row 01. Each row has ten columns, so the next entry restarts PortOne
            // at 1.
            NORBETRA_L_03_Object myObject10 = new NORBETRA_L_03_Object();
            myObject10.PositionNo = machineName + "-01-10";
            myObject10.AddressOne = 2;
            myObject10.PortOne = 10;
            myObject10.AddressTwo = 2;
            myObject10.PortTwo = 11;

            // Row 02 begins: PortOne goes back to 1 and PortTwo steps from 11 to 12.
            NORBETRA_L_03_Object myObject11 = new NORBETRA_L_03_Object();
            myObject11.PositionNo = machineName + "-02-01";
            myObject11.AddressOne = 2;
            myObject11.PortOne = 1;
            myObject11.AddressTwo = 2;
            myObject11.PortTwo = 12;

            NORBETRA_L_03_Object myObject12 = new NORBETRA_L_03_Object();
            myObject12.PositionNo = machineName + "-02-02";
            myObject12.AddressOne = 2;
            myObject12.PortOne = 2;
            myObject12.AddressTwo = 2;
            myObject12.PortTwo = 12;

            NORBETRA_L_03_Object myObject13 = new NORBETRA_L_03_Object();
            myObject13.PositionNo = machineName + "-02-03";
            myObject13.AddressOne = 2;
            myObject13.PortOne = 3;
            myObject13.AddressTwo = 2;
            myObject13.PortTwo = 12;

            NORBETRA_L_03_Object myObject14 = new NORBETRA_L_03_Object();
            myObject14.PositionNo = machineName + "-02-04";
            myObject14.AddressOne = 2;
            myObject14.PortOne = 4;
            myObject14.AddressTwo = 2;
            myObject14.PortTwo = 12;

            NORBETRA_L_03_Object myObject15 = new NORBETRA_L_03_Object();
            myObject15.PositionNo = machineName + "-02-05";
            myObject15.AddressOne = 2;
            myObject15.PortOne = 5;
            myObject15.AddressTwo = 2;
            myObject15.PortTwo = 12;

            NORBETRA_L_03_Object myObject16 = new NORBETRA_L_03_Object();
            myObject16.PositionNo = machineName + "-02-06";
            myObject16.AddressOne = 2;
            myObject16.PortOne = 6;
            myObject16.AddressTwo = 2;
            myObject16.PortTwo = 12;

            NORBETRA_L_03_Object myObject17 = new NORBETRA_L_03_Object();
            myObject17.PositionNo = machineName + "-02-07";
            myObject17.AddressOne = 2;
            myObject17.PortOne = 7;
            myObject17.AddressTwo = 2;
            myObject17.PortTwo = 12;

            NORBETRA_L_03_Object myObject18 = new NORBETRA_L_03_Object();
            myObject18.PositionNo = machineName + "-02-08";
            myObject18.AddressOne = 2;
            myObject18.PortOne = 8;
            myObject18.AddressTwo = 2;
            myObject18.PortTwo = 12;

            NORBETRA_L_03_Object myObject19 = new NORBETRA_L_03_Object();
            myObject19.PositionNo = machineName + "-02-09";
            myObject19.AddressOne = 2;
            myObject19.PortOne = 9;
            myObject19.AddressTwo = 2;
            myObject19.PortTwo = 12;

            NORBETRA_L_03_Object myObject20 = new NORBETRA_L_03_Object();
            myObject20.PositionNo = machineName + "-02-10";
            myObject20.AddressOne = 2;
            myObject20.PortOne = 10;
            myObject20.AddressTwo = 2;
            myObject20.PortTwo = 12;

            // Row 03: PortTwo becomes 13 for entries 21 through 30.
            NORBETRA_L_03_Object myObject21 = new NORBETRA_L_03_Object();
            myObject21.PositionNo = machineName + "-03-01";
            myObject21.AddressOne = 2;
            myObject21.PortOne = 1;
            myObject21.AddressTwo = 2;
            myObject21.PortTwo = 13;

            NORBETRA_L_03_Object myObject22 = new NORBETRA_L_03_Object();
            myObject22.PositionNo = machineName + "-03-02";
            myObject22.AddressOne = 2;
            myObject22.PortOne = 2;
            myObject22.AddressTwo = 2;
            myObject22.PortTwo = 13;

            NORBETRA_L_03_Object myObject23 = new NORBETRA_L_03_Object();
            myObject23.PositionNo = machineName + "-03-03";
            myObject23.AddressOne = 2;
            myObject23.PortOne = 3;
            myObject23.AddressTwo = 2;
            myObject23.PortTwo = 13;

            NORBETRA_L_03_Object myObject24 = new NORBETRA_L_03_Object();
            myObject24.PositionNo = machineName + "-03-04";
            myObject24.AddressOne = 2;
            myObject24.PortOne = 4;
            myObject24.AddressTwo = 2;
            myObject24.PortTwo = 13;

            NORBETRA_L_03_Object myObject25 = new NORBETRA_L_03_Object();
            myObject25.PositionNo = machineName + "-03-05";
            myObject25.AddressOne = 2;
            myObject25.PortOne = 5;
            myObject25.AddressTwo = 2;
            myObject25.PortTwo = 13;

            NORBETRA_L_03_Object myObject26 = new NORBETRA_L_03_Object();
            myObject26.PositionNo = machineName + "-03-06";
            myObject26.AddressOne = 2;
            myObject26.PortOne = 6;
            myObject26.AddressTwo = 2;
            myObject26.PortTwo = 13;

            NORBETRA_L_03_Object myObject27 = new NORBETRA_L_03_Object();
            myObject27.PositionNo = machineName + "-03-07";
            myObject27.AddressOne = 2;
            myObject27.PortOne = 7;
            myObject27.AddressTwo = 2;
            myObject27.PortTwo = 13;

            NORBETRA_L_03_Object myObject28 = new NORBETRA_L_03_Object();
            myObject28.PositionNo = machineName + "-03-08";
            myObject28.AddressOne = 2;
            myObject28.PortOne = 8;
            myObject28.AddressTwo = 2;
            myObject28.PortTwo = 13;

            NORBETRA_L_03_Object myObject29 = new NORBETRA_L_03_Object();
            myObject29.PositionNo = machineName + "-03-09";
            myObject29.AddressOne = 2;
            myObject29.PortOne = 9;
            myObject29.AddressTwo = 2;
            myObject29.PortTwo = 13;

            NORBETRA_L_03_Object myObject30 = new NORBETRA_L_03_Object();
            myObject30.PositionNo = machineName + "-03-10";
            myObject30.AddressOne = 2;
            myObject30.PortOne = 10;
            myObject30.AddressTwo = 2;
            myObject30.PortTwo = 13;

            // Row 04: PortTwo becomes 14 for the final ten entries.
            NORBETRA_L_03_Object myObject31 = new NORBETRA_L_03_Object();
            myObject31.PositionNo = machineName + "-04-01";
            myObject31.AddressOne = 2;
            myObject31.PortOne = 1;
            myObject31.AddressTwo = 2;
            myObject31.PortTwo = 14;

            NORBETRA_L_03_Object myObject32 = new NORBETRA_L_03_Object();
            myObject32.PositionNo = machineName + "-04-02";
            myObject32.AddressOne = 2;
            myObject32.PortOne = 2;
            myObject32.AddressTwo = 2;
            myObject32.PortTwo = 14;

            NORBETRA_L_03_Object myObject33 = new NORBETRA_L_03_Object();
            myObject33.PositionNo = machineName + "-04-03";
            myObject33.AddressOne = 2;
            myObject33.PortOne = 3;
            myObject33.AddressTwo = 2;
            myObject33.PortTwo = 14;

            NORBETRA_L_03_Object myObject34 = new NORBETRA_L_03_Object();
            myObject34.PositionNo = machineName + "-04-04";
            myObject34.AddressOne = 2;
            myObject34.PortOne = 4;
            myObject34.AddressTwo = 2;
            myObject34.PortTwo = 14;

            NORBETRA_L_03_Object myObject35 = new NORBETRA_L_03_Object();
            myObject35.PositionNo = machineName + "-04-05";
            myObject35.AddressOne = 2;
            myObject35.PortOne = 5;
            myObject35.AddressTwo = 2;
            myObject35.PortTwo = 14;

            NORBETRA_L_03_Object myObject36 = new NORBETRA_L_03_Object();
            myObject36.PositionNo = machineName + "-04-06";
            myObject36.AddressOne = 2;
            myObject36.PortOne = 6;
            myObject36.AddressTwo = 2;
            myObject36.PortTwo = 14;

            NORBETRA_L_03_Object myObject37 = new NORBETRA_L_03_Object();
            myObject37.PositionNo = machineName + "-04-07";
            myObject37.AddressOne = 2;
            myObject37.PortOne = 7;
            myObject37.AddressTwo = 2;
            myObject37.PortTwo = 14;

            NORBETRA_L_03_Object myObject38 = new NORBETRA_L_03_Object();
            myObject38.PositionNo = machineName + "-04-08";
            myObject38.AddressOne = 2;
            myObject38.PortOne = 8;
            myObject38.AddressTwo = 2;
            myObject38.PortTwo = 14;

            NORBETRA_L_03_Object myObject39 = new NORBETRA_L_03_Object();
            myObject39.PositionNo = machineName + "-04-09";
            myObject39.AddressOne = 2;
            myObject39.PortOne = 9;
            myObject39.AddressTwo = 2;
            myObject39.PortTwo = 14;

            // Last entry, M-04-10, holds the highest values in the table: PortOne 10 and PortTwo
            // 14.
            NORBETRA_L_03_Object myObject40 = new NORBETRA_L_03_Object();
            myObject40.PositionNo = machineName + "-04-10";
            myObject40.AddressOne = 2;
            myObject40.PortOne = 10;
            myObject40.AddressTwo = 2;
            myObject40.PortTwo = 14;


            // This is the order PositionAction searches in. Codes here are unique, so order does
            // not change which entry a lookup finds, but a duplicated code would resolve to the
            // earlier entry.
            List<NORBETRA_L_03_Object> allList = new List<NORBETRA_L_03_Object>();
            // Every local must appear in this initializer; an entry built above but left out here
            // is never returned.
            allList.AddRange(new List<NORBETRA_L_03_Object> { 
              myObject1,
              myObject2,
              myObject3,
              myObject4,
              myObject5,
              myObject6,
              myObject7,
              myObject8,
              myObject9,
              myObject10,
              myObject11,
              myObject12,
              myObject13,
              myObject14,
              myObject15,
              myObject16,
              myObject17,
              myObject18,
              myObject19,
              myObject20,
              myObject21,
              myObject22,
              myObject23,
              myObject24,
              myObject25,
              myObject26,
              myObject27,
              myObject28,
              myObject29,
              myObject30,
              myObject31,
              myObject32,
              myObject33,
              myObject34,
              myObject35,
              myObject36,
              myObject37,
              myObject38,
              myObject39,
              myObject40,
                  });

            // NORBETRA_L_03 fetches this list once in its constructor. Edits to the table therefore
            // reach only instances created afterwards.
            return allList;
        }
    }

    /// <summary>
    /// Plain mutable record for one position. Instances are held by reference in the returned list,
    /// so changing a property through any reference changes that list's entry.
    /// </summary>
    class NORBETRA_L_03_Object
    {
        /// <summary>
        /// Backing fields start at their defaults: null for positionNo and 0 for the ints. Those
        /// zeros are what PositionAction sends when no code matches.
        /// </summary>
        private string positionNo;
        private int addressOne;
        private int portOne;
        private int addressTwo;
        private int portTwo;

        /// <summary>
        /// Matched with == against the requested code, which for C# strings is an ordinal,
        /// case-sensitive comparison.
        /// </summary>
        public string PositionNo
        {
            get { return positionNo; }
            set { positionNo = value; }
        }

        public int AddressOne
        {
            get { return addressOne; }
            set { addressOne = value; }
        }

        /// <summary>
        /// Column selector; PositionAction writes it into byte 6 of the first motion frame.
        /// </summary>
        public int PortOne
        {
            get { return portOne; }
            set { portOne = value; }
        }

        public int AddressTwo
        {
            get { return addressTwo; }
            set { addressTwo = value; }
        }

        /// <summary>
        /// Row selector; PositionAction writes it into byte 6 of the second motion frame.
        /// </summary>
        public int PortTwo
        {
            get { return portTwo; }
            set { portTwo = value; }
        }
    }
}
