/*
 * Defines the abstract elevator service. Subclasses implement the machine protocol (startup, tray
 * fetches, acknowledges, order queues), while this base keeps the state they share: tray records,
 * a box layout per tray, accessory devices by id, and one state object per opening. Tray records
 * and layouts persist as XML files under a Cache folder. LoadCachedState reads them back, and the
 * save methods rewrite them after changes; the layout file is skipped whenever the tray
 * configuration module is enabled. Subclasses raise the elevator events through the protected Fire
 * helpers. The file also holds a name-based Box comparer, the stop code record with its code
 * table, and a serializable opening info record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;

using Galrito.CompactTalk.Configuration;
using Galrito.CompactTalk.Framework.OrderManagement;
using Galrito.CompactTalk.Framework.Services;
using Galrito.CompactTalk.Framework.Drivers;
using System.Runtime.Serialization;
using Galrito.CompactTalk.Framework.Utilities;

namespace Galrito.CompactTalk.Framework.Devices
{
    // The base class of all elevators
    public abstract class BasicElevatorDevice : BasicControllableService
    {
        /// <summary>
        /// Redeclared abstract, so each concrete elevator must provide its own pause and resume
        /// whatever the controllable base offers.
        /// </summary>
        protected abstract override bool OnPause();
        protected abstract override bool OnResume();

        /// <summary>
        /// Read-only capability flag with no default here; each concrete elevator must report it.
        /// </summary>
        [Browsable(false)]
        public abstract bool SupportsReturnTraysByOpening { get; }

        /// <summary>
        /// Another required capability flag, reported by the concrete elevator and not stored by
        /// this base.
        /// </summary>
        [Browsable(false)]
        public abstract bool SharedOrderQueue { get; }

        /// <summary>
        /// Third required capability flag; like the other two, it has no setter, so it cannot be
        /// changed from outside.
        /// </summary>
        [Browsable(false)]
        public abstract bool SupportsPriorityBoost { get; }

        // Startup function
        public abstract bool Startup();

        // Shutdown function
        public abstract void Shutdown();

        // Gets the maximum number of trays handled by object
        // @return Returns the maximum number of trays managed by the object
        public abstract int GetMaxTrayCount();

        // Determines if the a new transaction is allowed on a specified opening
        // 
        // <param name="opening">The opening to check</param>
        // <returns>true if its allowed, false if not</returns>
        public abstract bool CanHaveMoreTrans(int opening);

        // Returns all storage trays
        public abstract void ReturnTrays();

        // Returns all storage trays
        public abstract void ReturnTraysByOpening(int opening);

        // Called by Elevator thread
        public abstract void OnIdle();

        // Returns fetch respond
        public abstract IORequestResult FetchTray(PickOrder order);

        // Returns prio fetch respond
        public abstract IORequestResult FetchPrioTray(PickOrder order);

        // Returns write row respond
        public abstract IORequestResult WriteInfoRow(int opening, int rowNumber, String info);

        // Returns external acknowledge respond
        public abstract IORequestResult ExternalAcknowledge(int opening, int orderId, bool report, bool inventory);

        // Returns new next tray respond
        public abstract IORequestResult SetNextTray(int opening, int tray);

        // Returns new order queue
        public abstract int[] GetOrderQueue(int serviceOpening);

        /// <summary>
        /// Tray records keyed by tray number. SerializableDictionary is used so XmlSerializer can
        /// write and read it in the cache methods. LoadCachedState replaces the whole dictionary.
        /// </summary>
        protected SerializableDictionary<int, Tray> m_Trays = new SerializableDictionary<int, Tray>();
        /// <summary>
        /// Box layout per tray number. AddTrayConfiguration sets it, and it is cached in a separate
        /// .tconfig file.
        /// </summary>
        protected SerializableDictionary<int, List<Box>> m_TrayConfiguration = new SerializableDictionary<int, List<Box>>();
        /// <summary>
        /// Accessories keyed by their Id, filled only through AddAccessory.
        /// </summary>
        private readonly Dictionary<String, BasicAccessoryDevice> m_Accessories = new Dictionary<String, BasicAccessoryDevice>();
        /// <summary>
        /// Filled once in the constructor, so its length always equals NumberOfOpenings.
        /// </summary>
        protected List<ElevatorOpeningState> m_Openings = new List<ElevatorOpeningState>();

        #region DefaultEvents

        /// <summary>
        /// These events are raised only through the protected Fire helpers below, which pass this
        /// elevator as the sender.
        /// </summary>
        public event OnAcknowledge OnElevatorAcknowledge;
        public event OnOrderAtPlace OnOrderAtPlace;
        public event OnOrderReturned OnOrderReturned;
        public event OnOpeningModeChanged OnOpeningModeChanged;
        public event OnOpeningUserChanged OnOpeningUserChanged;
        public event OnTrayWeightChanged OnTrayWeightChanged;
        public event OnTrayHeightChanged OnTrayHeightChanged;
        public event OnStopCodesChanged OnStopCodesChanged;

        #endregion

        #region DefaultProperties

        // Internal Version id of firmware
        [Browsable(false)]
        public int CompatibleId { get; private set; }

        // Get/set the protocol driver that drives this elevator
        [Browsable(false)]
        public BasicDriver ProtocolDriver { get; set; }

        // Get/set the tray x size (in millimeters)
        [Category("Misc")]
        [Browsable(true)]
        [DefaultValue(2440)]
        public int TraySizeX { get; set; }

        // Get/set the tray y size (in millimeters)
        [Category("Misc")]
        [Browsable(true)]
        [DefaultValue(820)]
        public int TraySizeY { get; set; }

        // Get the number of openings this elevator has
        [Browsable(false)]
        public int NumberOfOpenings { get; private set; }

        #endregion

        #region DefaultMethods

        /// <summary>
        /// Returns a snapshot array in the dictionary's enumeration order; accessories added later
        /// do not appear in an array already returned.
        /// </summary>
        public BasicAccessoryDevice[] GetAccessories()
        {
            return m_Accessories.Values.ToArray();
        }

        [Browsable(false)]
        public ElevatorOpeningState[] Openings
        {
            // ToArray copies the list but not the state objects, so changing an element's Mode or
            // User changes this elevator's own opening state.
            get { return m_Openings.ToArray(); }
        }

        public void AddAccessory(BasicAccessoryDevice accesory)
        {
            // Keyed by the accessory's Id; Dictionary.Add throws ArgumentException if that Id is
            // already present.
            m_Accessories.Add(accesory.Id, accesory);
        }

        // Returns an accessory
        public BasicAccessoryDevice GetAccessory(String id)
        {
            // The indexer throws KeyNotFoundException for an unknown id, unlike GetTray and
            // GetTrayConfiguration, which return null.
            return m_Accessories[id];
        }

        #endregion

        /// <summary>
        /// numberOfOpenings sets both NumberOfOpenings and the size of the opening list. For
        /// example, 2 gives an Openings array of length 2, each entry with Mode Unknown and User
        /// "Unknown".
        /// </summary>
        public BasicElevatorDevice(BasicService owner, String id, int compatibleId, int numberOfOpenings)
            : base(owner, id)
        {
            this.NumberOfOpenings = numberOfOpenings;
            // A zero or negative count skips the loop and leaves the elevator with no openings.
            for (int i = 0; i < numberOfOpenings; i++)
            {
                m_Openings.Add(new ElevatorOpeningState());
            }

            this.CompatibleId = compatibleId;

            // Registration with the service manager comes last, so the openings and CompatibleId
            // are already set when this elevator is registered under its id.
            ServiceManager.Get().RegisterAlias(this, id);
        }

        // partition name
        [Browsable(false)]
        public String PartitionId { get; set; }

        // Marketing name of elevator
        [Browsable(false)]
        public virtual string Signature { get; set; }

        // Elevator software version
        [Browsable(false)]
        public virtual string Version { get; set; }

        // Elevator serial number
        [Browsable(false)]
        public virtual int SerialNr { get; set; }


        // true if the elevator is a twin
        [Browsable(false)]
        public bool Twin
        {
            get 
            {
                // Case-insensitive exact match: a Signature of "twin" gives true, while "Twin 2"
                // or null gives false.
                return Signature != null && Signature.ToUpper() == "TWIN";
            }
        }

        // Gets an array of all trays acknowledged by the service
        // <returns>The array of trays</returns>
        public Tray[] GetTrays()
        {
            // Copies the current tray records into a new array; the Tray objects themselves are
            // shared.
            return m_Trays.Values.ToArray();
        }

        // Load the cached state
        protected void LoadCachedState()
        {
            // The path is relative to the process's working directory. If no .trays file exists,
            // the current dictionary is kept as it is.
            if (File.Exists("Cache\\" + this.Id + ".trays"))
            {
                XmlSerializer ser = new XmlSerializer(typeof(SerializableDictionary<int, Tray>));
                // FileMode.Open requires the file to exist, which the check above ensures; the
                // using block closes the stream even if deserialization throws.
                using (System.IO.FileStream stream = new System.IO.FileStream("Cache\\" + this.Id + ".trays", System.IO.FileMode.Open))
                {
                    // The deserialized dictionary replaces the field, so trays held before this
                    // call are discarded.
                    m_Trays = (SerializableDictionary<int, Tray>)ser.Deserialize(stream);
                }
            }
            // If Tray Configuration module is enabled, the tray configuration is not read from cache.
            if (!SystemConfig.Get().ERP.TrayConfiguration.Enabled && File.Exists("Cache\\" + this.Id + ".tconfig"))
            {
                XmlSerializer ser = new XmlSerializer(typeof(SerializableDictionary<int, List<Box>>));
                using (System.IO.FileStream stream = new System.IO.FileStream("Cache\\" + this.Id + ".tconfig", System.IO.FileMode.Open))
                {
                    // Replaces any layouts added before this call, the same way as the tray
                    // records.
                    m_TrayConfiguration = (SerializableDictionary<int, List<Box>>)ser.Deserialize(stream);
                }                
            }
        }

        // Save the trays state
        protected void SaveTraysToCache()
        {
            // An empty tray dictionary returns early without creating or touching the cache file.
            if (m_Trays.Count == 0)
                return;

            // Creates the Cache folder on first save; StreamWriter then overwrites the whole
            // <Id>.trays file.
            if (!Directory.Exists("Cache")) Directory.CreateDirectory("Cache");
            XmlSerializer ser = new XmlSerializer(typeof(SerializableDictionary<int, Tray>));
            using (StreamWriter writer = new StreamWriter("Cache\\" + this.Id + ".trays"))
            {
                ser.Serialize(writer, m_Trays);
            }
        }

        // Save the tray configuration
        protected void SaveTrayConfigToCache()
        {
            // If Tray Configuration module is enabled, the tray content won't be saved to cache.
            if (!SystemConfig.Get().ERP.TrayConfiguration.Enabled)
            {
                // Unlike the tray save, this writes even when no layouts exist, producing a file
                // that holds an empty dictionary.
                if (!Directory.Exists("Cache")) Directory.CreateDirectory("Cache");
                XmlSerializer ser = new XmlSerializer(typeof(SerializableDictionary<int, List<Box>>));
                using (StreamWriter writer = new StreamWriter("Cache\\" + this.Id + ".tconfig"))
                {
                    ser.Serialize(writer, m_TrayConfiguration);
                }
            }
        }

        // Adds a tray configuration
        // <param name="trayNr">The tray number</param>
        // <param name="boxes">List of boxes in the tray</param>
        public void AddTrayConfiguration(int trayNr, Box[] boxes)
        {
            // Box names must be unique within one tray. Each name goes into a lookup table, and
            // every repeat is appended to the duplicates text. For boxes A, B, A, B, B the text
            // becomes "A,B,B," and nothing is stored.
            Dictionary<string, Box> lookupTable = new Dictionary<string, Box>();
            string duplicates = "";
            foreach (Box box in boxes)
            {
                // ContainsKey throws ArgumentNullException for a box whose Name is null, before
                // any layout is stored.
                if (lookupTable.ContainsKey(box.Name))
                {
                    duplicates += box.Name + ",";
                }
                else
                {
                    lookupTable.Add(box.Name, box);
                }         
            }
            if (duplicates.Length > 0)
            {
                // The message carries the elevator Id, the duplicate list and the tray number. The
                // tray's existing layout and the cache file stay unchanged.
                throw new ApplicationException(String.Format("[E={0}] Duplicate entries ({1}) in tray configuration for tray {2}", this.Id, duplicates, trayNr));
            }
            else 
            {
                if (!m_TrayConfiguration.ContainsKey(trayNr))
                    m_TrayConfiguration.Add(trayNr, new List<Box>());

                // The entry ends as a new list copied from the array, so later changes to the
                // caller's array do not reach it. The cache file is then rewritten with the
                // layouts of all trays.
                m_TrayConfiguration[trayNr] = new List<Box>(boxes);
                SaveTrayConfigToCache();
            }
        }

        // Gets a tray configuration
        // <param name="trayNr">The tray number</param>
        public Box[] GetTrayConfiguration(int trayNr)
        {
            // An unknown tray number gives null, not an empty array; a known one returns a copy of
            // the stored list.
            if (!m_TrayConfiguration.ContainsKey(trayNr))
                return null;

            return m_TrayConfiguration[trayNr].ToArray();
        }

        // Gets the number of trays in the storage
        // <returns>The number of trays</returns>
        public int GetTrayCount()
        {
            // Counts the tray records currently held, including any loaded from the cache file.
            return m_Trays.Count;
        }

        // Gets a tray with the given number from the storage
        // <param name="tray">The tray to get</param>
        // <returns>The tray or null</returns>
        public Tray GetTray(int tray)
        {
            // Returns null for an unknown tray number instead of throwing.
            if (!m_Trays.ContainsKey(tray))
                return null;

            return m_Trays[tray];
        }

        /// <summary>
        /// The light bar, laser pointer and side table hooks do nothing in this base; elevators
        /// with that hardware override them.
        /// </summary>
        public virtual void LightBar(int opening, int type, int xPos, int xSize, int yDigit)
        {
        }

        public virtual void LaserPointer(int opening, int type, int xPos, int yPos)
        {
        }

        public virtual void SideTable(int opening, OrderMode type, int xPoss)
        {
        }

        #region ServiceEventHandlerWrappers

        protected void FireOnAcknowledged(int orderId, float quantity, AckType ackType)
        {
            // Each helper checks for subscribers first, because invoking an event with none
            // attached throws NullReferenceException.
            if (this.OnElevatorAcknowledge != null) this.OnElevatorAcknowledge(this, orderId, quantity, ackType);
        }

        protected void FireOnOrderAtPlace(int orderId)
        {
            if (this.OnOrderAtPlace != null) this.OnOrderAtPlace(this, orderId);
        }

        protected void FireOnOrderReturned(int orderId, string transId, float ackQuantity)
        {
            if (this.OnOrderReturned != null) this.OnOrderReturned(this, orderId, transId, ackQuantity);
        }

        protected void FireOnOpeningModeChanged(int opening, OpeningMode mode, bool enabled)
        {
            if (this.OnOpeningModeChanged != null) this.OnOpeningModeChanged(this, opening, mode, enabled);
        }

        protected void FireOnOpeningUserChanged(int opening, String user)
        {
            if (this.OnOpeningUserChanged != null) this.OnOpeningUserChanged(this, opening, user);
        }

        protected void FireOnTrayWeightChanged(int tray, int weight)
        {
            if (this.OnTrayWeightChanged != null) this.OnTrayWeightChanged(this, tray, weight);
        }

        protected void FireOnTrayHeightChanged(int tray, int height)
        {
            if (this.OnTrayHeightChanged != null) this.OnTrayHeightChanged(this, tray, height);
        }

        /// <summary>
        /// Passes the list itself, so subscribers see the same list instance the subclass built.
        /// </summary>
        protected void FireOnStopCodeChanged(List<StopCode> stopCodes)
        {
            if (this.OnStopCodesChanged != null) this.OnStopCodesChanged(this, stopCodes);
        }
        #endregion
    }

    /// <summary>
    /// Treats two boxes as equal when their Names match, and a null box as equal only to another
    /// null. The hash follows the name, with a null box or null name hashing to 0, so Equals and
    /// GetHashCode stay consistent.
    /// </summary>
    class TrayConfigComparer : IEqualityComparer<Box>
    {
        public bool Equals(Box x, Box y)
        {
            if (Object.ReferenceEquals(x, y))
                return true;

            if (x == null || y == null)
                return false;

            return x.Name == y.Name;
        }

        public int GetHashCode(Box box)
        {
            if (box == null)
                return 0;

            if (box.Name == null)
                return 0;
            else
                return box.Name.GetHashCode();
        }
    }

    /// <summary>
    /// Stop code plus its cause text, marked for data contract serialization in the same namespace
    /// as the other contracts in this file.
    /// </summary>
    [DataContract(Namespace = "http://www.galrito.com/CompactTalk")]
    public class StopCode
    {
        [DataMember]
        public int Code { get; set; }
        [DataMember]
        public string Cause { get; set; }
    }

    /// <summary>
    /// Lookup table from stop code numbers to cause text.
    /// </summary>
    public class StopCodeDefinitions
    {
        public static readonly Dictionary<int, string> Codes = new Dictionary<int, string>
            {
                { 1, "State change"},
                { 2, "Substate change"},
                { 3, "Machine restarted"},
                { 4, "Sequences reset"},
                { 1000, "E-Stop" },
                { 1001, "Lightcurtain" },
                { 1010, "Pit sensor blocked" },
                { 1011, "Pit sensor blocked, fetch from opening" },
                { 1012, "Pit sensor blocked, fetch from storage" },
                { 1020, "Brake contactor 1 error" },
                { 1021, "Brake contactor 2 error" },
                { 1022, "Brake relay 1 error" },
                { 1023, "Brake relay 2 error" },
                { 1030, "Lost encoder module, upper level" },
                { 1031, "Lost encoder module, lower level" },
                { 1032, "Inverter position changed on reboot" },
                { 1033, "Inverter has lost reference position" },
                { 1034, "Inverter error code present" },
                { 1040, "Reference search failed, elevator level" },
                { 1041, "Invalid position, upper level" },
                { 1042, "Invalid position, lower level" },
                { 1050, "Elevator on lower limit switch" },
                { 1051, "Elevator on upper limit switch" },
                { 1060, "Position error elevator, not at tray storage position" },
                { 1061, "Position error elevator, not at opening" },
                { 1062, "Position error elevator, not in unhook interval" },
                { 1063, "Position error elevator, not at unhook position" },
                { 1064, "Position error elevator, not at temporary storage" },
                { 1065, "Position error elevator, not in unhook interval of temporary storage" },
                { 1066, "Position error elevator, not at unhook of temporary storage" },
                { 1070, "Position error upper level" },
                { 1071, "Position error lower level" },
                { 1080, "Weight measurement error" },
                { 1081, "Tray returned to opening, too heavy" },
                { 1090, "Heightmeter\u00A0error"},
                { 1091, "Tray too high for limited height opening"},
                { 1092, "Tray returned to opening, too high"},
                { 1100, "Tray fetch error opening, ghost" },
                { 1101, "Tray fetch error at storage, ghost" },
                { 1110, "Already a tray in opening, can't move tray to opening" },
                { 1111, "Already a tray in opening, twin shift, can't move tray to opening" },
                { 1120, "Level position blocks elevator movement, not free" },
                { 1121, "Lower level not on sensors, can't fetch from opening twin w/o extractor" },
                { 1122, "Upper level not on sensors, can't fetch from opening twin w/o extractor" },
                { 1123, "No level at pick position, can't fetch from opening twin w/o extractor" },
                { 1124, "Both levels not on sensors, can't fetch from storage" },
                { 1125, "Level not on sensors, can't fetch from storage" },
                { 1126, "Extractor or door blocks elevator movement" },
                { 1127, "Levels not on sensors, can't load tray" },
                { 1128, "Levels not on sensors, can't unload tray" },
                { 1130, "Tray in pick position does not match upper level tray or step" },
                { 1131, "Tray in pick position does not match lower level tray or step" },
                { 1132, "Tray on lower level does not match\u00A0NextTray" },
                { 1133, "Tray on upper level does not match\u00A0NextTray" },
                { 1140, "Tray cannot be reached by either level" },
                { 1141, "Tray cannot be reached" },
                { 1142, "No storage position set for requested tray" },
                { 1150, "Invalid tray position" },
                { 1151, "Invalid temporary tray position" },
                { 1152, "Invalid tray position, fetch next sequence reset" },
                { 1153, "Invalid tray unhook position" },
                { 1154, "Invalid tray unhook position, fetch next sequence reset" },
                { 1155, "Invalid tray position, can't twin shift at storage" },
                { 1156, "Invalid tray unhook position, can't twin shift at storage" },
                { 1157, "Invalid tray unhook position, temporary storage" },
                { 1158, "Invalid tray unhook position, fetch sequence reset" },
                { 1159, "Invalid tray position, fetch sequence reset" },
                { 1160, "Requested tray is blocked" },
                { 1161, "User has no access right to requested tray" },
                { 1162, "User has no access right to requested\u00A0NextTray" },
                { 1170, "No temporary storage found" },
                { 1171, "Storage blocked by temporary tray" },
                { 1172, "No storage to return temporary tray,\u00A0optimisation" },
                { 1180, "Inverter movement physically blocked"},
                { 2000, "Air flow (ATEX)" },
                { 2001, "Gas warning (ATEX)" },
                { 2002, "Gas alarm (ATEX)" },
                { 2010, "Fire alarm" },
                { 2011, "Sprinkler zone" },
                { 2020, "Borrow tray trolley not removed" },
                { 2021, "Borrow tray trolley not in position" },
                { 2022, "Tray already on borrow tray trolley" },
                { 2023, "No tray on borrow tray trolley" },
                { 2024, "Requested tray is borrowed" },
                { 2025, "Requested tray is not borrowed" },
                { 2030, "Load beam not installed" },
                { 2040, "Tray not correctly placed on opening sensors" },
                { 2050, "Tray fetch error operation station" },
                { 2051, "Tray placement error operation station" },
                { 2052, "Position error elevator at operation station" },
                { 2053, "Tray already in operation station" },
                { 2054, "Level not on sensors, can't fetch from operation station" },
                { 2055, "No tray in operation station"},
                { 2060, "Tray fetch error transfer station" },
                { 2061, "Tray placement error transfer station" },
                { 2062, "Position error elevator at transfer station" },
                { 2063, "Tray already in transfer station" },
                { 2064, "Chain and telescope not in inner position" },
                { 2065, "Requested tray is not transferred" },
                { 2066, "No tray in transfer station" },
                { 2067, "Tray in transfer station not correctly placed" },
                { 2068, "No storage found for tray to be transferred in" },
                { 2069, "Level not on sensors, can't fetch from transfer station" },
                { 2080, "UPS, on battery" },
                { 2090, "Tray fixture not locked" },
                { 2100, "Side table order mismatch" },
                { 2101, "Side table chain move to\u00A0elev\u00A0disallowed" },
                { 2102, "Side table chain move to pick disallowed" },
                { 2103, "Side table screw move to\u00A0elev\u00A0disallowed" },
                { 2104, "Side table screw move to pick disallowed" },
                { 2105, "Side table screw move to service disallowed" },
                { 2120, "Machine zone not enabled" }

            };
    }

    /// <summary>
    /// Serializable snapshot of an opening with the same mode, user and enabled fields as
    /// ElevatorOpeningState, without the current transaction.
    /// </summary>
    [DataContract(Namespace = "http://www.galrito.com/CompactTalk")]
    public class OpeningInfo
    {
        [DataMember]
        public OpeningMode Mode { get; set; }
        [DataMember]
        public String User { get; set; }
        [DataMember]
        public bool Enabled { get; set; }
    }
}
