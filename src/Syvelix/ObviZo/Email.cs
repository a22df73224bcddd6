/*
 * Checks whether a string looks like an e-mail address. The domain is first converted to its ASCII
 * form, then the whole address is matched against a pattern.
 */
using System;
using System.Text.RegularExpressions;

namespace Syvelix.ObviZo
{
	public class Email
	{
		/// <summary>
		/// Set by DomainMapper during the Replace call and reset at the start of each IsValid
		/// check.
		/// </summary>
		private static bool invalid = false;
		
		public static bool IsValid(string strIn)
		{
			invalid = false;
			if(string.IsNullOrEmpty(strIn))
				return false;
			
			// Use IdnMapping class to convert Unicode domain names.
			try
			{
				strIn = Regex.Replace(strIn, @"(@)(.+)$", DomainMapper);
			}
			catch(Exception )
			{
				return false;
			}
			
			if(invalid)
				return false;
			
			// Return true if strIn is in valid e-mail format.
			try
			{
				// The local part is either a quoted string or dot-separated characters ending in a
				// letter or digit. The domain is either a bracketed IPv4 literal or labels ending
				// in a top-level label of 2 to 24 characters.
				return Regex.IsMatch(strIn, @"^(?(" + "\")(\".+?(?<!\\\\)\"@)|(([0-9a-z]((\\.(?!\\.))|[-!#\\$%&'\\*\\+/=\\?\\^`\\{\\}\\|~\\w])*)(?<=[0-9a-z])@))"
				                     + @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$",
				                     RegexOptions.IgnoreCase );
			}
			catch( Exception )
			{
				return false;
			}
		}
		
		private static string DomainMapper(Match match)
		{
			// IdnMapping class with default property values.
			System.Globalization.IdnMapping idn = new System.Globalization.IdnMapping();
			
			string domainName = match.Groups[2].Value;
			try
			{
				domainName = idn.GetAscii(domainName);
			}
			catch (ArgumentException)
			{
				// A failed conversion is recorded rather than thrown, so IsValid returns false
				// after the Replace.
				invalid = true;
			}
			return match.Groups[1].Value + domainName;
		}
	}
}
