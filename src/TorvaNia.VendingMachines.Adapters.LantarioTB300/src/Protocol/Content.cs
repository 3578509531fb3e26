/*
 * Base for message content elements, all named "content" (sealed); Cast<T> returns this as T, or
 * null when the type does not match.
 */
namespace TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol
{
    internal abstract class Content : ElementBase<TbDataRoot, TbDataRoot>
    {
        public const string ElementName = "content";

        protected Content()
        {
        }

        protected sealed override string GetElementName()
        {
            return ElementName;
        }

        public T Cast<T>() where T : Content => this as T;
    }
}
