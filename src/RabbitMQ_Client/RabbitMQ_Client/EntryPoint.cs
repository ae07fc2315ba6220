/*
 * Sets up a small RabbitMQ demo: it rebuilds two direct exchanges and three queues, then runs four
 * console consumers and one console publisher, each on its own thread with its own connection. The
 * constructor does all of this, so the threads are already running before init() or start() is
 * called. The publisher alternates lines typed on the console between the two exchanges. The
 * consumers poll their queues and print what they receive. start() then blocks in a heartbeat
 * loop, and stop() aborts the five threads before calling the base stop.
 */
using System;
using System.Text;
using System.Threading;
using System.Reflection;
using vs.com.dalbero.evdalor.telrerel.dci.ped.impl;
using vs.com.dalbero.evdalor.telrerel.dci.ped.itf;
using vs.com.galretro.dds.rabbitmq.client.itf;
using vs.com.dalbero.evdalor.telrerel.dci.ped.def;

using Spring.Context;
using Spring.Context.Support;

using RabbitMQ.Client;
using RabbitMQ.Client.Events;

namespace vs.com.galretro.dds.rabbitmq.client
{
    /// <summary>
    /// Every field below is assigned in the constructor, so stop() relies on that constructor
    /// having completed.
    /// </summary>
    public class EntryPoint : DCIApplicationBase, IRabbitMQClient
    {
        //宣告執行緒
        private Thread m_thdQue11A ;
        private Thread m_thdQue11B ;
        private Thread m_thdQue12;
        private Thread m_thdQue21;
        /// <summary>
        /// Reads console input and publishes it; the other four threads only consume.
        /// </summary>
        private Thread m_thdClient;

