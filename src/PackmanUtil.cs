/*
 * Reads a packed archive held in a byte array and returns single files or the whole archive as a
 * Pack. The header gives a tag count and a file count for each tag, followed by a table of file
 * offsets. The last tag holds one text file that lists every file's tag, index and name.
 * GetFile_forPackman slices one file out through that table. decompress and GetFileList_forPackman
 * both build on it: one copies out every file of every tag but the last, and the other parses the
 * name list. Bad indices or empty slices come back as null, not as exceptions.
 */
using UnityEngine;
using System.Collections.Generic;

public class PackmanUtil {
	
	//ロード
	public static byte[] load(byte[] data, int tag, int idx)
	{
		return GetFile_forPackman(data, tag, idx);
	}

	/// <summary>
	/// Looks up a TextAsset by Resources path and returns its raw bytes, or null when no asset is
	/// found.
	/// </summary>
	public static byte[] load_local(string path)
	{
		TextAsset tmp_asset = Resources.Load(path, typeof(TextAsset)) as TextAsset;
		
		if(tmp_asset == null) {
			return null;
		}
		
		return tmp_asset.bytes;
	}
	
	public static PackmanUtil.Pack load(byte[] data)
	{
		return decompress(data);	
	}
	
	/// <summary>
	/// Searches the name list in order for an exact, case-sensitive match and fills tag_id and
	/// index from the first hit. On a miss it returns false and leaves both ref values as they
	/// were.
	/// </summary>
	public static bool getFileInfo(byte[] data, string file_name, ref int tag_id, ref int index)
	{
		PackmanUtil.FileList file_list;
		file_list = GetFileList_forPackman(data);
		
		for(int i=0; i<file_list.file.Count; ++i) {
			if(file_list.file[i].file_name.Equals(file_name))
			{
				index = file_list.file[i].index;
				tag_id = file_list.file[i].tag;
				return true;
			}
		}
		
		return false;
	}
	
	/*解凍*/
	private static PackmanUtil.Pack decompress(byte[] data)
	{
		PackmanUtil.Pack ret = new PackmanUtil.Pack();
		
		//圧縮データリストを取得
		ret.file_list = GetFileList_forPackman(data);
		
		//タグの総数を取得
		ret.tag_num = GetTagNum_forPackman(data);
		// The last tag holds the name list and not file data, so an archive with 4 tags gives a
		// Pack with tag[0..2].
		ret.tag_num -= 1; //ファイルリストの分を除外
		
		ret.tag = new PackmanUtil.Tag[ret.tag_num];
		for(int i=0; i<ret.tag_num; ++i)
		{
			ret.tag[i] = new PackmanUtil.Tag();
			ret.tag[i].tag_id = i;
			
			ret.tag[i].file_num = GetFileNum_forPackman(data, i);
			ret.tag[i].data = new object[ret.tag[i].file_num];
			
			for(int j=0; j<ret.tag[i].file_num; ++j) 
			{
				//解凍済みバイナリを取得
				byte[] data_dec = GetFile_forPackman(data, i, j);
				
				ret.tag[i].data[j] = data_dec;
			}
		}

		return ret;
	}

	private static PackmanUtil.FileList GetFileList_forPackman(byte[] datbuf)
	{
		int num = GetTagNum_forPackman(datbuf);
		// The name list is file 0 of the last tag, whose index is the tag count minus 1.
		byte[] usrbuf = GetFile_forPackman(datbuf, num - 1, 0);
		
		FileList ret = new FileList();
		
		string buf = MemoryUtil.ToString(usrbuf);
		
		string work = buf;
		
		for(;;) 
		{
			FileList.File tmp = new FileList.File();
			
			// A record starts after "@@@" plus one more character. From there, the tag is 3 digits
			// at offset 0, the index is 3 digits at offset 4, and the name starts at offset 8. The
			// next search runs from the current record, so each pass moves on to the following
			// "@@@", and the loop ends when none is left.
			int pos = work.IndexOf("@@@");
			if(pos != -1) { pos += 4; }
			
			if(pos == -1) {
				break;
			}
			
			work = work.Substring(pos);
			
			tmp.tag = int.Parse(work.Substring(0, 3)); //タグ
			tmp.index = int.Parse(work.Substring(4, 3)); //index
			
			// The name ends one character before the newline. For example, with the newline at
			// offset 20, pos is 12 and the name takes 11 characters, offsets 8 to 18.
			pos = work.IndexOf("\n") - 8;
			tmp.file_name = work.Substring(8, pos - 1); //ファイル名
			
			ret.file.Add(tmp);
		}
		
		return ret;
	}
	
