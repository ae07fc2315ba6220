// Stand-in for the DCI host program: hands the application its settings from App.config, calls init() and start(), and stop() on Ctrl+C.
using System;
using System.Collections.Generic;
using System.Configuration;
using vs.com.dalbero.evdalor.telrerel.dci.ped.itf;

namespace vs.com.dalbero.evdalor.telrerel.dci.ped.impl
{
    public class DCIConfiguration : IDCIConfiguration
    {
        private readonly Dictionary<string, object> m_params = new Dictionary<string, object>();

        public Dictionary<string, object> GlobalParamMap { get { return m_params; } }
    }

    public class DCIConsoleLog : IDCILog
    {
        public void log(int level, string message)
        {
            Console.Out.WriteLine("[{0}] {1}", level, message);
        }
    }

    public static class DCIHost
    {
        // args[0]: the application's assembly-qualified type name.
        public static void Main(string[] args)
        {
            DCIConfiguration conf = new DCIConfiguration();
            foreach (string key in ConfigurationManager.AppSettings)
                conf.GlobalParamMap[key] = ConfigurationManager.AppSettings[key];

            DCIApplicationBase app = (DCIApplicationBase)Activator.CreateInstance(Type.GetType(args[0], true), conf, new DCIConsoleLog());
            Console.CancelKeyPress += delegate(object sender, ConsoleCancelEventArgs e)
            {
                e.Cancel = true;
                app.stop();
            };
            app.init();
            app.start();
            // the readers' RabbitMQ connection threads are foreground threads
            Environment.Exit(0);
        }
    }
}
