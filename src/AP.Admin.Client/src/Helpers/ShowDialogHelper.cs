/*
 * Lets code show a yes/no confirmation through a function supplied by the UI; that function must
 * be assigned before ShowMessageConfirmation is called.
 */
using System;

namespace Eldatix.CD.Admin.Client.Helpers
{
    public static class ShowDialogHelper
    {
        private static Func<string, string, bool> _showMessageConfirmationFunction;
        public static Func<string, string, bool> ShowMessageConfirmationFunction { set { _showMessageConfirmationFunction = value; } }

        public static bool ShowMessageConfirmation(string message, string caption)
        {
            return _showMessageConfirmationFunction.Invoke(message, caption);
        }
    }
}
