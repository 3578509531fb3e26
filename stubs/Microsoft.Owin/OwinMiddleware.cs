// Stand-in for Microsoft.Owin's OwinMiddleware (not the real library).
namespace Microsoft.Owin
{
    using System.Threading.Tasks;

    public abstract class OwinMiddleware
    {
        protected OwinMiddleware(OwinMiddleware next)
        {
            Next = next;
        }

        protected OwinMiddleware Next { get; set; }

        public abstract Task Invoke(IOwinContext context);
    }
}