	private static byte[] GetFile_forPackman(byte[] datbuf, int tag, int idx)
	{
		//タグの総数と、指定されたタグのファイル数を調べてエラーチェック。
		if( tag < 0 || tag >= GetTagNum_forPackman(datbuf) ||
			idx < 0 ||idx >= GetFileNum_forPackman(datbuf, tag) 
			)
			return null;

		//まず指定されたタグの手前のタグの分を足して、リストデータポインタのズレを作る。
		for(int i=0 ; i<tag ; i++){
			// Turns the per-tag index into a flat table index by adding the file counts of all
			// earlier tags. For example, tag 2 with idx 1, where tags 0 and 1 hold 3 and 5 files,
			// gives 9.
			idx += MtxUtility.ROM_S2(datbuf, 2 + i*2);
		}
		
		//次に、指定されたタグに含まれているファイルのポインタを取得。
		int file_pos = MtxUtility.ROM_S2(datbuf, 0)*2 + 2 + idx*4;
		int pos = MtxUtility.ROM_S4(datbuf, file_pos);
		int fsize = MtxUtility.ROM_S4(datbuf, file_pos+4) - pos;
		
		//ファイルサイズ設定
		if(fsize <= 0) {
			return null;
		}

		byte[] ret = new byte[fsize];
		if(MemoryUtil.Copy(datbuf, ref ret, pos, fsize) == false) {
			return null;
		}
		
		return ret;
	}
	
	private static int GetTagNum_forPackman(byte[] datbuf)
	{
		return MtxUtility.ROM_S2(datbuf, 0);
	}
	
	private static int GetFileNum_forPackman(byte[] datbuf, int tag_id)
	{
		return MtxUtility.ROM_S2(datbuf, 2 + tag_id*2);
	}

	/*タグ*/
	public class Tag
	{
		public int tag_id; //タグ番号
		
		public int file_num; //ファイル数
		public object[] data; //ファイルデータ(byte[] or packman)

		
		public Tag() {}
		
		//インデクサ。タグ配下のファイルデータを取得
		public byte[] this[int index] {
			get {
				// Returns null for an index out of range. Pack.getFile and getTag index the tag
				// array directly and do no such check.
				if(index >= data.Length || index < 0) {
					return null;
				}
				
				return (byte[])data[index];	
			}
		}
		
	}

	/*ファイルリスト*/
	public class FileList
	{
		public List<File> file;
		public FileList() 
		{
			file = new List<File>();
		}
		
		//指定したタグに含まれるすべてのファイルを取得
		public List<File> getTagFile(int tag_id)
		{
			List<File> ret = new List<File>();
			foreach(File itr in file)
			{
				if(itr.tag == tag_id) {
					ret.Add(itr);	
				}
			}

			return ret;
		}
		
		//ファイル情報を取得
		public File getFile(int tag_id, int index)
		{
			foreach(File itr in file)
			{
				if(itr.tag == tag_id && itr.index == index) {
					return itr;	
				}
			}
			
			return null;
		}

		//ファイル情報
		public class File
		{
			public int index;	//ファイルインデックス
			public int tag;		//タグ
			public string file_name; //ファイル名
		}


	}

	public class Pack
	{

		public FileList file_list; //ファイルリスト
		public int tag_num; //タグの数
		public Tag[] tag; //タグ
			
		//ファイル情報を取得する
		public byte[] getFile(int tag_id, int index)
		{
			return tag[tag_id][index];
		}
		public FileList.File getFileInfo(int tag_id, int index)
		{
			return file_list.getFile(tag_id, index);
		}
		
		//タグ情報を取得する
		public Tag getTag(int tag_id)
		{
			return tag[tag_id];
		}
	}
}
