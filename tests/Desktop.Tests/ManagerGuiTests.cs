using Eldatix.CD.Manager.Gui.Helpers;
using Xunit;

namespace Desktop.Tests
{
    public class ManagerGuiTests
    {
        [Fact]
        public void Database_password_must_be_long_not_a_banned_term_and_mix_three_character_classes()
        {
            // "Blue7horse" has 10 characters and mixes upper case, lower case and digits, so it
            // passes. "Blue7hor" has the same mix at 8 characters and fails on length alone.
            Assert.True(AccessibilityHelper.PasswordIsStrongEnough("Blue7horse"));
            Assert.False(AccessibilityHelper.PasswordIsStrongEnough("Blue7hor"));
            // This one is long enough but uses only two character classes.
            Assert.False(AccessibilityHelper.PasswordIsStrongEnough("bluehorse99"));
            Assert.False(AccessibilityHelper.PasswordIsStrongEnough("ADMINISTRATOR"));
            Assert.False(AccessibilityHelper.PasswordIsStrongEnough("   "));
        }

        [Fact]
        public void Unreachable_database_server_is_reported_inaccessible()
        {
            // Port 1 on loopback refuses the connection, and Connect Timeout=2 caps the wait at
            // two seconds.
            var result = AccessibilityHelper.DatabaseServerIsAccessible("Data Source=127.0.0.1,1;Initial Catalog=x;User ID=u;Password=p;Connect Timeout=2");

            Assert.Equal(DatabaseServerConnectivity.Inaccessible, result);
        }
    }
}
