/*
 * Declares TypImportu with four import scopes, wszystko, dokumenty, wyciagi and faktury, numbered
 * 0 to 3 in declaration order.
 */
using Soneta.Business;
using Soneta.CRM;
using Soneta.Deklaracje;
using Soneta.Handel;
using Soneta.Kasa;
using Soneta.Ksiega;
using Soneta.Zadania;
using Soneta.Core;
using Soneta.Types;
using System.Windows.Forms;

namespace TeldaRia.Forms.Extender
{
    public enum TypImportu
    {
        wszystko,
        dokumenty,
        wyciagi,
        faktury,
    }
}
