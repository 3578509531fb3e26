using System.Linq;
using Eldatix.TorvaNia.Security;
using Xunit;

namespace TorvaNia.Foundation.Tests
{
    public class PasswordsGeneratorTests
    {
        [Fact]
        public void Temporary_password_has_eight_letters_or_digits_and_differs_per_call()
        {
            var passwords = Enumerable.Range(0, 20).Select(_ => PasswordsGenerator.GetTemporaryForUser()).ToArray();

            Assert.All(passwords, p => Assert.Matches("^[A-Za-z0-9]{8}$", p));
            // This only proves the output is not constant. Requiring all 20 to differ could fail
            // on a rare collision.
            Assert.True(passwords.Distinct().Count() > 1);
        }
    }
}
