// Stand-in for the Lantario ASK guard program ask_guard.exe (not the real program).
namespace Lantario.AskGuard
{
    public static class Program
    {
        /// <summary>
        /// The real guard watches the control program and sends reader texts to the adapter's
        /// window as WM_COPYDATA. Without card readers and window messages there is nothing to
        /// send, so the stand-in ends at once.
        /// </summary>
        public static void Main(string[] args)
        {
        }
    }
}
