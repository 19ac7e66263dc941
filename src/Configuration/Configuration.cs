/*
 * Declares three enumerations of import choices: the operation or posting date, where a payment
 * term comes from, and which of three document dates is used. Each member carries a Soneta Caption
 * attribute holding its display label.
 */
using System.Xml.Serialization;
using Soneta.Business;
using Soneta.Types;
using Soneta.Handel;
using Soneta.Kasa;
using Soneta.Deklaracje;
using System.Dynamic;
using Soneta.Ksiega;
using System.Windows.Forms;

namespace TeldaRia.Configuration
{
    public enum wycTypDat
    {
        [Soneta.Types.Caption("Data operacji")]
        dataOperacji,
        [Soneta.Types.Caption("Data księgowania")]
        dataKsiegowania
    }

    public enum terminWgUmowy
    {
        /// <summary>
        /// One option takes the term from the contractor record, and the other takes the term given
        /// in the import parameters.
        /// </summary>
        [Soneta.Types.Caption("Z kontrahenta w enova365")]
        domyslny,
        [Soneta.Types.Caption("Podany w parametrach importu")]
        wgParametrow
    }

    public enum dataEwidencji
    {
        [Soneta.Types.Caption("Data wpływu")]
        dataWpływu,
        [Soneta.Types.Caption("Data wystawienia")]
        dataWystawienia,
        [Soneta.Types.Caption("Data dostawy")]
        dataDostawy
    }
}
