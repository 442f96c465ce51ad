/*
 * Checks string helpers: null and empty detection, As<T> conversion that gives 0 for an int when
 * the text is null or unparseable, and Fix, which cuts or pads text to a set length.
 */
using Sparrow.Extensions;
using Xunit;

namespace Sparrow.Tests
{
    public class StringExtensionsTests
    {
        [Fact]
        public void IsNullOrEmptyAndAs()
        {
            Assert.True(((string)null).IsNullOrEmpty());
            Assert.True("".IsNullOrEmpty());
            Assert.False("a".IsNullOrEmpty());

            Assert.Equal(42, "42".As<int>());
            Assert.Equal(0, "abc".As<int>());
            Assert.Equal(0, ((string)null).As<int>());
        }

        [Fact]
        public void FixCutsKeepsOrPads()
        {
            Assert.Equal("abcd", "abcdef".Fix(4));
            Assert.Equal("abc", "abc".Fix(3));
            // Short text is padded on the right with '0' characters until it reaches the length.
            Assert.Equal("abc00", "abc".Fix(5));
        }
    }
}
