// Stand-in for enova365 (Soneta), which cannot be had here: Soneta.Import (import invoices).
using Soneta.EwidencjaVat;

namespace Soneta.Import
{
    // an import invoice: a purchase VAT-register document
    public class FakturaImportowaEwidencja : ZakupEwidencja { }
}
