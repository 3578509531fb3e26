/*
 * Builds a fixed table of 99 addressable positions for one machine and finds entries in it by
 * name. NORBETRA_L_05_02_Class keeps only the machine name passed to its constructor. On every
 * call, allPositionInformation builds 99 new NORBETRA_L_05_02_Object entries whose PositionNo is
 * that name plus a two-digit suffix from "-01" to "-99". getPositionObject builds the same table
 * and returns the one entry whose PositionNo matches exactly, or null. The first 50 entries carry
 * Address 1 with DevicePort 1 to 50 and the last 49 carry Address 2 with DevicePort 1 to 49, each
 * with its own seven-byte SendOpenByte array.
 */
using System.Collections.Generic;
using System.Linq;

namespace NORBETRA_L_05
{
    /// <summary>
    /// Keeps no table between calls: each lookup rebuilds every entry from the literals below, so
    /// rows can be edited without any cache to clear, and the two public methods can be called in
    /// any order.
    /// </summary>
    class NORBETRA_L_05_02_Class
    {
        /// <summary>
        /// Prefix for every PositionNo in the table; it is the only state the class holds.
        /// </summary>
        private string machineName = string.Empty;

        /// <summary>
        /// Stores the name as given, without checks. With "M1" the positions become "M1-01" to
        /// "M1-99". With null, C# string concatenation treats null as empty, so they become "-01"
        /// to "-99" and no exception is thrown.
        /// </summary>
        public NORBETRA_L_05_02_Class(string MachineName)
        {
            // Written only here, so an instance always produces names for the same machine for its
            // whole life.
            machineName = MachineName;
        }

        /// <summary>
        /// 依據傳入需求,回傳該位置相關資訊(若沒有該需求的位置資訊,則回傳為NULL)
        /// </summary>
        /// <param name="PositionNo">位置編號(ex: FMD-L-02-03)</param>
        /// <returns>PositionNo位置的相關資訊</returns>
        public NORBETRA_L_05_02_Object getPositionObject(string PositionNo)
        {
            // Each lookup builds all 99 objects and arrays afresh, so repeated lookups each pay
            // for the whole table. The object returned is never shared with another call, so a
            // caller may change it without affecting later lookups.
            List<NORBETRA_L_05_02_Object> allPosiList = allPositionInformation();
            // String == is an ordinal, case-sensitive comparison and needs the exact two-digit
            // suffix. For machine name "M1", "M1-05" finds DevicePort 5 on Address 1, while
            // "M1-5", "m1-05" or "M1-05 " find nothing. The query is deferred and only runs when
            // FirstOrDefault enumerates it.
            var result = from temp in allPosiList
                         where temp.PositionNo == PositionNo
                         select temp;

            // The 99 suffixes are distinct, so at most one entry can match, and FirstOrDefault
            // stops scanning at it. With no match it returns null, and callers must check for that
            // before reading Address, DevicePort or SendOpenByte. This includes a null argument,
            // because every PositionNo in the table is a non-null string.
            return result.FirstOrDefault();
        }

