using System.Collections.Generic;
using ObvoTra;
using Xunit;

namespace ObvoTra.Tests
{
    public class NativeTests
    {
        // The encoders and the import/export code tell a step's kind by the first title prefix
        // its title contains, so no prefix may be empty or stand inside another.
        [Fact]
        public void StepTitlePrefixes_AreNonEmptyAndNoneContainsAnother()
        {
            List<string> prefixes = new List<string> { Native.KeyboardString[1], Native.KeyboardString[2], Native.TimeStr[0] };
            prefixes.AddRange(Native.MouseString[0..12]);
            foreach (string a in prefixes)
            {
                Assert.False(string.IsNullOrWhiteSpace(a));
                foreach (string b in prefixes)
                    Assert.True(ReferenceEquals(a, b) || !a.Contains(b), a + " contains " + b);
            }
        }
    }
}
