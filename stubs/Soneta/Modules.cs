// Stand-in for enova365 (Soneta), which cannot be had here: modules the add-in imports but does not use yet.
using Soneta.Business;

namespace Soneta.Handel
{
    public class HandelModule : Module
    {
        public HandelModule(Session session) : base(session) { }
        public static HandelModule GetInstance(Session session) => session.GetModule(s => new HandelModule(s));
    }
}

namespace Soneta.Zadania
{
    public class ZadaniaModule : Module
    {
        public ZadaniaModule(Session session) : base(session) { }
        public static ZadaniaModule GetInstance(Session session) => session.GetModule(s => new ZadaniaModule(s));
    }
}

namespace Soneta.KadryPlace
{
    public class KadryPlaceModule : Module
    {
        public KadryPlaceModule(Session session) : base(session) { }
        public static KadryPlaceModule GetInstance(Session session) => session.GetModule(s => new KadryPlaceModule(s));
    }
}
