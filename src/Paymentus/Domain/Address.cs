/*
 * Holds a postal address that XmlSerializer writes under an address root element, with each
 * property written as its own child element. Every setter turns an empty string into null. Because
 * the elements are marked IsNullable=false, a blank value is then left out of the XML rather than
 * written as an empty element.
 */
using System;
using System.Xml.Serialization;

namespace Paymentus.Domain
{
	/// <summary>
	/// Summary description for Address.
	/// </summary>
	[XmlRootAttribute("address")]
	public class Address
	{
		private string line1 = null;
		[XmlElementAttribute("line1", IsNullable=false)]
		public string Line1 
		{
			get
			{
				return this.line1;
			}
			set
			{
				// Only a string that is exactly empty is converted. Whitespace such as " " is
				// stored as it is, and null passes through unchanged.
				if (value == String.Empty)
				{
					this.line1 = null;
				}
				else
				{
					this.line1 = value;
				}
			}
		}

		private string line2 = null;
		[XmlElementAttribute("line2", IsNullable=false)]
		public string Line2
		{
			get
			{
				return this.line2;
			}
			set
			{
				if (value == String.Empty)
				{
					this.line2 = null;
				}
				else
				{
					this.line2 = value;
				}
			}
		}

		private string state = null;
		[XmlElementAttribute("state", IsNullable=false)]
		public string State
		{
			get
			{
				return this.state;
			}
			set
			{
				if (value == String.Empty)
				{
					this.state = null;
				}
				else
				{
					this.state = value;
				}
			}
		}

		private string zip = null;
		/// <summary>
		/// The Zip property is written as the element zip-code, not zip.
		/// </summary>
		[XmlElementAttribute("zip-code", IsNullable=false)]
		public string Zip
		{
			get
			{
				return this.zip;
			}
			set
			{
				if (value == String.Empty)
				{
					this.zip = null;
				}
				else
				{
					this.zip = value;
				}
			}
		}

		private string city = null;
		[XmlElementAttribute("city", IsNullable=false)]
		public string City
		{
			get
			{
				return this.city;
			}
			set
			{
				if (value == String.Empty)
				{
					this.city = null;
				}
				else
				{
					this.city = value;
				}
			}
		}

		private string country = null;
		[XmlElementAttribute("country", IsNullable=false)]
		public string Country
		{
			get
			{
				return this.country;
			}
			set
			{
				if (value == String.Empty)
				{
					this.country = null;
				}
				else
				{
					this.country = value;
				}
			}
		}
	}
}
