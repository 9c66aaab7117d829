/*
 * Static helpers that convert strings to and from UTF-8 bytes, and objects to and from XML strings
 * through XmlSerializer. Each method catches any exception, logs it as a Unity warning and returns
 * a fallback instead of throwing. UTF8ByteArrayToString falls back to an empty string and the
 * others to null, so callers must check the result.
 */
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

public class Xml
{
	public static string UTF8ByteArrayToString( byte[] characters )
	{
		try
		{
			UTF8Encoding encoding = new UTF8Encoding();
			string constructedString = encoding.GetString( characters );
			return( constructedString );
		}
		catch( System.Exception e )
		{ UnityEngine.Debug.LogWarning( e ); }
		// Reached only after an exception, such as one caused by a null array.
		return (string.Empty);
	}
	public static byte[] StringToUTF8ByteArray( string pXmlString )
	{
		try
		{
			UTF8Encoding encoding = new UTF8Encoding();
			byte[] byteArray = encoding.GetBytes( pXmlString );
			return byteArray;
		}
		catch( System.Exception e )
		{ UnityEngine.Debug.LogWarning( e ); }
		return null;
	}
	public static string SerializeObject( object pObject ,System.Type t)
	{
		string XmlizedString = null;
		try
		{
			MemoryStream memoryStream = new MemoryStream();
			XmlSerializer xs = new XmlSerializer(t);
			// The serializer writes UTF-8 bytes into the memory stream, and those bytes are then
			// decoded back into a string.
			XmlTextWriter xmlTextWriter = new XmlTextWriter( memoryStream,Encoding.UTF8 );
			xs.Serialize(xmlTextWriter, pObject);
			memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
			XmlizedString = UTF8ByteArrayToString( memoryStream.ToArray() );
		}
		catch( System.Exception e )
		{ UnityEngine.Debug.LogWarning( "Error XML Serialize : " + e ); }
		
		return XmlizedString;
	}
	
	
	/// <summary>
	/// シリアライズ処理.			(モバイル用)
	/// </summary>
	/// <returns>The object.</returns>
	/// <param name="pObject">P object.</param>
	public static string SerializeObject<Type>( object pObject )
	{	return SerializeObject(pObject ,typeof(Type));	}

	/// <summary>
	/// デシリアライズ処理.				(モバイル用)
	/// </summary>
	/// <returns>The object.</returns>
	/// <param name="pXmlizedString">P xmlized string.</param>
	public static object DeserializeObject<Type>(string pXmlizedString)
	{	return DeserializeObject(pXmlizedString ,typeof(Type));	}

	/// <summary>
	/// デシリアライズ処理.				(モバイル用)
	/// </summary>
	/// <returns>The object.</returns>
	/// <param name="pXmlizedString">P xmlized string.</param>
	public static object DeserializeObject( string pXmlizedString ,System.Type t)
	{
		object Object = null;
		try
		{
			XmlSerializer xs = new XmlSerializer(t);
			// A null or empty input causes an exception here or in Deserialize; it is logged below
			// together with the input, and null is returned.
			MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray( pXmlizedString ));
			XmlTextWriter xmlTextWriter = new XmlTextWriter( memoryStream,Encoding.UTF8 );
			XmlTextReader xmlTextReader = new XmlTextReader( memoryStream );
			xmlTextReader.Normalization = true;
			// Only significant whitespace nodes, such as those inside xml:space="preserve", are
			// passed to the serializer.
			xmlTextReader.WhitespaceHandling = WhitespaceHandling.Significant;
			// Without a resolver, external DTDs and entities are not fetched.
			xmlTextReader.XmlResolver = null;
			Object = xs.Deserialize(xmlTextReader);
		}
		catch( System.Exception e )
		{
			UnityEngine.Debug.LogWarning( "Error XML Deserialize : " + e );
			// The input is logged as well, so that the failing XML can be inspected.
			UnityEngine.Debug.LogWarning(pXmlizedString);
		}
		return Object;
	}
}
