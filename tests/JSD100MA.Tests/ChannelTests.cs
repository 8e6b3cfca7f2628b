/*
 * Checks one rule of Channel: after SetDefault with Left, a channel made for the left side takes
 * the name CH1.
 */
using JSD100MALib.Model;
using Xunit;

namespace JSD100MA.Tests
{
    public class ChannelTests
    {
        [Fact]
        public void SetDefaultNamesTheLeftChannel()
        {
            Channel channel = new Channel(Channel.Channels.Left);

            channel.SetDefault(Channel.Channels.Left);

            Assert.Equal("CH1", channel.Name);
        }
    }
}
