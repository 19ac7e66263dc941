using System.Xml.Serialization;
using System.Xml;
using System.Collections.Generic;
using System;

namespace EnovaSaldeo.Classes
{
    public class FirmaException : Exception
    {
        public FirmaException(string message) : base(message) { }

        public static void Validate(string val, string message)
        {
            try
            {
                if (!string.IsNullOrEmpty(val))
                {
                    if (XmlConvert.VerifyXmlChars(val) == null)
                    {
                        throw new Exception();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new FirmaException(message + "\nProszę poprawić a następnie ponownie wysłać kontrahentów");
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class RESPONSE
    {
        public metainf METAINF;

        [System.Xml.Serialization.XmlArrayItemAttribute("COMPANY", Type = typeof(COMPANY))]
        public List<COMPANY> COMPANIES { get; set; }

        public RESPONSE()
        {
            this.METAINF = new metainf();
            COMPANIES = new List<COMPANY>();
        }
    }

    public class COMPANY
    {
        private string cOMPANY_PROGRAM_IDField;

        private string cOMPANY_IDField;

        private string uSERNAMEField;

        private string fIRST_NAMEField;

        private string lAST_NAMEField;

        private string eMAILField;

        private string sHORT_NAMEField;

        private string fULL_NAMEField;

        private string vAT_NUMBERField;

        private string cITYField;

        private string pOSTCODEField;

        private string sTREETField;

        private string tELEPHONEField;

        private string cONTACT_PERSONField;

        public List<BANK_ACCOUNT> BANK_ACCOUNTS;
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string COMPANY_PROGRAM_ID
        {
            get
            {
                return this.cOMPANY_PROGRAM_IDField;
            }
            set
            {
                this.cOMPANY_PROGRAM_IDField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string COMPANY_ID
        {
            get
            {
                return this.cOMPANY_IDField;
            }
            set
            {
                this.cOMPANY_IDField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string USERNAME
        {
            get
            {
                FirmaException.Validate(this.uSERNAMEField, "Błąd w polu Nazwa użytkownika.");
                return this.uSERNAMEField;
            }
            set
            {
                this.uSERNAMEField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string FIRST_NAME
        {
            get
            {
                FirmaException.Validate(this.fIRST_NAMEField, "Błąd w polu Imię");
                return this.fIRST_NAMEField;
            }
            set
            {
                this.fIRST_NAMEField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string LAST_NAME
        {
            get
            {
                FirmaException.Validate(this.lAST_NAMEField, "Błąd w polu Nazwisko");
                return this.lAST_NAMEField;
            }
            set
            {
                this.lAST_NAMEField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string EMAIL
        {
            get
            {
                FirmaException.Validate(this.eMAILField, "Błąd w polu Email");
                return this.eMAILField;
            }
            set
            {
                this.eMAILField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string SHORT_NAME
        {
            get
            {
                FirmaException.Validate(this.sHORT_NAMEField, "Błąd w polu Nazwa skrócona (firmy)");
                return this.sHORT_NAMEField;
            }
            set
            {
                this.sHORT_NAMEField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string FULL_NAME
        {
            get
            {
                FirmaException.Validate(this.fULL_NAMEField, "Błąd w polu Nazwa  (pełna nazwa firmy)");
                return this.fULL_NAMEField;
            }
            set
            {
                this.fULL_NAMEField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VAT_NUMBER
        {
            get
            {
                return this.vAT_NUMBERField;
            }
            set
            {
                this.vAT_NUMBERField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string CITY
        {
            get
            {
                FirmaException.Validate(this.cITYField, "Błąd w polu Miasto  (firmy)");
                return this.cITYField;
            }
            set
            {
                this.cITYField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string POSTCODE
        {
            get
            {
                return this.pOSTCODEField;
            }
            set
            {
                this.pOSTCODEField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string STREET
        {
            get
            {
                FirmaException.Validate(this.sTREETField, "Błąd w polu Ulica  (firmy)");
                return this.sTREETField;
            }
            set
            {
                this.sTREETField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string TELEPHONE
        {
            get
            {
                return this.tELEPHONEField;
            }
            set
            {
                this.tELEPHONEField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string CONTACT_PERSON
        {
            get
            {
                return this.cONTACT_PERSONField;
            }
            set
            {
                this.cONTACT_PERSONField = value;
            }
        }
    }
}
