using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace zenmeRex
{

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("RESPONSE", Namespace = "", IsNullable = false)]
    public class apiBankStatementListResponse : apiBaseResponse
    {
        [XmlArrayItem("CONTRACTOR", Type = typeof(CONTRACTOR))]
        public List<CONTRACTOR> CONTRACTORS;

        private apiBankStatement[] bANK_STATEMENTSField;

        [System.Xml.Serialization.XmlArrayItemAttribute("BANK_STATEMENT", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = false)]
        [System.Xml.Serialization.XmlArrayAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public apiBankStatement[] BANK_STATEMENTS
        {
            get
            {
                return this.bANK_STATEMENTSField;
            }
            set
            {
                this.bANK_STATEMENTSField = value;
            }
        }
    }

    public class BANK_OPERATION_PROGRAM_PARAMETER
    {
        private ENOVA_XML_BANK_OPERATION_PROGRAM_PARAMETER eNOVA_XML_BANK_OPERATION_PROGRAM_PARAMETERField;

        public ENOVA_XML_BANK_OPERATION_PROGRAM_PARAMETER ENOVA_XML_BANK_OPERATION_PROGRAM_PARAMETERS
        {
            get
            {
                return this.eNOVA_XML_BANK_OPERATION_PROGRAM_PARAMETERField;
            }
            set
            {
                this.eNOVA_XML_BANK_OPERATION_PROGRAM_PARAMETERField = value;
            }
        }
    }

    public class Api_PAYMENT_MATRIX
    {

        private string dIMENSION_NAMEField;

        private string mATRIX_SYMBOLField;

        private string mATRIX_VALUEField;

        private string mATRIX_VALUE_TYPEField;

        public string DIMENSION_NAME
        {
            get
            {
                return this.dIMENSION_NAMEField;
            }
            set
            {
                this.dIMENSION_NAMEField = value;
            }
        }

        public string MATRIX_SYMBOL
        {
            get
            {
                return this.mATRIX_SYMBOLField;
            }
            set
            {
                this.mATRIX_SYMBOLField = value;
            }
        }

        public string MATRIX_VALUE
        {
            get
            {
                return this.mATRIX_VALUEField;
            }
            set
            {
                this.mATRIX_VALUEField = value;
            }
        }

        public string MATRIX_VALUE_TYPE
        {
            get
            {
                return this.mATRIX_VALUE_TYPEField;
            }
            set
            {
                this.mATRIX_VALUE_TYPEField = value;
            }
        }
    }

    public class ENOVA_XML_BANK_OPERATION_PROGRAM_PARAMETER
    {
        private Api_PAYMENT_MATRIX pAYMENT_MATRIXField;

        public Api_PAYMENT_MATRIX PAYMENT_MATRIX
        {
            get
            {
                return this.pAYMENT_MATRIXField;
            }
            set
            {
                this.pAYMENT_MATRIXField = value;
            }
        }

        public List<dalreFen.ANALYTICAL_DESC> ANALYTICAL_DESCS { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class apiBankOperation
    {
        private apiBankOperationSaldeoSmartMatching sALDEOSMART_MATCHINGField;

        private string bANK_OPERATION_NUMBERField;

        private string bANK_OPERATION_ACCOUNT_NUMBERField;

        private string bANK_OPERATION_TYPEField;

        private string cOMMENTField;

        private string cURRENCY_FACTORField;

        private string oPERATION_DATEField;

        private string aCCOUNTING_DATEField;

        private string oPERATION_DESCRIPTIONField;

        private decimal vALUEField;

        private string cURRENCY_ISO4217Field;

        private double cURRENCY_RATEField;

        private bool vALUEFieldSpecified;

        private apiBankOperationSide dEBIT_CREDITField;

        private bool dEBIT_CREDITFieldSpecified;

        private string iS_REFUNDField;

        private string iS_APPROVEDField;

        private BANK_OPERATION_PROGRAM_PARAMETER pROGRAM_PARAMETERSField;


        public BANK_OPERATION_PROGRAM_PARAMETER PROGRAM_PARAMETERS
        {
            get
            {
                return this.pROGRAM_PARAMETERSField;
            }
            set
            {
                this.pROGRAM_PARAMETERSField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public apiBankOperationSaldeoSmartMatching SALDEOSMART_MATCHING
        {
            get
            {
                return this.sALDEOSMART_MATCHINGField;
            }
            set
            {
                this.sALDEOSMART_MATCHINGField = value;
            }
        }

        public string CURRENCY_ISO4217
        {
            get
            {
                return this.cURRENCY_ISO4217Field;
            }
            set
            {
                this.cURRENCY_ISO4217Field = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string BANK_OPERATION_NUMBER
        {
            get
            {
                return this.bANK_OPERATION_NUMBERField;
            }
            set
            {
                this.bANK_OPERATION_NUMBERField = value;
            }
        }

        public string CURRENCY_FACTOR
        {
            get
            {
                return this.cURRENCY_FACTORField;
            }
            set
            {
                this.cURRENCY_FACTORField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string BANK_OPERATION_ACCOUNT_NUMBER
        {
            get
            {
                return this.bANK_OPERATION_ACCOUNT_NUMBERField;
            }
            set
            {
                this.bANK_OPERATION_ACCOUNT_NUMBERField = value;
            }
        }


        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string BANK_OPERATION_TYPE
        {
            get
            {
                return this.bANK_OPERATION_TYPEField;
            }
            set
            {
                this.bANK_OPERATION_TYPEField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string COMMENT
        {
            get
            {
                return this.cOMMENTField;
            }
            set
            {
                this.cOMMENTField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string OPERATION_DATE
        {
            get
            {
                return this.oPERATION_DATEField;
            }
            set
            {
                this.oPERATION_DATEField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ACCOUNTING_DATE
        {
            get
            {
                return this.aCCOUNTING_DATEField;
            }
            set
            {
                this.aCCOUNTING_DATEField = value;
            }
        }


        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string OPERATION_DESCRIPTION
        {
            get
            {
                return this.oPERATION_DESCRIPTIONField;
            }
            set
            {
                this.oPERATION_DESCRIPTIONField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public decimal VALUE
        {
            get
            {
                return this.vALUEField;
            }
            set
            {
                this.vALUEField = value;
            }
        }

        public double CURRENCY_RATE
        {
            get
            {
                return this.cURRENCY_RATEField;
            }
            set
            {
                this.cURRENCY_RATEField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VALUESpecified
        {
            get
            {
                return this.vALUEFieldSpecified;
            }
            set
            {
                this.vALUEFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public apiBankOperationSide DEBIT_CREDIT
        {
            get
            {
                return this.dEBIT_CREDITField;
            }
            set
            {
                this.dEBIT_CREDITField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DEBIT_CREDITSpecified
        {
            get
            {
                return this.dEBIT_CREDITFieldSpecified;
            }
            set
            {
                this.dEBIT_CREDITFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string IS_APPROVED
        {
            get
            {
                return this.iS_APPROVEDField;
            }
            set
            {
                this.iS_APPROVEDField = value;
            }
        }

        public string IS_REFUND
        {
            get
            {
                return this.iS_REFUNDField;
            }
            set
            {
                this.iS_REFUNDField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class apiBankOperationSaldeoSmartMatching
    {

        private apiBankOperationContractor cONTRACTORField;


        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public apiBankOperationContractor CONTRACTOR
        {
            get
            {
                return this.cONTRACTORField;
            }
            set
            {
                this.cONTRACTORField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class apiFolder
    {
        private int yEARField;

        private int mONTHField;
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int YEAR
        {
            get
            {
                return this.yEARField;
            }
            set
            {
                this.yEARField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int MONTH
        {
            get
            {
                return this.mONTHField;
            }
            set
            {
                this.mONTHField = value;
            }
        }
    }
}
