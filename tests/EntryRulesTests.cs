using System.Text.RegularExpressions;
using Xunit;

namespace Agilent.Aria.SQLServerInstallWrapper.Tests
{
    /// <summary>
    /// Tests the entry rules that OpenInstallPageExecute applies before the install page opens.
    /// </summary>
    public class EntryRulesTests
    {
        /// <summary>
        /// An instance name must start with a letter and hold no space.
        /// </summary>
        [Fact]
        public void InstanceNameRule()
        {
            Regex e = new Regex(MainWindowViewModel.INSTANCENAME_REGEXPRESSION);

            Assert.Matches(e, "AriaDatabase");
            Assert.DoesNotMatch(e, "1db");
            Assert.DoesNotMatch(e, "my db");
        }

        /// <summary>
        /// A strong password has an uppercase letter, a lowercase letter, a digit and 8 characters.
        /// </summary>
        [Fact]
        public void StrongPasswordRule()
        {
            Regex d = new Regex(MainWindowViewModel.PASSWORD_REGEXPRESSION);

            Assert.Matches(d, "Passw0rd");
            Assert.DoesNotMatch(d, "passw0rd");
            Assert.DoesNotMatch(d, "PASSW0RD");
            Assert.DoesNotMatch(d, "Password");
            Assert.DoesNotMatch(d, "Pa55w0r");
        }
    }
}
