// Stand-in for enova365 (Soneta), which cannot be had here: modules the add-in imports but does not use.

namespace Soneta.Zadania
{
    public class ZadaniaModule { }
}

namespace Soneta.KadryPlace
{
    public class KadryPlaceModule { }
}
