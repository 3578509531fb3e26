/*
 * Plain state holders for one elevator opening and for the elevator as a whole; only the opening
 * state sets defaults.
 */
using System;
using Galrito.CompactTalk.Framework.Services;

namespace Galrito.CompactTalk.Framework.Devices
{
    // Class used to hold an opening state
    public class ElevatorOpeningState
    {
        public ElevatorOpeningState()
        {
            // Mode and User start as Unknown markers, while CurrentTransaction starts at 0 and
            // Enabled at false by default.
            this.Mode = OpeningMode.Unknown;
            this.User = "Unknown";
        }

        public int CurrentTransaction { get; set;  }
        public bool Enabled { get; set;  }
        public OpeningMode Mode { get; set; }
        public String User { get; set;  }
    }

    public class ElevatorState
    {
        public ElevatorMode State { get; set; }

        public int Position {get; set; }

        public int PosCarrUp {get; set; }

        public int PosCarrDn {get; set; }

        public int IdOnUpLevel {get; set; }

        public int IdOnDnLevel {get; set; }

        public bool Alarm {get; set; }
    }
}
