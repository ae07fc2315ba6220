/*
 * Hosts the same application lifecycle as EntryPoint but without any RabbitMQ work: the
 * constructor only passes its arguments to the base class. init() and start() log that they were
 * called, start() keeps the heartbeat loop running until stopped, and stop() defers entirely to
 * the base class.
 */
using System;
using System.Threading;
using System.Reflection;
using vs.com.dalbero.evdalor.telrerel.dci.ped.impl;
using vs.com.dalbero.evdalor.telrerel.dci.ped.itf;
using vs.com.galretro.dds.rabbitmq.client.itf;
using vs.com.dalbero.evdalor.telrerel.dci.ped.def;

using Spring.Context;
using Spring.Context.Support;

namespace vs.com.galretro.dds.rabbitmq.client
{
    public class EntryPoint2 : DCIApplicationBase, IRabbitMQClient
    {
        public EntryPoint2(IDCIConfiguration idcic, IDCILog idcil)
            : base(idcic, idcil)
        {
            

                   
                

        }

        public override bool init()
        {
            base.init();


            Console.Out.WriteLine(Assembly.GetExecutingAssembly().FullName + ": init() is called.");

            return true;

        }
        public override bool start()
        {
            base.start();

            Console.Out.WriteLine(Assembly.GetExecutingAssembly().FullName + ": start() is called.");

            IApplicationContext context = ContextRegistry.GetContext();


            // Blocks the caller, signalling a heartbeat every 3 seconds and logging failures as
            // warnings, until IsStopped becomes true.
            while (!IsStopped)
            {
                try
                {
                    DCIProcessLife.onHeartBeating();

                }
                catch (Exception ex1)
                {
                    log((int)DCILogLevels.DCILV_WARNS, "Intertimer_Tick(): DCIProcessLife.onHeartBeating(): is failed.\n" + ex1);
                }

                Thread.Sleep(3000);
            }

            Console.Out.WriteLine("EntryPoint.Intertimer_Tick(): down.");


            return true;
        }


        public override void stop()
        {

            // There are no threads to abort here, so only the base shutdown runs.
            base.stop();

        }
    }
}
