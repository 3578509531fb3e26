/*
 * Drives the machine's roller door, light and camera by sending OUTPUT, HOME and PHOTO commands
 * over a TCPAgent, and decides from a status record whether a pick may start. Every helper takes
 * the agent and command builder from its caller and keeps no state of its own.
 */
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;
using System;
using System.Threading;

namespace TorvaNia.VendingMachines.Adapters.NorteTor
{
    public class Outputs
    {
        /// <summary>
        /// These names travel in S1 of the OUTPUT command.
        /// </summary>
        public const string Rolo = "ROLO";
        public const string Light = "LIGHT";

        /// <summary>
        /// Sends OUTPUT ROLO with flag 1, ordinal 3 and 10000 as the change time. HOME is sent only
        /// after a group-0 success reply, and its own reply is not checked; the result reflects
        /// only the OUTPUT reply.
        /// </summary>
        internal static bool OpenRolo(TCPAgent tcp, ASK200CommandBuilder commandBuilder)
        {
            // Clear socket buffer
            tcp.ClearSocketBuffer();

            var responseOut = tcp.Send(commandBuilder.CommandOUTPUT(Rolo, 1, 3, 10000));

            if (ASK200CommandBuilder.IsResponseSuccess(responseOut))
            { // return to central position to decrease waiting time
                tcp.Send(commandBuilder.CommandHOME());
                return true;
            }

            return false;
        }

        /// <summary>
        /// Does nothing when dispense photos are turned off in settings or either argument is null.
        /// Otherwise it sends PHOTO for camera 1 with light flag 1 and no subtitles.
        /// </summary>
        internal static void MakePickPhoto(TCPAgent tcp, ASK200CommandBuilder commandBuilder)
        {
            if (!NorteTorSettings.Instance.CreateDispensePhoto
                || tcp == null || commandBuilder == null)
            {
                return;
            }

            var file = GetPhotoFileName();

            VendingMachinesEventSource.Log.Info($"Creating photo '{file}' ...");
            tcp.Send(commandBuilder.CommandPHOTO(file, null, null, 1, 0, 1));
        }

        /// <summary>
        /// The state's integer value is sent as the flag for output ordinal 4; switching ON first
        /// blocks the calling thread for 1.5 seconds.
        /// </summary>
        internal static void SwitchLight(TCPAgent tcp, ASK200CommandBuilder commandBuilder, ASK200OutputState state)
        {
            if (tcp == null || commandBuilder == null)
            {
                return;
            }

            if (state == ASK200OutputState.ON)
            { // apply wait for led
                Thread.Sleep(1500);
            }

            tcp.Send(commandBuilder.CommandOUTPUT(Light, (int)state, 4, 0));
        }

        /// <summary>
        /// An open door blocks the pick, and so does a RoloOn value of true; a RoloOn of null or
        /// false allows it.
        /// </summary>
        public static bool AllowPick(ASK200StatusRec status, string name)
        {
            if (status.IsDoorOpened)
            {
                VendingMachinesEventSource.Log.Info($"{name}: Door open state is available. Close the door.");
                return false;
            }

            if (status.RoloOn != null)
            {
                if (status.RoloOn.Value)
                {
                    VendingMachinesEventSource.Log.Info($"{name}: Rolo open state is available. Wait for rolo to close.");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The name uses local time to the second, so two photos taken within the same second get
        /// the same file name.
        /// </summary>
        private static string GetPhotoFileName()
        {
            return "img" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".jpg";
        }
    }
}
