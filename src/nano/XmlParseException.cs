/*
 * Exception for XML parsing errors, with a message naming the element being parsed, or the XML
 * definition when the name is null, and an optional line number.
 */
using System;

namespace nano
{
	public class XMLParseException : SystemException
	{
		public static readonly int NO_LINE = -1;
		
		private int lineNr;
		
		public XMLParseException (string name, string message)
			: base("XML Parse Exception during parsing of " + (name != null ? ( "a " + name + " element" ) : "the XML definition") + ": " + message)
		{
			// NO_LINE (-1) marks that no line number is known.
			this.lineNr = NO_LINE;
		}
		
		public XMLParseException (string name, int lineNr, string message)
			: base("XML Parse Exception during parsing of " + (name != null ? ( "a " + name + " element") : "the XML definition") + " at line " + lineNr + ": " + message) 
		{
			this.lineNr = lineNr;
		}
		
		// lineNr
		public int getLineNr()
		{
			return this.lineNr;
		}
	}
}
