/*
 * Copies objects by packing them to MsgPack bytes and unpacking those into a new instance, and
 * also wraps byte copying, text decoding and reflection-based creation.
 */
using System;
using System.Runtime.InteropServices;
using MsgPack;


public class MemoryUtil {

	/// <summary>
	/// Unpacks to the runtime type of target, so target must be non-null; the generic overload uses
	/// T instead.
	/// </summary>
	public static object DeepCopy( object target )
	{
		Type t = target.GetType();
		byte[] bytes = ToByte( target );
		return ToData( t, bytes );
	}

	public static T DeepCopy<T>( T target )
	{
		Type t = typeof( T );
		byte[] bytes = ToByte( target );
		return ( T )ToData( t, bytes );
	}
	
	/// <summary>
	/// Copies elements one level deep, so for reference element types both arrays share the same
	/// objects.
	/// </summary>
	public static T[] DeepCopyPrimitiveArray<T>(ref T[] array)
	{
		long length = array.Length;
		T[] array_copy = new T[length];
		array.CopyTo( array_copy, 0);
		return array_copy;
	}

	/// <summary>
	/// Copies count bytes from src, starting at startIndex, to the start of dst through a temporary
	/// unmanaged buffer; any exception is logged and gives false.
	/// </summary>
	public static bool Copy( byte[] src, ref byte[] dst, int startIndex, int count  )
	{
		try
		{
			IntPtr ptr = Marshal.AllocHGlobal(count);
			Marshal.Copy(src ,startIndex, ptr, count );
			Marshal.Copy(ptr, dst, 0, count);
			
			Marshal.FreeHGlobal(ptr);
			
			return true;
		}
		catch( Exception ex )
		{
			Debug.Log( "DeepCopy Error: " + ex );
			return false;
		}
	}
	

	/// <summary>
	/// A failed unpack is logged as a warning and returns null, so DeepCopy also yields null on
	/// failure.
	/// </summary>
	public static object ToData(Type type, byte[] bytes)
	{
		object obj = null;
		try{
			var packer = new ObjectPacker();
			obj = packer.Unpack( type, bytes ); 
		}catch( Exception e ) {
			Debug.LogWarning(e);
			return null;
		}
		return obj;
	}

	public static object ToData<T>(byte[] bytes) {
		return (T)ToData(typeof(T), bytes);
	}

	public static byte[] ToByte( object target ) {
		byte[] bytes = null;
		try {
			var packer = new ObjectPacker();
			bytes = packer.Pack(target);
		}catch( Exception e ) {
			Debug.LogWarning(e);
			return null;
		}
		return bytes;
	}
	
	public static string ToStringUTF8(byte[] bytes) {
		if(bytes == null) return null;
		System.Text.Encoding encode = System.Text.Encoding.UTF8;
		return encode.GetString(bytes);
	}
	
	public static string ToString(byte[] bytes) {
		if(bytes == null) return null;
		// Encoding.Default depends on the platform, whereas ToStringUTF8 always decodes as UTF-8.
		System.Text.Encoding encode = System.Text.Encoding.Default;
		return encode.GetString(bytes);
	}
	
	public static T New<T>() {
		return System.Activator.CreateInstance<T>();
	}
	
	public static object New(System.Type t) {
		return System.Activator.CreateInstance(t);
	}
	
	public static System.Array NewArray(Type t, int len) {
		return Array.CreateInstance(t, len);
	}
}
