/*
 * Named request telegrams built on TelegramBuilder. Each public method writes the address, the
 * request type, a fresh sequence number and a macro name, then its parameters, and returns the
 * finished text from Build. Each call therefore advances the shared sequence counter by one.
 */
namespace TorvaNia.VendingMachines.Adapters.HanelLift.Telegrams
{
    internal static class TelegramBuilderExtensions
    {
        private static TelegramBuilder AppendRequestType(this TelegramBuilder builder)
        {
            return builder.AppendType(TelegramType.Request);
        }

        private static TelegramBuilder AppendParameterEnableInformationTelegram(this TelegramBuilder builder)
        {
            // PM14 set to 1 is added only to get_shelf and store_shelf requests.
            return builder.AppendParameter(14, 1);
        }

        /// <summary>
        /// Null values add nothing, so unset optional get_shelf arguments are left out of the
        /// telegram instead of being sent as empty parameters.
        /// </summary>
        private static TelegramBuilder AppendParameter(this TelegramBuilder builder, int number, int? value)
        {
            if (!value.HasValue)
            {
                return builder;
            }

            return builder.AppendParameter(number, value.Value);
        }

        private static TelegramBuilder AppendTextParameter(this TelegramBuilder builder, int number, string value, int textLengthLimit = 30)
        {
            if (string.IsNullOrEmpty(value))
            {
                return builder;
            }
            else
            {
                // Null or empty text is skipped, and longer text is cut to 30 characters.
                // TelegramBuilder.AppendParameter then turns any '$' into a space, because the
                // parser splits telegram fields on '$'.
                return builder.AppendParameter(number, value.Length > textLengthLimit ? value.Substring(0, textLengthLimit) : value);
            }            
        }

        public static string GetShelf(
            this TelegramBuilder builder,
            string liftNo,
            short accessPointNo,
            short shelfNo,
            short? shelfCompartmentsWidth = null,
            short? shelfCompartmentsDepth = null,
            short? compartmentX = null,
            short? compartmentY = null,
            short? compartmentWidth = null,
            short? compartmentDepth = null,
            string text1 = null,
            string text2 = null,
            string text3 = null,
            string text4 = null,
            short? pickOLightXMillimeters = null,
            short? pickOLightYMillimeters = null)
        {
            // Parameter numbers do not follow argument order: the compartment box goes to PM2–PM5,
            // the texts to PM6–PM9, the shelf grid size to PM10–PM11 and the pickOLight values to
            // PM12–PM13. shelfNo, a short, binds to the instance AppendParameter(int, int), while
            // the short? arguments bind to the extension taking int?. Example: with only shelfNo 5
            // the tail reads '$macro=get_shelf$PM1=5$PM14=1$\r\n'.
            return builder
               .AppendAddress(liftNo, accessPointNo)
               .AppendRequestType()
               .AppendSequenceNumber()
               .AppendMacro("get_shelf")
               .AppendParameter(1, shelfNo)
               .AppendParameter(2, compartmentX)
               .AppendParameter(3, compartmentY)
               .AppendParameter(4, compartmentWidth)
               .AppendParameter(5, compartmentDepth)
               .AppendTextParameter(6, text1)
               .AppendTextParameter(7, text2)
               .AppendTextParameter(8, text3)
               .AppendTextParameter(9, text4)
               .AppendParameter(10, shelfCompartmentsWidth)
               .AppendParameter(11, shelfCompartmentsDepth)
               .AppendParameter(12, pickOLightXMillimeters)
               .AppendParameter(13, pickOLightYMillimeters)
               .AppendParameterEnableInformationTelegram()
               .End()
               .Build();
        }

        /// <summary>
        /// store_shelf takes only the address and PM14; it names no shelf.
        /// </summary>
        public static string StoreShelf(this TelegramBuilder builder, string liftNo, short accessPointNo)
        {
            return builder
               .AppendAddress(liftNo, accessPointNo)
               .AppendRequestType()
               .AppendSequenceNumber()
               .AppendMacro("store_shelf")
               .AppendParameterEnableInformationTelegram()
               .End()
               .Build();
        }

        /// <summary>
        /// read_status, read_status_lift_features and delete_comp_display carry no parameters at
        /// all, not even PM14.
        /// </summary>
        public static string ReadStatus(this TelegramBuilder builder, string liftNo, short accessPointNo)
        {
            return builder
                 .AppendAddress(liftNo, accessPointNo)
                 .AppendRequestType()
                 .AppendSequenceNumber()
                 .AppendMacro("read_status")
                 .End()
                 .Build();
        }

        public static string ReadStatusLiftFeatures(this TelegramBuilder builder, string liftNo, short accessPointNo)
        {
            return builder
                 .AppendAddress(liftNo, accessPointNo)
                 .AppendRequestType()
                 .AppendSequenceNumber()
                 .AppendMacro("read_status_lift_features")
                 .End()
                 .Build();
        }

        public static string ClearDisplay(this TelegramBuilder builder, string liftNo, short accessPointNo)
        {
            return builder
                 .AppendAddress(liftNo, accessPointNo)
                 .AppendRequestType()
                 .AppendSequenceNumber()
                 .AppendMacro("delete_comp_display")
                 .End()
                 .Build();
        }
    }
}
