using System;
namespace Galrito.CompactTalk.Framework.Drivers
{
    ///<summary>
    ///This class provides support for implementing device drivers.
    ///</summary>
    public abstract class BasicDriver
    {
        /// <summary>
        /// Connect, Reconnect and the port overload return null unless overridden. Callers need a
        /// null check before reading Status.
        /// </summary>
        public virtual IOConnectResult Connect()
        {
            return null;
        }

        public virtual IOConnectResult Connect(Int32 port)
        {
            return null;
        }

        public virtual void Disconnect()
        {
        }

        public virtual IOConnectResult Reconnect()
        {
            return null;
        }

        /// <summary>
        /// The one member every driver must supply. The new() constraint lets implementations
        /// create the result object themselves.
        /// </summary>
        public abstract T Execute<T>(IORequest request) where T : IORequestResult, new();

        /// <summary>
        /// Pushes a new file to the driver. There might be more than one file being written to the
        /// driver at any given time, it is a good idea to make your driver track them (use streams instead
        /// of regular files :)
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public virtual bool PushFile(string fileName)
        {
            // Both PushFile overloads report false until a driver overrides them.
            return false;
        }

        public virtual bool PushFile(string fileName, byte[] header)
        {
            return false;
        }

    };
}
