/*
 * Plain property classes that XmlSerializer maps to and from the XML files exchanged with Saldeo:
 * contractors, declarations, financial balance, document sync results, registers, payment methods,
 * categories, dimensions and articles. Each exchange has its own namespace with its own ROOT, so
 * several types share a name and a using file picks one by its namespace. With default serializer
 * settings each such root is written as a ROOT element and each property as an element of the same
 * name. Classes with no members carry no data of their own.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using dalreFen;

/// <summary>
/// Rachunek bankowy kontrahenta lub firmy w plikach Saldeo.
/// </summary>
public class BANK_ACCOUNT
{
    /// <summary>
    /// Declared outside any namespace, so CONTRACTOR_BASE.BANK_ACCOUNTS finds it without a using.
    /// The account number is kept as text.
    /// </summary>
    public string NUMBER { get; set; }
}

namespace EnovaSaldeo
{
    public class metainf
    {
    }
}

namespace TeldaRia.Classes
{
    /// <summary>
    /// Plik kontrahentów wysyłany do Saldeo.
    /// </summary>
    public class ROOT
    {
        /// <summary>
        /// Starts as an empty list so a caller can add contractors directly. List properties below
        /// that have no initializer start as null until assigned.
        /// </summary>
        public List<CONTRACTOR> CONTRACTORS { get; set; } = new List<CONTRACTOR>();
    }

    /// <summary>
    /// Dane kontrahenta wspólne dla plików kontrahentów, dokumentów, faktur i wyciągów.
    /// </summary>
    public class CONTRACTOR_BASE
    {
        public string CONTRACTOR_ID { get; set; }
        public string CONTRACTOR_PROGRAM_ID { get; set; }
        public string SHORT_NAME { get; set; }
        public string FULL_NAME { get; set; }
        public string VAT_NUMBER { get; set; }
        public string CITY { get; set; }
        public string POSTCODE { get; set; }
        public string STREET { get; set; }
        public string COUNTRY_ISO3166A2 { get; set; }
        public string TELEPHONE { get; set; }
        /// <summary>
        /// Being an int, it is always written by the serializer, as 0 when never assigned.
        /// </summary>
        public int PAYMENT_DAYS { get; set; }
        public List<BANK_ACCOUNT> BANK_ACCOUNTS { get; set; }
        public Program_parameters PROGRAM_PARAMETERS { get; set; }
        /// <summary>
        /// Excluded from serialization, so it never reaches or comes from a Saldeo file and only
        /// carries state within the add-in.
        /// </summary>
        [XmlIgnore]
        public bool Ustalony_wg_kod { get; set; }
    }
}

namespace TeldaRia.Classes.Declaration
{
    public class ROOT
    {
        /// <summary>
        /// Resolves to the empty metainf of this namespace, not EnovaSaldeo.metainf, because a type
        /// in the enclosing namespace takes precedence.
        /// </summary>
        public metainf METAINF { get; set; }
        public List<TAX> TAXES { get; set; }
        public Folder FOLDER { get; set; }
    }

    public class metainf
    {
    }

    public class TAX
    {
        public string DECLARATION_PROGRAM_ID { get; set; }
        public TAX_DETAILS TAX_DETAILS { get; set; }
        public List<ATTACHMENT> ATTACHMENTS { get; set; }
    }

    public class TAX_DETAILS
    {
        /// <summary>
        /// All tax details, including TAX_VALUE and DEADLINE, are strings, so the caller formats
        /// numbers and dates before serializing.
        /// </summary>
        public string PERIOD { get; set; }
        public string PERIOD_TYPE { get; set; }
        public string TYPE { get; set; }
        public string CORRECTION_NO { get; set; }
        public string DEADLINE { get; set; }
        public string TAX_VALUE { get; set; }
    }

    public class Folder
    {
        public string MONTH { get; set; }
        public string YEAR { get; set; }
    }

    public class ATTACHMENT
    {
        public string ATTMNT { get; set; }
        public string ATTMNT_NAME { get; set; }
    }
}

namespace TeldaRia.Classes.Financial_Balance
{
    public class ROOT
    {
        public Folder FOLDER { get; set; }
        /// <summary>
        /// Inside this namespace, Financial_Balance names the class below and not the namespace.
        /// </summary>
        public Financial_Balance FINANCIAL_BALANCE { get; set; }
    }

    public class Folder
    {
        public string MONTH { get; set; }
        public string YEAR { get; set; }
    }

    public class Financial_Balance
    {
        public VAT VAT { get; set; }
    }

    public class VAT
    {
        /// <summary>
        /// The VAT value and the value to shift are strings too, formatted by whoever fills them.
        /// </summary>
        public string VALUE { get; set; }
        public string VALUE_TO_SHIFT { get; set; }
    }
}

namespace TeldaRia.Classes.Documents_Sync_info
{
    public class ROOT
    {
        public List<DOCUMENT_SYNC> DOCUMENT_SYNCS { get; set; }
    }

    public class DOCUMENT_SYNC
    {
        public string SALDEO_ID { get; set; }
        public string CONTRACTOR_PROGRAM_ID { get; set; }
        public string DOCUMENT_NUMBER { get; set; }
        public string NUMBERING_TYPE { get; set; }
        public string DESCRIPTION { get; set; }
        public string ACCOUNT_DOCUMENT_NUMBER { get; set; }
        public string GUID { get; set; }
    }
}

namespace TeldaRia.Classes.Registers
{
    public class ROOT
    {
        public List<REGISTER> REGISTERS { get; set; } = new List<REGISTER>();
    }

    public class REGISTER
    {
        public string NAME { get; set; }
        public string REGISTER_PROGRAM_ID { get; set; }
    }
}

namespace TeldaRia.Classes.Payment_metod
{
    public class ROOT
    {
        /// <summary>
        /// Created empty, like REGISTERS and ARTICLES, so filling code can add items at once.
        /// Formy_platnosci reads PAYMENT_METHODS.Count straight after filling and relies on this.
        /// </summary>
        public List<PAYMENT_METHOD> PAYMENT_METHODS { get; set; } = new List<PAYMENT_METHOD>();
    }

    public class PAYMENT_METHOD
    {
        public string NAME { get; set; }
        public string PAYMENT_METHOD_PROGRAM_ID { get; set; }
    }
}

namespace TeldaRia.Classes.Category
{
    public class ROOT
    {
        public List<CATEGORY> CATEGORIES { get; set; }
    }

    public class CATEGORY
    {
        public string NAME { get; set; }
        public string DESCRIPTION { get; set; }
        public string CATEGORY_PROGRAM_ID { get; set; }
        public Program_parameters PROGRAM_PARAMETERS { get; set; }
    }

    public class Program_parameters
    {
        public string CODE_NETTO { get; set; }
    }
}

namespace TeldaRia.Classes.AnalitFeatures
{
    public class ROOT
    {
        public List<DIMENSION> DIMENSIONS { get; set; }
    }

    public class DIMENSION
    {
        public string NAME { get; set; }
        public string CODE { get; set; }
        public string TYPE { get; set; }
        public List<DIMENSION_VALUE> DIMENSION_VALUES { get; set; }
    }

    public class DIMENSION_VALUE
    {
        public string CODE { get; set; }
        public string DESCRIPTION { get; set; }
        public string IS_ACTIVE { get; set; }
    }
}

namespace TeldaRia.Classes.Towary
{
    public class ROOT
    {
        public List<ARTICLE> ARTICLES { get; set; } = new List<ARTICLE>();
    }

    public class ARTICLE
    {
        public string ARTICLE_PROGRAM_ID { get; set; }
        public string CODE { get; set; }
        public string NAME { get; set; }
        public string FOR_INVOICES { get; set; }
        public string FOR_DOCUMENTS { get; set; }
        public string UNIT { get; set; }
        public string PKWIU { get; set; }
        /// <summary>
        /// Starts as null, so code adding foreign codes must create the list first.
        /// </summary>
        public List<FOREIGN_CODE> FOREIGN_CODES { get; set; }
    }

    public class FOREIGN_CODE
    {
        public string CODE { get; set; }
        public string CONTRACTOR_SHORT_NAME { get; set; }
    }
}

namespace dalreFen
{
    public class ACCOUNT
    {
        public string BANK_ACCOUNT { get; set; }
    }

    public class JPK_CODE
    {
    }

    public class DOCUMENT_ITEM
    {
        public string CODE { get; set; }
        public string AMOUNT { get; set; }
        public string UNIT_VALUE { get; set; }
        public string NETTO { get; set; }
        public string RATE { get; set; }
    }

    public class DIMENSION
    {
    }

    public class ARTICLE
    {
    }
}

namespace zenmeRex
{
    /// <summary>
    /// Adds nothing to CONTRACTOR_BASE, so it serializes with the same child elements under its own
    /// type name. apiBankOperationContractor below does the same.
    /// </summary>
    public class CONTRACTOR : TeldaRia.Classes.CONTRACTOR_BASE
    {
    }

    public class apiBankOperationContractor : TeldaRia.Classes.CONTRACTOR_BASE
    {
    }

    public class apiBaseResponseERROR
    {
    }

    public class apiMetaInfParameter
    {
    }

    public class apiBankStatementPROGRAM_PARAMETERS
    {
    }
}
