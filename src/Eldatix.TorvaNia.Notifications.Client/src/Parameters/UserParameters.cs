using System;

namespace Eldatix.TorvaNia.Notifications.Parameters
{
    public class TextParameter
    {
        public string Message { get; set; }
    }

    public class UserEmptyParameter
    {
        public string UserName { get; set; }
    }

    public class UserTextParameter : UserEmptyParameter
    {
        public string Message { get; set; }
    }

    public class UserCustomerParameter : CustomerParameter
    {
        public string UserName { get; set; }
    }

    public class UserDeviceParameter : DeviceParameter
    {
        public string UserName { get; set; }
    }

    public class UserObjectParameter : UserEmptyParameter
    {
        public object Data { get; set; }
    }

    public class UserObjectMessageParameter : UserObjectParameter
    {
        public string Message { get; set; }
    }

    public class UserNumberParameter : UserEmptyParameter
    {
        public int Number { get; set; }
    }

    public class UserNumberMessageParameter : UserNumberParameter
    {
        public string Message { get; set; }
    }

    public class UserEntityIdsParameter : UserEmptyParameter
    {
        public string[] Ids { get; set; }
    }

    public class UserScriptParameter : UserEmptyParameter
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }

    public class UserTaskParameter : UserEmptyParameter
    {
        public string TaskName { get; set; }

        public Guid TaskId { get; set; }
    }

    public class UserTaskObjectParameter : UserTaskParameter
    {
        public int CustomerId { get; set; }

        public object Data { get; set; }
    }

    public class TransactionIdParameter
    {
        public long TransactionId { get; set; }
    }
}
