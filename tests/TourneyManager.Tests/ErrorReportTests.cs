/*
 * Checks that a startup value which cannot be read as a Boolean produces an error report on the
 * page, and that the app still handles later commands.
 */
using Xunit;

namespace TourneyManager.Tests
{
    public class ErrorReportTests
    {
        [Fact]
        public void AnEscapedErrorIsReportedToThePageAndTheAppGoesOn()
        {
            AppRun run = AppRun.Start("testMode=a\\b\"c");

            Assert.Contains("[Eval] throw new Error(\"Sorry, something unexpected happened", run.Output);
            // The expected text shows the backslash doubled and the double quote turned into a
            // single quote, so the value cannot end the quoted Error message early.
            Assert.Contains("String 'a\\\\b'c' was not recognized as a valid Boolean.", run.Output);
            Assert.Contains("\\n   at ", run.Output);
            Assert.DoesNotContain("[Unhandled]", run.Do("show"));
        }
    }
}
