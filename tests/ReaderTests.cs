/*
 * Runs the SDK against a CardReader across a socat pseudo-terminal pair made for each test, so
 * serial traffic goes through real ports without a device. The constructor waits up to five
 * seconds for socat's links. Dispose stops the SDK before closing the reader and killing socat.
 * Reader output goes to a synchronized writer that ReaderPrints polls under the same lock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Reader;
using Xunit;

namespace PRN0N1117.Tests
{
    /// <summary>
    /// The SDK on one end of a socat pseudo-terminal pair, the reader stand-in on the other.
    /// </summary>
    public class ReaderTests : IDisposable
    {
        private string Folder = Directory.CreateTempSubdirectory().FullName;

        private Process Socat;

        private StringWriter Printed = new StringWriter();

        private TextWriter Output;

        private CardReader Reader;

        private SDK Sdk;

        public ReaderTests()
        {
            string reader = Path.Combine(this.Folder, "reader");
            string host = Path.Combine(this.Folder, "host");
            this.Socat = Process.Start("socat", "pty,raw,echo=0,link=" + reader + " pty,raw,echo=0,link=" + host);
            Assert.True(ReaderTests.Within(5000, () => File.Exists(reader) && File.Exists(host)));
            // TextWriter.Synchronized locks on the writer it returns, so locking Output in
            // ReaderPrints keeps reads of Printed from overlapping the reader thread's writes.
            this.Output = TextWriter.Synchronized(this.Printed);
            this.Reader = new CardReader(reader, this.Output);
            this.Sdk = new SDK(host, 9600, 0, Path.Combine(this.Folder, "cards.mdb"));
        }

        public void Dispose()
        {
            // The SDK is stopped first, so its polling ends while the other end of the pair still
            // exists.
            this.Sdk.Stop();
            this.Reader.Dispose();
            this.Socat.Kill();
            this.Socat.WaitForExit();
            Directory.Delete(this.Folder, true);
        }

        /// <summary>
        /// Checks Condition every 20 ms and gives false once more than the given milliseconds pass
        /// without it holding; a condition that already holds returns true at once.
        /// </summary>
        private static bool Within(int Milliseconds, Func<bool> Condition)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            while (!Condition())
            {
                if (stopwatch.ElapsedMilliseconds > Milliseconds)
                {
                    return false;
                }
                Thread.Sleep(20);
            }
            return true;
        }

        private bool ReaderPrints(string Line)
        {
            return ReaderTests.Within(8000, () =>
            {
                lock (this.Output)
                {
                    return this.Printed.ToString().Contains(Line);
                }
            });
        }

        [Fact]
        public void Start_RaisesCardReceivedOnlyForCardsInTheList()
        {
            string source = Database.Create(Path.Combine(this.Folder, "source.mdb"));
            Card.Copy(source, new List<string> { "0000001234" });
            this.Sdk.Upload(source);
            this.Sdk.Load();
            ConcurrentQueue<string> received = new ConcurrentQueue<string>();
            this.Sdk.CardReceived += (sender, e) => received.Enqueue(e.Number);
            // 9999 is not in the loaded list and is queued first, so 1234 being the only number
            // received shows that the SDK filters cards instead of passing on every one.
            this.Reader.Present("0000009999");
            this.Reader.Present("0000001234");
            this.Sdk.Start();
            Assert.True(ReaderTests.Within(8000, () => received.Count > 0));
            Assert.Equal(new[] { "0000001234" }, received);
        }

        [Fact]
        public void Open_ReachesTheReaderAsRelayAndDelay()
        {
            // The relay command is issued before Start, and the test expects it to reach the
            // reader once polling runs.
            this.Sdk.Open(1, 300);
            this.Sdk.Start();
            Assert.True(this.ReaderPrints("relay 1 open for 300 ms"));
        }

        [Fact]
        public void Start_RightAfterStop_PollsAgain()
        {
            // Stop followed at once by Start must leave polling running, which Open reaching the
            // reader shows.
            this.Sdk.Start();
            this.Sdk.Stop();
            this.Sdk.Start();
            this.Sdk.Open(2, 100);
            Assert.True(this.ReaderPrints("relay 2 open for 100 ms"));
        }
    }
}
