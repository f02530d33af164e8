/*
 * Passes only when TestForm.On reports that the form's window handle exists.
 */
using Xunit;

namespace MW3.Tests
{
    public class StartTests
    {
        [Fact]
        public void FormMainStarts()
        {
            Assert.True(TestForm.On(f => f.IsHandleCreated));
        }
    }
}
