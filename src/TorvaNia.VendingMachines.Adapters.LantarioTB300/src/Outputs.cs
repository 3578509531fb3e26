/*
 * Drives machine outputs by sending single commands through the given TCP agent, each built by the
 * given CommandBuilder. This covers the OUTPUT channels, the dispense photo and the lights.
 */
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;
using System;
using System.Threading;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300
{
    class Outputs
    {
        /// <summary>
        /// Sends OUTPUT with id 3, activate 1 and timeout 7, and sends HOME only when that is
        /// acknowledged. The result reflects only the OUTPUT reply, since HOME's reply is not
        /// checked.
        /// </summary>
        internal static bool OpenRolo(TCPAgent tcp, CommandBuilder commandBuilder)
        {
            if (CommandBuilder.IsResponseSuccess(tcp.Send(commandBuilder.CommandOUTPUT(1, 3, 7))))
            {
                tcp.Send(commandBuilder.CommandHOME());
                return true;
            }
            return false;
        }

        /// <summary>
        /// Does nothing unless CreateDispensePhoto is enabled. The reply to PHOTO is not checked.
        /// </summary>
        internal static void MakePickPhoto(TCPAgent tcp, CommandBuilder commandBuilder)
        {
            if (!LantarioTB300Settings.Instance.CreateDispensePhoto || tcp == null || commandBuilder == null)
            {
                return;
            }
            var photoFile = GetPhotoFileName();
            VendingMachinesEventSource.Log.Info($"Creating photo '{photoFile}' ...");
            tcp.Send(commandBuilder.CommandPHOTO(photoFile, null, null, 1, 0));
        }

        /// <summary>
        /// Uses output id 4, with the enum value as activate. Switching OFF first blocks the
        /// calling thread for 1.5 seconds.
        /// </summary>
        internal static void SwitchMainLight(TCPAgent tcp, CommandBuilder commandBuilder, OutputSwitch state)
        {
            if (tcp == null || commandBuilder == null) return;

            if (state == OutputSwitch.OFF)
                Thread.Sleep(1500);
            tcp.Send(commandBuilder.CommandOUTPUT((int)state, 4, 0));
        }

        /// <summary>
        /// Works like SwitchMainLight but on output id 2.
        /// </summary>
        internal static void SwitchPositionLight(TCPAgent tcp, CommandBuilder commandBuilder, OutputSwitch state)
        {
            if (tcp == null || commandBuilder == null) return;

            if (state == OutputSwitch.OFF)
                Thread.Sleep(1500);
            tcp.Send(commandBuilder.CommandOUTPUT((int)state, 2, 0));
        }

        /// <summary>
        /// Uses local time to the second, so two photos taken in the same second get the same name.
        /// </summary>
        private static string GetPhotoFileName()
        {
            return "img" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".jpg";
        }
    }
}