        /// <summary>
        /// 依據傳入機台編號,把機台所有位置資訊串回
        /// </summary>
        /// <returns>機台所有位置資訊</returns>
        public List<NORBETRA_L_05_02_Object> allPositionInformation()
        {
            // Every row follows one layout for its seven bytes. Bytes 0 and 1 are 0xAA and 0x55 in
            // all 99 entries, byte 2 equals Address, and byte 3 is 0x01. For DevicePort 1 to 24,
            // bytes 4 to 6 hold a single set bit at position DevicePort − 1, counted from the low
            // bit of byte 4. Here DevicePort 1 sets bit 0 of byte 4, giving 0x01, 0x00, 0x00.
            // Changing DevicePort or Address on a row without changing its bytes breaks this
            // match.
            NORBETRA_L_05_02_Object obj非研磨液供應氣壓閥 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-01",
                Address = 1,
                DevicePort = 1,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0x01, 0x00, 0x00 },
            };
            // DevicePort 2 sets bit 1 of byte 4, giving 0x02; each following port doubles the
            // value in byte 4 up to port 8.
            NORBETRA_L_05_02_Object obj潔淨氣體氣壓閥VR03_AIR = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-02",
                Address = 1,
                DevicePort = 2,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0x02, 0x00, 0x00 },
            };
            NORBETRA_L_05_02_Object obj抹布氣壓閥AIR_OZ_Y = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-03",
                Address = 1,
                DevicePort = 3,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0x04, 0x00, 0x00 },
            };
            NORBETRA_L_05_02_Object obj吹乾噴嘴氣壓閥AIR_OY_Y = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-04",
                Address = 1,
                DevicePort = 4,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0x08, 0x00, 0x00 },
            };
            NORBETRA_L_05_02_Object obj超音波噴嘴升降氣壓閥AIR_OX_Y = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-05",
                Address = 1,
                DevicePort = 5,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0x10, 0x00, 0x00 },
            };
            NORBETRA_L_05_02_Object obj超音波噴嘴取放氣壓閥FREE = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-06",
                Address = 1,
                DevicePort = 6,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0x20, 0x00, 0x00 },
            };
            NORBETRA_L_05_02_Object obj蒸餾水氣壓閥WATER7 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-07",
                Address = 1,
                DevicePort = 7,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0x40, 0x00, 0x00 },
            };
            // DevicePort 8 sets bit 7, the top bit of byte 4 (0x80). The next row is where the set
            // bit moves into byte 5.
            NORBETRA_L_05_02_Object obj大蓋升降氣壓閥HEAD_Z_C = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-08",
                Address = 1,
                DevicePort = 8,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0x80, 0x00, 0x00 },
            };
            // DevicePort 9 is bit 8, which is bit 0 of byte 5, so bytes 4 to 6 read 0x00, 0x01,
            // 0x00. In the same way DevicePort 11 is bit 10, which is bit 2 of byte 5, giving 0x04
            // there.
            NORBETRA_L_05_02_Object obj空124 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-09",
                Address = 1,
                DevicePort = 9,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0x00, 0x01, 0x00 },
            };
            NORBETRA_L_05_02_Object obj空125 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-10",
                Address = 1,
                DevicePort = 10,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0x00, 0x02, 0x00 },
            };
            NORBETRA_L_05_02_Object obj空126 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-11",
                Address = 1,
                DevicePort = 11,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0x00, 0x04, 0x00 },
            };
            NORBETRA_L_05_02_Object obj空127 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-12",
                Address = 1,
                DevicePort = 12,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0x00, 0x08, 0x00 },
            };
            NORBETRA_L_05_02_Object obj空128 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-13",
                Address = 1,
                DevicePort = 13,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0x00, 0x10, 0x00 },
            };
            NORBETRA_L_05_02_Object obj空129 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-14",
                Address = 1,
                DevicePort = 14,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0x00, 0x20, 0x00 },
            };
            NORBETRA_L_05_02_Object obj空130 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-15",
                Address = 1,
                DevicePort = 15,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0x00, 0x40, 0x00 },
            };
            // DevicePort 16 is bit 15, the top bit of byte 5 (0x80), so byte 4 and byte 6 stay
            // 0x00.
            NORBETRA_L_05_02_Object obj空131 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-16",
                Address = 1,
                DevicePort = 16,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0x00, 0x80, 0x00 },
            };
            // DevicePort 17 moves the bit into byte 6 (bit 16 overall). The run ends at DevicePort
            // 24 with 0x80 in byte 6, the last port this single-bit layout reaches in three bytes.
            NORBETRA_L_05_02_Object obj空132 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-17",
                Address = 1,
                DevicePort = 17,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0x00, 0x00, 0x01 },
            };
            NORBETRA_L_05_02_Object obj空133 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-18",
                Address = 1,
                DevicePort = 18,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0x00, 0x00, 0x02 },
            };
            NORBETRA_L_05_02_Object obj空134 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-19",
                Address = 1,
                DevicePort = 19,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0x00, 0x00, 0x04 },
            };
            NORBETRA_L_05_02_Object obj空135 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-20",
                Address = 1,
                DevicePort = 20,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0x00, 0x00, 0x08 },
            };
            NORBETRA_L_05_02_Object obj空136 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-21",
                Address = 1,
                DevicePort = 21,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0x00, 0x00, 0x10 },
            };
            NORBETRA_L_05_02_Object obj空137 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-22",
                Address = 1,
                DevicePort = 22,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0x00, 0x00, 0x20 },
            };
            NORBETRA_L_05_02_Object obj空138 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-23",
                Address = 1,
                DevicePort = 23,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0x00, 0x00, 0x40 },
            };
            NORBETRA_L_05_02_Object obj空139 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-24",
                Address = 1,
                DevicePort = 24,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0x00, 0x00, 0x80 },
            };
            // From DevicePort 25 on, bytes 4 to 6 are no longer a single bit. Byte 4 is 0xBB, and
            // bytes 5 and 6 both hold a value whose hexadecimal digits read as the decimal
            // DevicePort, so port 25 gives 0x25, 0x25. A new row in this range needs both bytes
            // written as hex literals made of the port's decimal digits.
            NORBETRA_L_05_02_Object obj研磨液供應VALVE1 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-25",
                Address = 1,
                DevicePort = 25,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0xBB, 0x25, 0x25 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE2 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-26",
                Address = 1,
                DevicePort = 26,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0xBB, 0x26, 0x26 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE3 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-27",
                Address = 1,
                DevicePort = 27,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0xBB, 0x27, 0x27 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE4 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-28",
                Address = 1,
                DevicePort = 28,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0xBB, 0x28, 0x28 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE5 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-29",
                Address = 1,
                DevicePort = 29,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0xBB, 0x29, 0x29 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE6 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-30",
                Address = 1,
                DevicePort = 30,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0xBB, 0x30, 0x30 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE7 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-31",
                Address = 1,
                DevicePort = 31,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0xBB, 0x31, 0x31 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE8 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-32",
                Address = 1,
                DevicePort = 32,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0xBB, 0x32, 0x32 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE9 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-33",
                Address = 1,
                DevicePort = 33,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0xBB, 0x33, 0x33 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE10 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-34",
                Address = 1,
                DevicePort = 34,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0xBB, 0x34, 0x34 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE11 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-35",
                Address = 1,
                DevicePort = 35,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0xBB, 0x35, 0x35 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE12 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-36",
                Address = 1,
                DevicePort = 36,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0xBB, 0x36, 0x36 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE13 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-37",
                Address = 1,
                DevicePort = 37,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0xBB, 0x37, 0x37 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE14 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-38",
                Address = 1,
                DevicePort = 38,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0xBB, 0x38, 0x38 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE15 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-39",
                Address = 1,
                DevicePort = 39,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0xBB, 0x39, 0x39 },
            };
            // This row shows the digit rule rather than the numeric value: DevicePort 40 is 0x28
            // as a number, but both bytes are written 0x40, in line with 0x39 for port 39 just
            // before.
            NORBETRA_L_05_02_Object obj研磨液供應VALVE16 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-40",
                Address = 1,
                DevicePort = 40,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0xBB, 0x40, 0x40 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE17 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-41",
                Address = 1,
                DevicePort = 41,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0xBB, 0x41, 0x41 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE18 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-42",
                Address = 1,
                DevicePort = 42,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0xBB, 0x42, 0x42 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE19 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-43",
                Address = 1,
                DevicePort = 43,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0xBB, 0x43, 0x43 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE20 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-44",
                Address = 1,
                DevicePort = 44,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0xBB, 0x44, 0x44 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE21 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-45",
                Address = 1,
                DevicePort = 45,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0xBB, 0x45, 0x45 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE22 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-46",
                Address = 1,
                DevicePort = 46,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0xBB, 0x46, 0x46 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE23 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-47",
                Address = 1,
                DevicePort = 47,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0xBB, 0x47, 0x47 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE24 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-48",
                Address = 1,
                DevicePort = 48,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0xBB, 0x48, 0x48 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE25 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-49",
                Address = 1,
                DevicePort = 49,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0xBB, 0x49, 0x49 },
            };
            // Last row for Address 1, suffix "-50" with DevicePort 50, using the same 0xBB layout
            // as ports 25 to 49. Up to here the suffix number equals DevicePort.
            NORBETRA_L_05_02_Object obj空141 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-50",
                Address = 1,
                DevicePort = 50,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x01, 0x01, 0xBB, 0x50, 0x50 },
            };
            // Address 2 starts here and DevicePort restarts at 1, so from "-51" on the suffix is
            // DevicePort plus 50. Byte 2 of SendOpenByte becomes 0x02 to match Address. Bytes 4 to
            // 6 repeat the values that the same DevicePort has on Address 1. Example: "-75" is
            // DevicePort 25 on Address 2, with bytes 0xBB, 0x25, 0x25 after 0xAA, 0x55, 0x02,
            // 0x01.
            NORBETRA_L_05_02_Object obj基盤潔淨氣體吹掃氣壓閥AIR_OY_S = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-51",
                Address = 2,
                DevicePort = 1,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0x01, 0x00, 0x00 },
            };
            NORBETRA_L_05_02_Object obj吹乾噴嘴升降氣壓閥AIR_OY_Z = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-52",
                Address = 2,
                DevicePort = 2,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0x02, 0x00, 0x00 },
            };
            NORBETRA_L_05_02_Object obj霧化潔淨氣體氣壓閥AIR_OX_S = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-53",
                Address = 2,
                DevicePort = 3,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0x04, 0x00, 0x00 },
            };
            NORBETRA_L_05_02_Object obj基盤升降氣壓閥AIR_Z_U = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-54",
                Address = 2,
                DevicePort = 4,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0x08, 0x00, 0x00 },
            };
            NORBETRA_L_05_02_Object obj超音波噴嘴移送氣壓閥AIR_OX_X = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-55",
                Address = 2,
                DevicePort = 5,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0x10, 0x00, 0x00 },
            };
            NORBETRA_L_05_02_Object obj空146 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-56",
                Address = 2,
                DevicePort = 6,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0x20, 0x00, 0x00 },
            };
            NORBETRA_L_05_02_Object obj空147 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-57",
                Address = 2,
                DevicePort = 7,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0x40, 0x00, 0x00 },
            };
            NORBETRA_L_05_02_Object obj空148 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-58",
                Address = 2,
                DevicePort = 8,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0x80, 0x00, 0x00 },
            };
            // As on Address 1, DevicePort 9 moves the single set bit into byte 5 (0x01); only byte
            // 2 differs from the Address 1 row for the same port.
            NORBETRA_L_05_02_Object obj空149 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-59",
                Address = 2,
                DevicePort = 9,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0x00, 0x01, 0x00 },
            };
            NORBETRA_L_05_02_Object obj空150 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-60",
                Address = 2,
                DevicePort = 10,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0x00, 0x02, 0x00 },
            };
            NORBETRA_L_05_02_Object obj空151 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-61",
                Address = 2,
                DevicePort = 11,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0x00, 0x04, 0x00 },
            };
            NORBETRA_L_05_02_Object obj空152 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-62",
                Address = 2,
                DevicePort = 12,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0x00, 0x08, 0x00 },
            };
            NORBETRA_L_05_02_Object obj空153 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-63",
                Address = 2,
                DevicePort = 13,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0x00, 0x10, 0x00 },
            };
            NORBETRA_L_05_02_Object obj空154 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-64",
                Address = 2,
                DevicePort = 14,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0x00, 0x20, 0x00 },
            };
            NORBETRA_L_05_02_Object obj空155 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-65",
                Address = 2,
                DevicePort = 15,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0x00, 0x40, 0x00 },
            };
            NORBETRA_L_05_02_Object obj空156 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-66",
                Address = 2,
                DevicePort = 16,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0x00, 0x80, 0x00 },
            };
            NORBETRA_L_05_02_Object obj空157 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-67",
                Address = 2,
                DevicePort = 17,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0x00, 0x00, 0x01 },
            };
            NORBETRA_L_05_02_Object obj空158 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-68",
                Address = 2,
                DevicePort = 18,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0x00, 0x00, 0x02 },
            };
            NORBETRA_L_05_02_Object obj空159 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-69",
                Address = 2,
                DevicePort = 19,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0x00, 0x00, 0x04 },
            };
            NORBETRA_L_05_02_Object obj空160 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-70",
                Address = 2,
                DevicePort = 20,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0x00, 0x00, 0x08 },
            };
            NORBETRA_L_05_02_Object obj空161 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-71",
                Address = 2,
                DevicePort = 21,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0x00, 0x00, 0x10 },
            };
            NORBETRA_L_05_02_Object obj空162 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-72",
                Address = 2,
                DevicePort = 22,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0x00, 0x00, 0x20 },
            };
            NORBETRA_L_05_02_Object obj空163 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-73",
                Address = 2,
                DevicePort = 23,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0x00, 0x00, 0x40 },
            };
            // DevicePort 24 on Address 2, the last single-bit row for this address; the next row
            // switches to the 0xBB layout, as DevicePort 25 does on Address 1.
            NORBETRA_L_05_02_Object obj空164 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-74",
                Address = 2,
                DevicePort = 24,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0x00, 0x00, 0x80 },
            };
            // Suffix "-75" is 50 more than DevicePort 25, following the Address 2 offset.
            NORBETRA_L_05_02_Object obj研磨液供應VALVE26 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-75",
                Address = 2,
                DevicePort = 25,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0xBB, 0x25, 0x25 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE27 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-76",
                Address = 2,
                DevicePort = 26,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0xBB, 0x26, 0x26 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE28 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-77",
                Address = 2,
                DevicePort = 27,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0xBB, 0x27, 0x27 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE29 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-78",
                Address = 2,
                DevicePort = 28,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0xBB, 0x28, 0x28 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE30 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-79",
                Address = 2,
                DevicePort = 29,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0xBB, 0x29, 0x29 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE31 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-80",
                Address = 2,
                DevicePort = 30,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0xBB, 0x30, 0x30 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE32 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-81",
                Address = 2,
                DevicePort = 31,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0xBB, 0x31, 0x31 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE33 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-82",
                Address = 2,
                DevicePort = 32,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0xBB, 0x32, 0x32 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE34 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-83",
                Address = 2,
                DevicePort = 33,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0xBB, 0x33, 0x33 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE35 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-84",
                Address = 2,
                DevicePort = 34,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0xBB, 0x34, 0x34 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE36 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-85",
                Address = 2,
                DevicePort = 35,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0xBB, 0x35, 0x35 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE37 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-86",
                Address = 2,
                DevicePort = 36,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0xBB, 0x36, 0x36 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE38 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-87",
                Address = 2,
                DevicePort = 37,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0xBB, 0x37, 0x37 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE39 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-88",
                Address = 2,
                DevicePort = 38,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0xBB, 0x38, 0x38 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE40 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-89",
                Address = 2,
                DevicePort = 39,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0xBB, 0x39, 0x39 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE41 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-90",
                Address = 2,
                DevicePort = 40,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0xBB, 0x40, 0x40 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE42 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-91",
                Address = 2,
                DevicePort = 41,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0xBB, 0x41, 0x41 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE43 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-92",
                Address = 2,
                DevicePort = 42,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0xBB, 0x42, 0x42 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE44 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-93",
                Address = 2,
                DevicePort = 43,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0xBB, 0x43, 0x43 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE45 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-94",
                Address = 2,
                DevicePort = 44,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0xBB, 0x44, 0x44 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE46 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-95",
                Address = 2,
                DevicePort = 45,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0xBB, 0x45, 0x45 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE47 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-96",
                Address = 2,
                DevicePort = 46,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0xBB, 0x46, 0x46 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE48 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-97",
                Address = 2,
                DevicePort = 47,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0xBB, 0x47, 0x47 },
            };
            NORBETRA_L_05_02_Object obj研磨液供應VALVE49 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-98",
                Address = 2,
                DevicePort = 48,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0xBB, 0x48, 0x48 },
            };
            // Last row: Address 2 ends at DevicePort 49 with suffix "-99". That makes 50 rows for
            // Address 1 and 49 for Address 2, 99 in all.
            NORBETRA_L_05_02_Object obj研磨液供應VALVE50 = new NORBETRA_L_05_02_Object
            {
                PositionNo = machineName + "-99",
                Address = 2,
                DevicePort = 49,
                SendOpenByte = new byte[] { 0xAA, 0x55, 0x02, 0x01, 0xBB, 0x49, 0x49 },
            };

            // A new list on each call that belongs to the caller. Adding, removing or changing
            // entries affects only that caller's list, never later calls or getPositionObject.
            List<NORBETRA_L_05_02_Object> all_Position_List = new List<NORBETRA_L_05_02_Object>();

            // Rows are added in ascending suffix order, so index i holds suffix i + 1. Index 0 is
            // "-01", and index 50 is "-51", which is DevicePort 1 on Address 2. Code that uses
            // list positions instead of searching by PositionNo depends on this order, so it must
            // be kept when rows are added or moved. Each variable appears once, so the list holds
            // 99 distinct objects.
            all_Position_List.AddRange(new List<NORBETRA_L_05_02_Object>() { obj非研磨液供應氣壓閥,obj潔淨氣體氣壓閥VR03_AIR,obj抹布氣壓閥AIR_OZ_Y,
                                                                        obj吹乾噴嘴氣壓閥AIR_OY_Y,obj超音波噴嘴升降氣壓閥AIR_OX_Y,obj超音波噴嘴取放氣壓閥FREE,
                                                                        obj蒸餾水氣壓閥WATER7,obj大蓋升降氣壓閥HEAD_Z_C,obj空124,
                                                                        obj空125,obj空126,obj空127,
                                                                        obj空128,obj空129,obj空130,
                                                                        obj空131,obj空132,obj空133,
                                                                        obj空134,obj空135,obj空136,
                                                                        obj空137,obj空138,obj空139,
                                                                        obj研磨液供應VALVE1,obj研磨液供應VALVE2,obj研磨液供應VALVE3,
                                                                        obj研磨液供應VALVE4,obj研磨液供應VALVE5,obj研磨液供應VALVE6,
                                                                        obj研磨液供應VALVE7,obj研磨液供應VALVE8,obj研磨液供應VALVE9,
                                                                        obj研磨液供應VALVE10,obj研磨液供應VALVE11,obj研磨液供應VALVE12,
                                                                        obj研磨液供應VALVE13,obj研磨液供應VALVE14,obj研磨液供應VALVE15,
                                                                        obj研磨液供應VALVE16,obj研磨液供應VALVE17,obj研磨液供應VALVE18,
                                                                        obj研磨液供應VALVE19,obj研磨液供應VALVE20,obj研磨液供應VALVE21,
                                                                        obj研磨液供應VALVE22,obj研磨液供應VALVE23,obj研磨液供應VALVE24,
                                                                        obj研磨液供應VALVE25,obj空141,obj基盤潔淨氣體吹掃氣壓閥AIR_OY_S,
                                                                        obj吹乾噴嘴升降氣壓閥AIR_OY_Z,obj霧化潔淨氣體氣壓閥AIR_OX_S,obj基盤升降氣壓閥AIR_Z_U,
                                                                        obj超音波噴嘴移送氣壓閥AIR_OX_X,obj空146,obj空147,
                                                                        obj空148,obj空149,obj空150,
                                                                        obj空151,obj空152,obj空153,
                                                                        obj空154,obj空155,obj空156,
                                                                        obj空157,obj空158,obj空159,
                                                                        obj空160,obj空161,obj空162,
                                                                        obj空163,obj空164,obj研磨液供應VALVE26,
                                                                        obj研磨液供應VALVE27,obj研磨液供應VALVE28,obj研磨液供應VALVE29,
                                                                        obj研磨液供應VALVE30,obj研磨液供應VALVE31,obj研磨液供應VALVE32,
                                                                        obj研磨液供應VALVE33,obj研磨液供應VALVE34,obj研磨液供應VALVE35,
                                                                        obj研磨液供應VALVE36,obj研磨液供應VALVE37,obj研磨液供應VALVE38,
                                                                        obj研磨液供應VALVE39,obj研磨液供應VALVE40,obj研磨液供應VALVE41,
                                                                        obj研磨液供應VALVE42,obj研磨液供應VALVE43,obj研磨液供應VALVE44,
                                                                        obj研磨液供應VALVE45,obj研磨液供應VALVE46,obj研磨液供應VALVE47,
                                                                        obj研磨液供應VALVE48,obj研磨液供應VALVE49,obj研磨液供應VALVE50});
            // Never null and never empty: the count is 99 whatever machineName holds.
            return all_Position_List;
        }
    }

    /// <summary>
    /// Holds the data for one point, with no checks in any setter. PositionNo may be null, Address
    /// and DevicePort take any int, and SendOpenByte accepts any length or null. Only the table in
    /// NORBETRA_L_05_02_Class keeps to the seven-byte layout.
    /// </summary>
    public class NORBETRA_L_05_02_Object
    {
        /// <summary>
        /// Stays null until set. Every row built by NORBETRA_L_05_02_Class sets it to the machine
        /// name plus a suffix.
        /// </summary>
        private string positionNo;
        /// <summary>
        /// Defaults to 0 when not set. Rows in the table hold 1 or 2, the same value that appears
        /// as byte 2 of SendOpenByte.
        /// </summary>
        private int address;
        /// <summary>
        /// Defaults to 0 when not set. Rows hold 1 to 50 for Address 1 and 1 to 49 for Address 2,
        /// so the same DevicePort occurs under both addresses.
        /// </summary>
        private int devicePort;
        /// <summary>
        /// Holds the array reference as passed; neither the getter nor the setter makes a copy.
        /// </summary>
        private byte[] sendOpenByte;

        /// <summary>
        /// The only field getPositionObject compares against. Changing it on an object already
        /// returned does not affect later lookups, because they rebuild the table.
        /// </summary>
        public string PositionNo
        {
            get
            {
                return positionNo;
            }

            set
            {
                positionNo = value;
            }
        }

        /// <summary>
        /// Carried next to SendOpenByte but not derived from it; in the table both are written
        /// together on each row.
        /// </summary>
        public int Address
        {
            get
            {
                return address;
            }

            set
            {
                address = value;
            }
        }

        /// <summary>
        /// Read independently of the bytes; a caller that sets DevicePort on its own leaves
        /// SendOpenByte unchanged.
        /// </summary>
        public int DevicePort
        {
            get
            {
                return devicePort;
            }

            set
            {
                devicePort = value;
            }
        }

        /// <summary>
        /// The getter returns the stored array itself, so writing into its elements changes the
        /// bytes this object holds. A caller that needs changed bytes for one send, without
        /// altering the object, must copy the array first.
        /// </summary>
        public byte[] SendOpenByte
        {
            get
            {
                return sendOpenByte;
            }

            // Assigning keeps a reference to the caller's array, so later writes to that array
            // through the caller's reference are seen here too.
            set
            {
                sendOpenByte = value;
            }
        }
    }
}
