// Stand-in for enova365 (Soneta), which cannot be had here: Soneta.Import (import invoices).
using Soneta.Core;

namespace Soneta.Import
{
    public class FakturaImportowaEwidencja : DokEwidencji
    {
        public FakturaImportowaEwidencja() { Typ = TypDokumentu.Zakup; }
    }
}