        public EntryPoint(IDCIConfiguration idcic, IDCILog idcil)
            : base(idcic, idcil)
        {

            #region Configure RabbitMQ

            ConnectionFactory cf = new ConnectionFactory();

            // The address, account and password come from the global parameter map; ToString() is
            // called on each value as it is retrieved.
            string sRabbitMQServerAdr = idcic.GlobalParamMap["rabbitmq.server.address"].ToString();
            cf.Uri = new Uri(sRabbitMQServerAdr);
            cf.UserName = idcic.GlobalParamMap["rabbitmq.server.account"].ToString();
            cf.Password = idcic.GlobalParamMap["rabbitmq.server.password"].ToString();
            IConnection conn = cf.CreateConnection();
            IModel channel = conn.CreateModel();

            #region Create Message RMQ objects

            //Forward 宣告
            //重新刷新
            channel.ExchangeDelete("exg1");

            // Each exchange and queue is deleted before it is declared. This discards leftover
            // bindings and queued messages, and the declare then always runs against a fresh
            // object with the arguments given here.
            channel.ExchangeDeclare("exg1", ExchangeType.Direct);

            //du重新刷新
            channel.QueueDelete("que11");
            // The arguments make que11 non-durable, non-exclusive and not auto-deleted, with no
            // extra arguments; que12 and que21 are declared the same way.
            channel.QueueDeclare("que11", false, false, false, null);

            //現在在綁
            channel.QueueBind("que11", "exg1", "Forward-RK1");

            //------------------
            //du刷新
            channel.QueueDelete("que12");
            //指定que12
            channel.QueueDeclare("que12", false, false, false, null);

            // que12 is bound to exg1 here and to exg2 below. It therefore receives a copy of every
            // message published by the client thread, whichever routing key is used.
            channel.QueueBind("que12", "exg1", "Forward-RK1");


            //will Bind multiple queues to the same exchange, 指定exg-->exchagne
            //exg2宣告
            channel.ExchangeDelete("exg2");

            channel.ExchangeDeclare("exg2", ExchangeType.Direct);

            //2

            //que21重新整理
            channel.QueueDelete("que21");
            //宣告
            channel.QueueDeclare("que21", false, false, false, null);

            // que21 receives only messages sent to exg2 with Backward-RK1. The setup connection is
            // closed after this, but cf keeps the credentials that the threads copy.
            channel.QueueBind("que21", "exg2", "Backward-RK1");

            //3

            //que12 bind exg2
            channel.QueueBind("que12", "exg2", "Backward-RK1");
            //-------


            conn.Close();

            
            #endregion



            //開Tread

            m_thdQue11A = new Thread(new ParameterizedThreadStart(delegate(object obj) //委派
            {

                ConnectionFactory _cf = new ConnectionFactory();


                _cf.Uri = new Uri(sRabbitMQServerAdr);
                // Each thread builds its own factory, connection and channel rather than sharing
                // one across threads, and copies the credentials from the captured cf.
                _cf.UserName = cf.UserName;
                _cf.Password = cf.Password;
                IConnection _conn = _cf.CreateConnection();
                IModel _channel = _conn.CreateModel();

                // BasicGet with autoAck true removes the message at once, and it returns null when
                // the queue is empty. The loop polls continuously and never exits on its own; only
                // Abort in stop() ends it.
                while (true)
                {
                    //~~Get message
                    BasicGetResult msg1 = _channel.BasicGet("que11", true); //開啟que11
                    if (msg1 != null)
                    {
                        // The bytes are decoded as Encoding.Unicode, the same encoding the client
                        // thread uses to publish.
                        string sMsg1 = Encoding.Unicode.GetString(msg1.Body, 0, msg1.Body.Length);
                        Console.WriteLine("Que11 (A) receive > {0}", sMsg1);
                    }
                }


            }));
            m_thdQue11A.Start();




            // This is a second poller on que11, so it competes with thread A. Each que11 message
            // is taken and printed by only one of the two.
            m_thdQue11B = new Thread(new ParameterizedThreadStart(delegate(object obj) //委派
            {

                ConnectionFactory _cf = new ConnectionFactory();


                _cf.Uri = new Uri(sRabbitMQServerAdr);
                _cf.UserName = cf.UserName;
                _cf.Password = cf.Password;
                IConnection _conn = _cf.CreateConnection();
                IModel _channel = _conn.CreateModel();

                while (true)
                {
                    //~~Get message
                    BasicGetResult msg1 = _channel.BasicGet("que11", true); //開啟que11
                    if (msg1 != null)
                    {
                        string sMsg1 = Encoding.Unicode.GetString(msg1.Body, 0, msg1.Body.Length);
                        Console.WriteLine("Que11 (B) receive > {0}", sMsg1);
                    }
                }


            }));
            m_thdQue11B.Start();



            // Prints every message typed, because que12 is bound to both exchanges.
            m_thdQue12 = new Thread(new ParameterizedThreadStart(delegate(object obj) { //委派

                ConnectionFactory _cf = new ConnectionFactory();


                _cf.Uri = new Uri(sRabbitMQServerAdr);
                _cf.UserName = cf.UserName;
                _cf.Password = cf.Password;
                IConnection _conn = _cf.CreateConnection();
                IModel _channel = _conn.CreateModel();

                while (true)
                {
                    //~~Get message
                    BasicGetResult msg1 = _channel.BasicGet("que12", true);
                    if (msg1 != null)
                    {
                        string sMsg1 = Encoding.Unicode.GetString(msg1.Body, 0, msg1.Body.Length);
                        Console.WriteLine("Que12 receive > {0}", sMsg1);
                    }
                }

            }));
            m_thdQue12.Start();


            m_thdQue21 = new Thread(new ParameterizedThreadStart(delegate(object obj) { //委派

                ConnectionFactory _cf = new ConnectionFactory();


                _cf.Uri = new Uri(sRabbitMQServerAdr);
                _cf.UserName = cf.UserName;
                _cf.Password = cf.Password;
                IConnection _conn = _cf.CreateConnection();
                IModel _channel = _conn.CreateModel();

                while (true)
                {
                    //~~Get message
                    BasicGetResult msg1 = _channel.BasicGet("que21", true);
                    if (msg1 != null)
                    {
                        string sMsg1 = Encoding.Unicode.GetString(msg1.Body, 0, msg1.Body.Length);
                        Console.WriteLine("Que21 receive > {0}", sMsg1);
                    }
                }

            }));
                m_thdQue21.Start();





            #region client主體


            m_thdClient = new Thread(new ParameterizedThreadStart(delegate(object obj) //委派
            {

                ConnectionFactory _cf = new ConnectionFactory();


                _cf.Uri = new Uri(sRabbitMQServerAdr);
                _cf.UserName = cf.UserName;
                _cf.Password = cf.Password;
                IConnection _conn = _cf.CreateConnection();
                IModel _channel = _conn.CreateModel();



                //宣告properties type物件
                IBasicProperties prop = _channel.CreateBasicProperties();
                prop.ContentType = "text/plain";

                Console.WriteLine("RabbitMQ is ready, please input message to send...\n");

                //指定路徑-->去哪 先去que11還是que21
                bool b_nextQueue1 = true;


                //等待Input
                while (true)
                {

                    // Blocks until a line is entered on the console.
                    string sMsg1 = Console.ReadLine();

                    // Empty input is skipped without flipping b_nextQueue1, so the alternation
                    // counts only lines that are actually sent.
                    if (string.IsNullOrEmpty(sMsg1)) continue;

                    // For example, inputs "a", "b", "c" go out as follows: "a" to exg1 and "c" to
                    // exg1, each reaching que11 (A or B) and que12; "b" to exg2, reaching que21
                    // and que12.
                    if (b_nextQueue1)
                    {
                        _channel.BasicPublish("exg1", "Forward-RK1", prop, Encoding.Unicode.GetBytes(sMsg1));
                        Console.WriteLine("Forward sending > ");


                        b_nextQueue1 = false;
                    }
                    else
                    {
                        _channel.BasicPublish("exg2", "Backward-RK1", prop, Encoding.Unicode.GetBytes(sMsg1));

                        Console.WriteLine("Backward sending > ");

                        b_nextQueue1 = true;

                    }

                }
                #endregion
            }));
            m_thdClient.Start();
            #endregion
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


            // Signals a heartbeat every 3 seconds until IsStopped is set; a failed heartbeat is
            // logged as a warning and the loop continues. The method returns only after the loop
            // ends.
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
        // Thread 幹掉
        public override void stop()
        {
            // The threads are aborted before base.stop() runs. None of them closes its own
            // connection.
            m_thdQue11A.Abort();
            m_thdQue11B.Abort();
            m_thdQue12.Abort();
            m_thdQue21.Abort();
            m_thdClient.Abort();

    
            base.stop();

            

        }
    }
}
