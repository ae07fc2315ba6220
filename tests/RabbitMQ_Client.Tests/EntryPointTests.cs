/*
 * Runs EntryPoint and EntryPoint2 through init(), start() and stop() as the host does, using
 * in-memory settings and a console logger. The first test feeds typed lines through Console.In and
 * captures Console.Out in m_output. It polls that output until each expected receive line shows
 * up, then checks the lines' counts. StartThenStop runs start() on its own thread because start()
 * is expected to keep running until stop().
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using vs.com.dalbero.evdalor.telrerel.dci.ped.impl;
using Xunit;

namespace vs.com.galretro.dds.rabbitmq.client.tests
{
    // One class: the tests redirect the console, so they must not run in parallel.
    public class EntryPointTests
    {
        private readonly StringWriter m_output = new StringWriter();

        // The settings of stubs/DCI/App.config, as the host hands them on.
        private static DCIConfiguration Configuration()
        {
            DCIConfiguration conf = new DCIConfiguration();
            conf.GlobalParamMap["rabbitmq.server.address"] = "amqp://localhost:5672/";
            conf.GlobalParamMap["rabbitmq.server.account"] = "guest";
            conf.GlobalParamMap["rabbitmq.server.password"] = "guest";
            return conf;
        }

        // Runs start() as the host does, checks that it heartbeats until stop(), and returns what start() returned.
        private static bool StartThenStop(DCIApplicationBase app)
        {
            // Set by the worker thread and read only after Join, which makes the write visible
            // here.
            bool started = false;
            Thread thd = new Thread(() => started = app.start());
            thd.Start();
            Thread.Sleep(1000);
            // If start() returned within the first second, the thread is dead and the test fails.
            Assert.True(thd.IsAlive);
            app.stop();
            // A false result means start() had not returned ten seconds after stop().
            Assert.True(thd.Join(10000));
            return started;
        }

        [Fact]
        public void EntryPointSendsTypedLinesAlternatelyForwardAndBackward()
        {
            // Each pattern must match exactly once in the final output, and a Que11 line may carry
            // either (A) or (B).
            string[] once = { @"Que11 \([AB]\) receive > first", "Que12 receive > first", "Que21 receive > second",
                              "Que12 receive > second", @"Que11 \([AB]\) receive > third", "Que12 receive > third" };
            // These pairings must not occur: first and third never reach Que21, and second never
            // reaches Que11.
            string[] never = { "Que21 receive > first", "Que11 .* > second", "Que21 receive > third" };
            TextWriter stdout = Console.Out;
            // Four input lines, one of them blank, while the patterns name only the three
            // non-blank ones.
            Console.SetIn(new StringReader("first\n\nsecond\nthird\n"));
            Console.SetOut(m_output);
            string text;
            try
            {
                EntryPoint app = new EntryPoint(Configuration(), new DCIConsoleLog());
                Assert.True(app.init());
                // Polls at most 200 times at 100 ms, about 20 s, and on timeout goes on so that
                // the final asserts fail.
                for (int i = 0; i < 200 && !Array.TrueForAll(once, p => Regex.IsMatch(Read(), p)); i++)
                    Thread.Sleep(100);
                Assert.True(StartThenStop(app));
                text = Read();
            }
            finally
            {
                // Restored in finally so that a failed assertion does not leave later output going
                // to m_output.
                Console.SetOut(stdout);
            }
            Assert.All(once, p => Assert.Single(Regex.Matches(text, p)));
            Assert.All(never, p => Assert.DoesNotMatch(p, text));
            Assert.Contains("EntryPoint.Intertimer_Tick(): down.", text);
        }

        // Console.SetOut wraps the writer in one that locks itself while it writes.
        private string Read()
        {
            // Taking the same lock the writers take keeps ToString from reading the buffer in the
            // middle of a write.
            lock (Console.Out)
                return m_output.ToString();
        }

        [Fact]
        public void EntryPoint2LivesFromInitToStop()
        {
            // Only checks that init() succeeds and start() runs until stop(), without looking at
            // any output.
            EntryPoint2 app = new EntryPoint2(Configuration(), new DCIConsoleLog());
            Assert.True(app.init());
            Assert.True(StartThenStop(app));
        }
    }
}
