// Stand-in for enova365 (Soneta), which cannot be had here: modules the add-in imports but does not use.
using Soneta.Business;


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
