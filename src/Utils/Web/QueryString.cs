using System;
using System.Collections.Specialized;
using System.Text;


namespace Utils.Web
{
	/// <summary>
	/// QueryString class
	/// 
	/// </summary>
	public class QueryString : NameValueCollection
	{
		#region Constructors
		/// <summary>
		/// QueryString constructor (empty)
		/// </summary>
		public QueryString()
		{
		}

		/// <summary>
		/// QueryString constructor with initial string
		/// </summary>
		/// <param name="queryString">string to initially fill the QueryString object with</param>
		public QueryString(string queryString)
		{
			FillFromString( queryString );
		}
		#endregion

		#region Instance methods
		public string ExtractQuerystring( string s )
		{
			if ( !string.IsNullOrEmpty( s ) && s.Contains( "?" ) ) {
				// Everything after the first '?' is the query; a string without '?' is taken as a
				// query already.
				return s.Substring( s.IndexOf( "?" ) + 1 );
			}
			return s;
		}
		#endregion
		#region Instance methods
		/// <summary>
		/// Internal method for init querystring object with values
		/// </summary>
		public QueryString FillFromString( string s )
		{
			// Clear any items before filling in again
			Clear();

			// Filling replaces earlier contents; null or empty input leaves the collection empty.
			if ( string.IsNullOrEmpty( s ) )
				return this;

			string[] nameValues = ExtractQuerystring( s ).Split( '&' );
			foreach ( string nameValueString in nameValues )
			{
				// Skips empty segments such as the one in "a=1&&b=2".
				if ( string.IsNullOrEmpty( nameValueString ) ) continue;

				string[] nameAndValue = nameValueString.Split( new char[] { '=' }, 2 );
				// A segment without '=' is stored with an empty value, e.g. "flag". The query is
				// already URL-encoded, so it is decoded before Add encodes it again.
				Add( UnityEngine.WWW.UnEscapeURL( nameAndValue[ 0 ] ), ( nameAndValue.Length == 2 ? UnityEngine.WWW.UnEscapeURL( nameAndValue[ 1 ] ) : string.Empty ) );
			}

			return this;
		}

		/// <summary>
		/// Adds a key/value pair to the QueryString, where existing keys
		/// will have values appended using comma separators.  Values
		/// are URL-encoded prior to being added
		/// </summary>
		/// <param name="name">Key</param>
		/// <param name="value">Value to set, any pre-existing value is retained with a comma character separator</param>
		/// <returns>itself (to allow chained methods)</returns>
		public QueryString Add( string name, string value )
		{
			return Add( name, value, false );
		}


		/// <summary>
		/// Adds a key/value pair to the QueryString, with URL-encoding
		/// </summary>
		/// <param name="name">Key</param>
		/// <param name="value">Value to set</param>
		/// <param name="isUnique">true: existing value is overwritten.  false : value is appended using comma separator.</param>
		/// <returns>itself (to allow chained methods)</returns>
		public QueryString Add( string name, string value, bool isUnique )
		{
			string val = base[ name ];
			// Values are escaped before storing, which also escapes commas inside values, so the
			// comma joining repeated values stays unambiguous.
			if ( string.IsNullOrEmpty( val ) )
				base.Add( name, UnityEngine.WWW.EscapeURL( value ) );
			else if ( isUnique )
				base[ name ] = UnityEngine.WWW.EscapeURL( value );
			else
				base[ name ] = base[ name ] + ',' + UnityEngine.WWW.EscapeURL( value );

			return this;
		}

		/// <summary>
		/// Removes all values associated with the key name, if the name is found
		/// </summary>
		/// <param name="name">Key of value to remove</param>
		/// <returns>itself (to allow chained methods)</returns>
		public QueryString Remove( string name )
		{
			string val = base[ name ];
			// As in Contains, a key whose value is empty is treated as absent and is not removed.
			if ( !string.IsNullOrEmpty( val ) )
				base.Remove( name );

			return this;
		}

		/// <summary>
		/// Removes all values within the collection
		/// </summary>
		/// <returns>itself (to allow chained methods)</returns>
		public QueryString Reset()
		{
			// For flushing the collection
			Clear();
			return this;
		}
		#endregion

		#region Accessor properties
		/// <summary>
		/// Accessor property, where a key is colluded by comma to get 
		/// matching values, forcing each one value to be URL-decoded
		/// </summary>
		public new string this[ string name ]
		{
			get
			{
				// Unescapes the joined string, so repeated values read back as "x,y". Reading
				// through a NameValueCollection reference bypasses this and returns escaped text.
				return UnityEngine.WWW.UnEscapeURL( base[ name ] );
			}
		}

		/// <summary>
		/// Accessor property, where a key is colluded by comma to get 
		/// matching values, forcing each one value to be URL-decoded
		/// </summary>
		public new string this[ int index ]
		{
			get
			{
				return UnityEngine.WWW.UnEscapeURL( base[ index ] );
			}
		}
		#endregion

		/// <summary>
		/// 指定したキーはクエリに存在するかどうか判定する
		/// </summary>
		/// <param name="name">Key.</param>
		public bool Contains( string name )
		{
			string val = base[ name ];
			// A key present with an empty value, such as "flag", reports false.
			if ( !string.IsNullOrEmpty( val ) )
				return true;
			return false;
		}

		#region Object overrides
		/// <summary>
		/// ToString overload.
		/// </summary>
		/// <returns>the entire querystring as a single string, with each value URL-encoded</returns>
		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			for ( int i = 0; i < Keys.Count; i++ )
			{
				// Empty keys are dropped from the output.
				if ( string.IsNullOrEmpty( Keys[ i ] ) ) continue;

				// Stored values are already escaped, so only the key is escaped here; the first
				// pair gets '?', the rest '&'.
				foreach ( string val in base[ Keys[ i ] ].Split( ',' ) )
					stringBuilder.Append( ( stringBuilder.Length == 0 ? "?" : "&" ) ).Append( UnityEngine.WWW.EscapeURL( Keys[ i ] ) ).Append( "=" ).Append( val );
			}
			return stringBuilder.ToString();
		}
		#endregion
	}
}
