/*
 * Defines the invoice list response and the invoice record, which adds invoice-only fields to the
 * fields shared through dalreFen.Dok_fv_base.
 */
using System.Collections.Generic;

namespace quaveVik
{
     public class RESPONSE : dalreFen.RESPONSE_BASE
     {
		public List<INVOICE> INVOICES;
	}

	public class INVOICE : dalreFen.Dok_fv_base { 

		public string INVOICE_ID { get; set; }

		public string SALE_DATE_FROM { get; set; }

		public string ACCORDING_TO_AGREEMENT { get; set; }

		public string IS_PROFIT_MARGIN { get; set; }

		/// <summary>
		/// The base class's vatova getter reads this as text: exactly "false" yields "tak", any
		/// other value yields "nie".
		/// </summary>
		public string IS_NO_VAT { get; set; }

		public string PAID_SUM { get; set; }

		public string ISSUE_PERSON { get; set; }

		public string FOOTER { get; set; }
	}
}
