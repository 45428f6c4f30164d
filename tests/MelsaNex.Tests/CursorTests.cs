/*
 * Checks that the cursor type manager reads the host's true-colour flag each time it is asked, and
 * does not fix the value when it is created.
 */
using TeltaTro.MelsaNex.CursorType;
using Xunit;

namespace MelsaNex.Tests
{
    public class CursorTests
    {
        [Fact]
        public void TheCursorTypeFollowsTheHostsTrueColourFlag()
        {
            Module1.CreateCursorTypeManager();
            try
            {
                Assert.True(InputUtility.CursorType.GetTrueColorCursorVal());
                Module1.HostTrueColorCursors = 0;
                Assert.False(InputUtility.CursorType.GetTrueColorCursorVal());
            }
            finally
            {
                // The flag lives in shared Module1 state, so it is set back to 1 for other tests.
                Module1.HostTrueColorCursors = 1;
            }
        }
    }
}
