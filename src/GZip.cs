/// <summary>
/// gzip 解凍機能
/// 
/// </summary>
using System;
using System.IO;
using System.Collections;

public class GZip
{
	/// <summary>
	/// Set only when decompressAsync runs to completion, so read it after the coroutine finishes.
	/// </summary>
	public static byte[]	last_data { get; private set; }


	/// <summary>
	/// Coroutine form of decompress that yields after each chunk of at most ONE_WRITE_SIZE bytes is
	/// written, spreading large input over several frames.
	/// </summary>
	public static IEnumerator		decompressAsync(byte[] zipData) {
		byte[]				data = zipData;
		int					nReadSize	= 0; //1回の処理で読み込んだデータサイズ用ワーク
		byte[]	bBuffer		= new byte[ONE_WRITE_SIZE]; //一度に読み込むサイズのデータ領域
		
		MemoryStream		InAfterCompress = new MemoryStream( data ); //展開処理が必要なストリーム
		Ionic.Zlib.GZipStream		GZStream = new Ionic.Zlib.GZipStream( InAfterCompress, Ionic.Zlib.CompressionMode.Decompress );
		MemoryStream		OutAfterDeCompress = new MemoryStream();
		
		//展開開始
		while ((nReadSize = GZStream.Read(bBuffer, 0, bBuffer.Length)) > 0){
			OutAfterDeCompress.Write(bBuffer, 0, nReadSize);
			yield return null;
		}
		GZStream.Close();
		
		last_data = OutAfterDeCompress.ToArray();
	}


	public static byte[]	decompress(byte[] zipData) {
		byte[]				data = zipData;
		int					nReadSize = 0; //1回の処理で読み込んだデータサイズ用ワーク
		byte[]				bBuffer = new byte[ONE_WRITE_SIZE]; //一度に読み込むサイズのデータ領域
		
		MemoryStream		InAfterCompress = new MemoryStream( data ); //展開処理が必要なストリーム
		Ionic.Zlib.GZipStream		GZStream = new Ionic.Zlib.GZipStream( InAfterCompress, Ionic.Zlib.CompressionMode.Decompress );
		MemoryStream		OutAfterDeCompress = new MemoryStream();
		
		//展開開始
		try{
		// Read returns 0 at the end of the gzip stream, which ends the loop, and each pass appends
		// only the nReadSize bytes actually read.
		while ((nReadSize = GZStream.Read(bBuffer, 0, bBuffer.Length)) > 0){
			OutAfterDeCompress.Write(bBuffer, 0, nReadSize);
		}
		}catch( System.Exception e ){
			// Any decompression error is passed on to the caller.
			throw e;
		}
		GZStream.Close();
		
		return OutAfterDeCompress.ToArray();
	}
	
	/// <summary>
	/// Reads the whole file with a single Read call, then decompresses those bytes with the
	/// byte-array overload.
	/// </summary>
	public static byte[]	decompress(string zipPath) {
		FileStream fs = new FileStream( zipPath, FileMode.Open, FileAccess.Read);
		byte[] data = new byte[fs.Length];
		fs.Read(data, 0, (int)fs.Length);
		fs.Close();
		
		return decompress( data );
	}
	
	public static byte[]	compress(byte[] data) {
		MemoryStream	ms = new MemoryStream();
		Ionic.Zlib.GZipStream	gs = new Ionic.Zlib.GZipStream( ms, Ionic.Zlib.CompressionMode.Compress );
		
		gs.Write( data , 0, data.Length );
		// Closing the gzip stream flushes the compressed tail into ms, so ToArray must come after
		// it.
		gs.Close();
		
		return ms.ToArray();
	}
	
	
	/// <summary>
	/// Chunk size in bytes for every read loop in this class, GZipThread included.
	/// </summary>
	private const int		ONE_WRITE_SIZE		= 2048;
	
	
	/// <summary>
	/// Takes input in dat. Its decompress fills out_data with the unpacked bytes, and clear drops
	/// both references.
	/// </summary>
	class GZipThread
	{
		public byte[] dat;
		public byte[] out_data;
		
		public void		clear() {
			out_data = null;
			dat = null;
		}

		public void		decompress() {
			byte[]			bBuffer = new byte[ONE_WRITE_SIZE]; //一度に読み込むサイズのデータ領域
			
			MemoryStream	InAfterCompress = new MemoryStream( dat ); //展開処理が必要なストリーム
			Ionic.Zlib.GZipStream GZStream = new Ionic.Zlib.GZipStream( InAfterCompress, Ionic.Zlib.CompressionMode.Decompress );
			MemoryStream	OutAfterDeCompress = new MemoryStream();
			
			//展開開始
			int	nReadSize = 0; //1回の処理で読み込んだデータサイズ用ワーク
			while ((nReadSize = GZStream.Read(bBuffer, 0, bBuffer.Length)) > 0){
				OutAfterDeCompress.Write(bBuffer, 0, nReadSize);
			}
			GZStream.Close();
			
			out_data = OutAfterDeCompress.ToArray();
		}
		
		public void		compress() {
		}
	}
}
