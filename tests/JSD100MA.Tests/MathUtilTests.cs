/*
 * Checks MathUtil's range handling on 20..40: a step up from 40 or down from 20 stays at that end,
 * and unparseable text such as 4a gives the minimum.
 */
using JSD100MA.DefaultSkin.Controls;
using Xunit;

namespace JSD100MA.Tests
{
    public class MathUtilTests
    {
        [Fact]
        public void StepsStopAtTheEndsOfTheRange()
        {
            Assert.Equal(40, MathUtil.IncrementDecrementNumber("40", 20, 40, true));
            Assert.Equal(20, MathUtil.IncrementDecrementNumber("20", 20, 40, false));
        }

        [Fact]
        public void TextThatDoesNotParseIsClampedIntoTheRange()
        {
            Assert.Equal(20, MathUtil.ValidateNumber("4a", 20, 40));
        }
    }
}
