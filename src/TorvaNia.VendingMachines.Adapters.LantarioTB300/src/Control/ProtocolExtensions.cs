using System;
using System.Linq;
using System.Net.Sockets;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;
using TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300.Control
{
#pragma warning disable CA1031 // Do not catch general exception types

    /// <summary>
    /// Provides extensions to be used to speak with Lantario TB 300 control board
    /// </summary>
    internal static class ProtocolExtensions
    {
        /// <summary>
        /// Receives the response from Lantario TB to a specific command that has been sent
        /// </summary>
        /// <param name="command">The command for which to expect reply</param>
        /// <param name="clientSocket">The client socket from which to receive data</param>
        /// <param name="protocol">The protocol to be used to decompile binary data received</param>
        /// <param name="dataReceiver">The callback that must be invoked in order to retrieve the data received</param>
        /// <param name="timeout">Optional timeout in milliseconds within which to wait for response</param>
        /// <returns>Returns the response to specified command</returns>
        public static TbDataRoot GetResponse(this TbDataRoot command, Socket clientSocket, ProtocolCompiler protocol, Func<byte[]> dataReceiver, int? timeout = null)
            => GetResponse(command, () => clientSocket.Available > 0, protocol, dataReceiver, timeout);

        /// <summary>
        /// Receives the response from Lantario TB to a specific command that has been sent
        /// </summary>
        /// <param name="command">The command for which to expect reply</param>
        /// <param name="socketDataAvailable">The callback that must be invoked to check if there is data available to read from underlying socket</param>
        /// <param name="protocol">The protocol to be used to decompile binary data received</param>
        /// <param name="dataReceiver">The callback that must be invoked in order to retrieve the data received</param>
        /// <param name="timeout">Optional timeout in milliseconds within which to wait for response</param>
        /// <returns>Returns the response to specified command</returns>
        internal static TbDataRoot GetResponse(this TbDataRoot command, Func<bool> socketDataAvailable, ProtocolCompiler protocol, Func<byte[]> dataReceiver, int? timeout = null)
        {
            // Check whether we're getting response for command or auto-discovery (which BTW is the same but with a single retry expected)
            if (command.Content is CommandContent commandContent)
            {
                // The command sent is AUTODISCOVERY? In this case the expected response is to have
                // as much boards as provided in SEQ attribute of the command (in theory daisy chain should have
                // the same count of connected boards). We don't check that, we expect to receive just the layout
                // of all boards connected and we'll do proper checks afterwards
                if (string.Equals(commandContent.Command, "LAYOUT", StringComparison.Ordinal))
                {
                    // Do not use a timeout for auto-discovery, just do the request and wait for one or multiple
                    // LAYOUT responses to be received
                    return Retry(attempt =>
                    {
                        // In case we have to deliver the response to Auto-discovery command, it could happen not all
                        // boards are already up and running when the message is sent, so we must wait and retry too
                        if (attempt > 1)
                        {
                            // From the second attempt on, wait up to 5 s for data, polling every
                            // 10 ms. The first attempt reads at once.
                            var expiration = DateTimeOffset.UtcNow.AddSeconds(5);
                            while (!socketDataAvailable() && DateTimeOffset.UtcNow < expiration)
                            {
                                // And we sleep 10ms waiting for at least one board to respond
                                System.Threading.Thread.Sleep(10);
                            }

                            // If there is still no response, we consider the command failed and exiting
                            if (!socketDataAvailable())
                            {
                                // With retries: 1 there is no later attempt, so discovery returns
                                // null here.
                                return null;
                            }
                        }

                        // Read all the data that has been received
                        TryDeserializeData(dataReceiver(), protocol, out var responses);

                        // Attempt to find the last layout response received, which will contain cumulated result for all the boards
                        return responses?.LastOrDefault(x => x.Content is LayoutResponseContent);
                    }, retries: 1);
                }

                // Wait for the answer back, which would carry ID of the command originated, within the timeout if provided. There will be
                // typically a first response capturing the command receipt and a second one with command result. If no timeout has been provided
                // we retry a few times, anyway the caller is in charge for the timeout selected for maximum responsiveness (especially for commands
                // with explicit reply)
                var commandResponse = Retry(_ =>
                {
                    // Each attempt takes whatever dataReceiver returns and looks for the ANSWER
                    // whose Id matches the command.
                    TryDeserializeData(dataReceiver(), protocol, out var responses);
                    var response = responses?.FirstOrDefault(x => x.Content is AnswerResponseContent acr && acr.Id == commandContent.Id);
                    // An ANSWER with another Id belongs to an earlier command and leaves the result
                    // null, as do frames with no ANSWER, so the loop goes on.

                    // With a timeout, retries is null and only the deadline limits the attempts.
                    // Without one, retries 3 allows at most four attempts.
                    return response;
                }, retries: timeout.HasValue ? (int?)null : 3, timeout: timeout);

                // Only return the command response if it matches the command ID sent
                return commandResponse?.Content is AnswerResponseContent answerResponse
                       && answerResponse.Id == commandContent.Id
                       ? commandResponse
                       : null;
            }
            else
            {
                // Other content types get a single read with no retry. The result is null when
                // nothing was received or parsing failed.
                TryDeserializeData(dataReceiver(), protocol, out var responses);

                // For all others commands the last response received would tell about command failed or succeeded
                return responses?.LastOrDefault();
            }
        }

        /// <summary>
        /// Attemps to deserialzie the raw data received from TB control board
        /// </summary>
        /// <param name="rawData">The raw data received from TB</param>
        /// <param name="data">Out parameter that will contain the typed responses if data could be parsed</param>
        public static bool TryDeserializeData(this byte[] rawData, ProtocolCompiler protocol, out TbDataRoot[] data)
        {
            try
            {
                // Null or empty input returns true with data null, so callers test data rather
                // than the return value.
                data = protocol.Decompile<TbDataRoot>(rawData);
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, framing FormatException included, is logged and swallowed, and
                // data is left null.
                data = null;
                VendingMachinesEventSource.Log.Info($"LantarioTB300Adapter: unable to parse received data:{Environment.NewLine}{ex}");
            }

            return false;
        }

        /// <summary>
        /// Executes the specified function until it returns a result or both retries and timeout are exhausted
        /// </summary>
        /// <param name="function">The function to execute</param>
        /// <param name="retries">Optionally the amount of retries to do</param>
        /// <param name="timeout">Optionally the amount of timeout in milliseconds within which the function is executed again</param>
        /// <returns>Returns the result of the function, or null if none could be obtained</returns>
        private static TbDataRoot Retry(Func<int, TbDataRoot> function, int? retries = null, int? timeout = null)
        {
            // With no timeout the deadline goes unused, because the loop only tests it when
            // timeout has a value.
            DateTimeOffset expiration = timeout.HasValue ? DateTimeOffset.UtcNow.AddMilliseconds(timeout.Value) : DateTimeOffset.MaxValue;

            var attempt = 1;
            // The first call is always made, with attempt 1, before retries or the deadline are
            // checked.
            TbDataRoot result = function(attempt);
            // While retries remain, the deadline test is skipped. A null retries stays null after
            // the decrement and compares false. Attempts run back to back with no delay, so the
            // function itself sets the pace. With retries 3 and no timeout, attempts run from 1 to
            // 4.
            while (result == null && (retries-- > 0 || (timeout.HasValue && DateTimeOffset.UtcNow < expiration)))
            {
                result = function(++attempt);
            }

            return result;
        }
    }
}
