/*
 * Checks how JSDCommand builds requests and reads replies. The name splits off at the first tab,
 * and a reply must echo the request's parameters before its result. A command sent over a
 * connection that is not up releases its waiter with false.
 */
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using JSD100MALib;
using JSD100MALib.Model;
using Xunit;

namespace JSD100MA.Tests
{
    public class JSDCommandTests
    {
        [Fact]
        public void RequestIsNameAndParametersSeparatedByTabsEndingInCR()
        {
            JSDCommand cmd = new JSDCommand(null, "jsd100.sys.geq\t1\t27\t\t-600");

            Assert.Equal("jsd100.sys.geq", cmd.Command);
            // The doubled tab makes an empty parameter, which ToCommandString drops, so the
            // request carries three fields plus CR.
            Assert.Equal("jsd100.sys.geq\t1\t27\t-600\r", cmd.ToCommandString());
        }

        [Fact]
        public void ReplyEchoesParametersThenCarriesTheResult()
        {
            JSDCommand cmd = new JSDCommand(null, "jsd100.sys.fader\t1");

            // The echo 1 matches the request's one parameter, leaving 550 as the result; text
            // after the first CR LF is not part of it.
            cmd.GetResponseParams("1\t550\r\nignored\r");

            Assert.Equal(new[] { "550" }, cmd.Result);
        }

        [Theory]
        [InlineData("Bad command\r")]
        [InlineData("2\t550\r")]
        [InlineData("\t\r")]
        public void BadCommandWrongEchoOrMissingEchoIsAResponseError(string reply)
        {
            JSDCommand cmd = new JSDCommand(null, "jsd100.sys.fader\t1");

            Assert.Throws<JSDResponseException>(() => cmd.GetResponseParams(reply));
        }

        [Fact]
        public async Task WaiterSeesFailureWhenTheConnectionIsDown()
        {
            // A connection that is not connected; its constructor needs an Auditorium (WPF).
            Connection connection = (Connection)FormatterServices.GetUninitializedObject(typeof(Connection));
            JSDCommand cmd = new JSDCommand(connection, "jsd100.sys.fader");

            typeof(JSDCommand).GetMethod("SendCommand", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(cmd, null);
            Task<bool> wait = Task.Run(() => cmd.WaitForResponse());

            // WaitForResponse runs on its own task, so a hang shows as the 2-second delay winning.
            Assert.Same(wait, await Task.WhenAny(wait, Task.Delay(2000)));
            Assert.False(await wait);
        }
    }
}
