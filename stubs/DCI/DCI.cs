// Stand-in for the DCI process host framework (vs.com.dalbero.evdalor.telrerel.dci.ped): only what RabbitMQ_Client uses.
using System;
using System.Collections.Generic;
using vs.com.dalbero.evdalor.telrerel.dci.ped.itf;

namespace vs.com.dalbero.evdalor.telrerel.dci.ped.itf
{
    public interface IDCIConfiguration
    {
        Dictionary<string, object> GlobalParamMap { get; }
    }

    public interface IDCILog
    {
        void log(int level, string message);
    }
}

namespace vs.com.dalbero.evdalor.telrerel.dci.ped.def
{
    public enum DCILogLevels
    {
        DCILV_WARNS = 2
    }
}

namespace vs.com.dalbero.evdalor.telrerel.dci.ped.impl
{
    public abstract class DCIApplicationBase
    {
        private readonly IDCILog m_log;
        private volatile bool m_bStopped;

        protected DCIApplicationBase(IDCIConfiguration idcic, IDCILog idcil)
        {
            m_log = idcil;
        }

        public bool IsStopped { get { return m_bStopped; } }

        public virtual bool init() { return true; }

        public virtual bool start() { return true; }

        public virtual void stop() { m_bStopped = true; }

        protected void log(int level, string message)
        {
            m_log.log(level, message);
        }
    }

    // Stand-in for the host's liveness report: it keeps when the last beat came.
    public static class DCIProcessLife
    {
        public static DateTime LastHeartBeat { get; private set; }

        public static void onHeartBeating()
        {
            LastHeartBeat = DateTime.Now;
        }
    }
}
