// ReSharper disable InconsistentNaming
namespace TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol
{
    internal class AnswerResponseContent : Content
    {
        /// <summary>
        /// Static, so every AnswerResponseContent shares one properties dictionary, which the base
        /// class reaches through the Properties override.
        /// </summary>
        private static ElementBase.PropertiesDictionary _properties;

        private int _Id;
        private int _Answer;
        private long? _Size;
        private ElementList<Error, TbDataRoot, AnswerResponseContent> _Errors;

        public int Id
        {
            get => _Id;
            // Each scalar setter stores the value and then calls SetChanged, so any assignment
            // marks the element changed, even one that repeats the current value.
            set
            {
                _Id = value;
                SetChanged();
            }
        }

        public int Answer
        {
            get => _Answer;
            set
            {
                _Answer = value;
                SetChanged();
            }
        }

        public long? Size
        {
            get => _Size;
            set
            {
                _Size = value;
                SetChanged();
            }
        }

        public ElementList<Error, TbDataRoot, AnswerResponseContent> Errors
        {
            get => _Errors;
            // The setter is private, so the list is only replaced from inside the class;
            // Initialize creates it, and every new list goes straight to InitializeElementItem.
            private set
            {
                _Errors = value;
                InitializeElementItem(_Errors);
            }
        }

        protected override ElementBase.PropertiesDictionary Properties
        {
            get => _properties;
            set => _properties = value;
        }

        protected override void Initialize()
        {
            // The element name is lower-cased, so the list is named "errors".
            Errors = new ElementList<Error, TbDataRoot, AnswerResponseContent>("Errors".ToLowerInvariant());
        }
    }
}
