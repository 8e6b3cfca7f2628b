/*
 * Wraps one tab-separated device command: the constructor splits the text into a command name and
 * parameters, and ToCommandString rebuilds it for sending. SendCommand sends it over the
 * Connection, reads the reply and passes it to GetResponseParams, which expects the reply's first
 * line to echo every parameter in order and keeps any fields after those as Result. SendCommand
 * then records elapsed Time and success and sets an auto-reset event, so a thread blocked in
 * WaitForResponse wakes and reads the outcome. On success it also raises ResponseReceived.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSD100MALib.Model;
using System.Threading;

namespace JSD100MALib
{
    public class JSDCommand
    {
        #region Constants
        /// <summary>
        /// Milliseconds, as Thread.Sleep takes them; this pause stands in for a read when
        /// NoResponseExpected is set.
        /// </summary>
        private const int _noResponseWait = 300;
        /// <summary>
        /// Milliseconds to wait before the single allowed retry of a failed read.
        /// </summary>
        private const int _retryWait = 3000;
        #endregion

        #region Class members
        private readonly Model.Connection _connection;
        private String _command;
        TimeSpan _span;
        List<string> _params = new List<string>();
        List<string> _result = new List<string>();
        /// <summary>
        /// Auto-reset, so each Set releases one waiter and then clears; a second WaitForResponse
        /// call blocks until another send completes.
        /// </summary>
        AutoResetEvent _completed = new AutoResetEvent(false);
        bool _shouldRetryRead;
        bool _noResponseExpected;
        bool _success;
        #endregion

        #region Construction / destruction
        public JSDCommand(Model.Connection connection, String command)
        {
            _connection = connection;

            // Split out command, and parameters from the string.
            List<string> splits = new List<string>(command.Split("\t".ToCharArray(), StringSplitOptions.RemoveEmptyEntries));

            var token = splits.GetEnumerator();

            // Example: "SET\tA\t1" gives command "SET" and parameters "A" and "1". An empty or
            // all-tab string leaves MoveNext false, so _command becomes null.
            token.MoveNext();

            _command = token.Current;

            while (token.MoveNext())
            {
                // All remaining members are parameters.
                _params.Add(token.Current);
            }
        }
        #endregion


        #region Members
        public String ToCommandString()
        {
            string ret = _command;

            // iterate through the parameters...
            foreach (string param in _params)
            {
                // Example: "SET" with parameters "A" and "1" becomes "SET\tA\t1\r".
                ret += "\t" + param;
            }

            // add terminator...
            ret += "\r";

            return ret;
        }

        private string TimeStamp()
        {
            return DateTime.Now.ToString("mm:ss.fff") + "\t";
        }

        public void GetResponseParams(String response)
        {
            try
            {
                // Split the response out by carriage return.  If it's empty or there was an error then deal with it.
                string[] splits = response.Split("\r".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                // A reply that is empty or only carriage returns yields a single empty result
                // rather than an error.
                if (splits.Length == 0)
                {
                    _result.Add("");
                    return;
                }

                // Only the first line is parsed; any further lines in the reply are ignored.
                string firstLine = splits[0];

                if (firstLine.Contains("Bad command"))
                {
                    string msg = String.Format(Properties.Resources.CommandNotRecognized, _command);

                    throw new JSD100MALib.Model.JSDResponseException(msg);
                }

                // Split out command, and parameters from the string.  When this
                // function completes then the string should only contain result
                // parameters or an error.
                List<string> tokens = new List<string>(firstLine.Split("\t".ToCharArray(), StringSplitOptions.RemoveEmptyEntries));

                var token = tokens.GetEnumerator();

                #region Verify the Parametes, if any
                if (_params.Count > 0)
                {
                    int i = 0;
                    foreach (string param in _params)
                    {
                        // The reply's leading fields must echo the sent parameters in order; the
                        // command name itself is not expected in the reply. If the reply has fewer
                        // fields than parameters, Current is null, Trim throws, and the general
                        // catch below reports a malformed response.
                        token.MoveNext();

                        // Only the reply field is trimmed before the comparison.
                        if (param != token.Current.Trim())
                        {
                            string err = String.Format(JSD100MALib.Properties.Resources.VerifyParameterMismatch, 
                                _command, i.ToString(), param, i.ToString(), token.Current);

                            throw new JSD100MALib.Model.JSDResponseException(err);
                        }

                        ++i;
                    }
                }
                #endregion

                // Example: parameters "A" and "1" with reply "A\t1\t42\r" leave Result holding
                // "42". Results are appended, so sending again adds to the same list.
                while (token.MoveNext())
                {
                    // All remaining members are results from the JSD 100MA.
                    _result.Add(token.Current);
                }
            }
            catch (JSD100MALib.Model.JSDResponseException)
            {
                // The bad-command and parameter-mismatch errors built above keep their own message.
                throw;
            }
            catch
            {
                // Any other failure while parsing is reported as a malformed response naming this
                // command.
                string err = String.Format(JSD100MALib.Properties.Resources.MalformedDeviceResponse, _command);

                throw new JSD100MALib.Model.JSDResponseException(err);
            }
        }


        internal void SendCommand()
        {
            int retries = 0;
            string response = null;

            DateTime startTime = new DateTime(DateTime.Now.Ticks);

            while (true)
            {
                // is connected to device...
                try
                {
                    // The event is set so a thread blocked in WaitForResponse wakes and sees failure.
                    if (!_connection.Connected)
                    {
                        _success = false;
                        _completed.Set();
                        return;
                    }

                    // The command goes out only on the first pass; a retry only reads again.
                    if (retries == 0)
                        _connection.Send(this.ToCommandString());

                    if (NoResponseExpected)
                    {
                        // Success is assumed after the pause. The flag is cleared, so a later send
                        // of the same object waits for a reply.
                        Thread.Sleep(_noResponseWait);
                        NoResponseExpected = false;
                        response = "0\r";
                        _connection.watchdog();
                        break; // exiting because no response is attachec.
                    }
                    else
                    {
                        _connection.Read(ref response);

                        GetResponseParams(response);

                        _connection.watchdog();
                    }
                }
                catch (JSDResponseException e)
                {
                    // Device-level errors are not retried; Time and failure are recorded before
                    // rethrowing.
                    _span = DateTime.Now - startTime;
                    _success = false;
                    _completed.Set();
                    throw e;
                }
                catch (Exception e)
                {
                    // Other failures, such as read errors, get one retry after the wait when
                    // ShouldRetryRead is set; otherwise the connection is told of the failure.
                    if (retries < 1 && ShouldRetryRead)
                    {
                        Thread.Sleep(_retryWait);
                        ++retries;
                    }
                    else
                    {
                        _connection.commfail();

                        _span = DateTime.Now - startTime;

                        _success = false;
                        _completed.Set();
                        throw e;
                    }
                    
                    // Loops back with retries above zero, so Send is skipped.
                    continue;
                }
                break;
            }

            _span = DateTime.Now - startTime;
            _success = true;
            _completed.Set();

            // Copying the event to a local keeps it from becoming null if the last subscriber
            // leaves between the check and the call.
            ResponseReceivedHandler handler = ResponseReceived;
            if (null != handler)
                handler(this, new EventArgs());

            return;
        }

        /// <summary>
        /// This function waits for the command to complete as signaled by the SendCommand(..) function
        /// </summary>
        /// <returns></returns>
        public bool WaitForResponse()
        {
            // WaitOne with no timeout blocks until SendCommand sets the event.
            if (!_completed.WaitOne())
                return false;

            return _success;
        }

        #endregion

        #region Members
        public String Command
        {
            get { return _command; }
        }
        public List<String> Result
        {
            get { return _result; }
        }

        public bool ShouldRetryRead
        {
            get { return _shouldRetryRead; }
            set { _shouldRetryRead = value; }
        }

        public bool NoResponseExpected
        {
            get { return _noResponseExpected; }
            set { _noResponseExpected = value; }
        }

        /// <summary>
        /// Set on every completion except the not-connected exit, where it keeps its previous
        /// value.
        /// </summary>
        public TimeSpan Time
        {
            get { return _span; }
        }
        #endregion

        #region Event handling
        public delegate void ResponseReceivedHandler(object sender, EventArgs e);
        public event ResponseReceivedHandler ResponseReceived;
        #endregion
    }
}
