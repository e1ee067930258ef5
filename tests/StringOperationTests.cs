using Xunit;

namespace M300Config.Tests
{
    public class StringOperationTests
    {
        [Theory]
        [InlineData("SN=A0009", "SN=A0010")]
        [InlineData("Az", "Ba")]
        [InlineData("Z", "1A")]
        [InlineData("a-", "b-")]
        [InlineData("", "1")]
        public void StringIncreaseOne_carries_across_digits_and_letters(string from, string to)
        {
            Assert.Equal(to, StringOperation.StringIncreaseOne(from));
        }

        [Theory]
        [InlineData("SN=A0010", "SN=A0009")]
        [InlineData("Ba", "Az")]
        [InlineData("A", "9Z")]
        [InlineData("b-", "a-")]
        [InlineData("", "9")]
        public void StringReducingOne_borrows_across_digits_and_letters(string from, string to)
        {
            Assert.Equal(to, StringOperation.StringReducingOne(from));
        }

        [Fact]
        public void StringIncrease_and_StringReducing_step_the_given_count()
        {
            Assert.Equal("A1001", StringOperation.StringIncrease("A0998", 3));
            Assert.Equal("A0998", StringOperation.StringReducing("A1001", 3));
        }
    }
}
