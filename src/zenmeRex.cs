namespace zenmeRex {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class apiBankStatement {
        
        private apiFolder fOLDERField;
        
        private string bANK_STATEMENT_NUMBERField;
        
        private string bANK_STATEMENT_ACCOUNT_NUMBERField;
        
        private string cOMMENTField;
        
        private string cURRENCY_ISO4217Field;
        
        private string cURRENCY_RATEField;
        
        private string bANK_STATEMENT_PERIOD_FROMField;
        
        private string bANK_STATEMENT_PERIOD_TOField;
        
        private string sTATUSField;
        
        private string sTATUS_DATEField;
        
        private string aRCHIVIZATION_DATEField;
        
        private string bANK_STATEMENT_FILENAMEField;
        
        private string sOURCEField;
        
        private string[] pREVIEWSField;
        
        private apiBankStatementPROGRAM_PARAMETERS pROGRAM_PARAMETERSField;
        
        private apiBankOperation[] bANK_OPERATIONSField;

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public apiFolder FOLDER {
            get {
                return this.fOLDERField;
            }
            set {
                this.fOLDERField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string BANK_STATEMENT_NUMBER {
            get {
                return this.bANK_STATEMENT_NUMBERField;
            }
            set {
                this.bANK_STATEMENT_NUMBERField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string BANK_STATEMENT_ACCOUNT_NUMBER {
            get {
                return this.bANK_STATEMENT_ACCOUNT_NUMBERField;
            }
            set {
                this.bANK_STATEMENT_ACCOUNT_NUMBERField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string COMMENT {
            get {
                return this.cOMMENTField;
            }
            set {
                this.cOMMENTField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string CURRENCY_ISO4217 {
            get {
                return this.cURRENCY_ISO4217Field;
            }
            set {
                this.cURRENCY_ISO4217Field = value;
            }
        }
        
        public string CURRENCY_RATE {
            get {
                return this.cURRENCY_RATEField;
            }
            set {
                this.cURRENCY_RATEField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string BANK_STATEMENT_PERIOD_FROM {
            get {
                return this.bANK_STATEMENT_PERIOD_FROMField;
            }
            set {
                this.bANK_STATEMENT_PERIOD_FROMField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string BANK_STATEMENT_PERIOD_TO {
            get {
                return this.bANK_STATEMENT_PERIOD_TOField;
            }
            set {
                this.bANK_STATEMENT_PERIOD_TOField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string STATUS {
            get {
                return this.sTATUSField;
            }
            set {
                this.sTATUSField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string STATUS_DATE {
            get {
                return this.sTATUS_DATEField;
            }
            set {
                this.sTATUS_DATEField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ARCHIVIZATION_DATE {
            get {
                return this.aRCHIVIZATION_DATEField;
            }
            set {
                this.aRCHIVIZATION_DATEField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string BANK_STATEMENT_FILENAME {
            get {
                return this.bANK_STATEMENT_FILENAMEField;
            }
            set {
                this.bANK_STATEMENT_FILENAMEField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string SOURCE {
            get {
                return this.sOURCEField;
            }
            set {
                this.sOURCEField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("PREVIEW_URL", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
        public string[] PREVIEWS {
            get {
                return this.pREVIEWSField;
            }
            set {
                this.pREVIEWSField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        public apiBankStatementPROGRAM_PARAMETERS PROGRAM_PARAMETERS {
            get {
                return this.pROGRAM_PARAMETERSField;
            }
            set {
                this.pROGRAM_PARAMETERSField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("BANK_OPERATION", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
        public apiBankOperation[] BANK_OPERATIONS {
            get {
                return this.bANK_OPERATIONSField;
            }
            set {
                this.bANK_OPERATIONSField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(apiBankStatementListResponse))]
    public partial class apiBaseResponse {
        
        private apiMetaInf mETAINFField;
        
        private apiResponseStatus sTATUSField;
        
        private string eRROR_CODEField;
        
        private string eRROR_MESSAGEField;
        
        private apiBaseResponseERROR[] eRRORSField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public apiMetaInf METAINF {
            get {
                return this.mETAINFField;
            }
            set {
                this.mETAINFField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public apiResponseStatus STATUS {
            get {
                return this.sTATUSField;
            }
            set {
                this.sTATUSField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ERROR_CODE {
            get {
                return this.eRROR_CODEField;
            }
            set {
                this.eRROR_CODEField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ERROR_MESSAGE {
            get {
                return this.eRROR_MESSAGEField;
            }
            set {
                this.eRROR_MESSAGEField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("ERROR", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
        public apiBaseResponseERROR[] ERRORS {
            get {
                return this.eRRORSField;
            }
            set {
                this.eRRORSField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class apiMetaInf {
        
        private string pRODUCERField;
        
        private System.DateTime tIMESTAMPField;
        
        private bool tIMESTAMPFieldSpecified;
        
        private string oPERATIONField;
        
        private string vERSIONField;
        
        private apiMetaInfParameter[] pARAMETERSField;


        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string PRODUCER {
            get {
                return this.pRODUCERField;
            }
            set {
                this.pRODUCERField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.DateTime TIMESTAMP {
            get {
                return this.tIMESTAMPField;
            }
            set {
                this.tIMESTAMPField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TIMESTAMPSpecified {
            get {
                return this.tIMESTAMPFieldSpecified;
            }
            set {
                this.tIMESTAMPFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string OPERATION {
            get {
                return this.oPERATIONField;
            }
            set {
                this.oPERATIONField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VERSION {
            get {
                return this.vERSIONField;
            }
            set {
                this.vERSIONField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        [System.Xml.Serialization.XmlArrayItemAttribute("PARAMETER", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public apiMetaInfParameter[] PARAMETERS {
            get {
                return this.pARAMETERSField;
            }
            set {
                this.pARAMETERSField = value;
            }
        }
    }
}
