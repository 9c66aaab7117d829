// ------------------------------
using System.Collections;
using System.Collections.Generic;

// ------------------------------
[System.Serializable]
public class BitArray
{
	// ------------------------------
	public const int BASE_VAL_SIZE = 24;	// 基準になるサイズ

	// ------------------------------
	private List<Bit>	b;
	/// <summary>
	/// Number of int words in use, set by create; reverse() walks this count.
	/// </summary>
	public int ARRAY_SIZE;

	// ------------------------------
	public BitArray() { this.b = new List<Bit>(); }

	public List<Bit> Data
	{
		get { return this.b; }
	}

	// 初期化
	public void create( int num )
	{
		// Ceiling division: create(50) gives (50+23)/24 = 3 words, which is 72 usable bits.
		ARRAY_SIZE = ( num + BASE_VAL_SIZE - 1 ) / BASE_VAL_SIZE;

		this.b.Clear();

		for(int i=0; i<ARRAY_SIZE; i++)
		{
			this.b.Add( new Bit() );
		}

		initialize();
	}

	// 添字演算子
	public bool this[int index]
	{
		get { return get( index ); }
		set { set( index, value ); }
	}

	public int getBitmap( int index )
	{
		return this.b[index].b;
	}

	public void setBitmap( int index, int bit )
	{
		this.b[index].b = bit;
	}

	// すべてのビットをfalseにセットする
	public void initialize()
	{
		foreach( var it in this.b )
		{
			it.b = 0;
		}
	}

	// 指定番目のビットにboolをセットする
	public void set( int id, bool flag )
	{
		// Bit id is stored in word id/24 at position id%24; e.g. id 30 is bit 6 of word 1, and ids
		// at or past ARRAY_SIZE*24 index past the list.
		if( flag ) this.b[id / BASE_VAL_SIZE].b |=  ( 1 << ( id % BASE_VAL_SIZE ) ); //1のままにしとかないと何回も予約した場合おかしくなっちゃう
		else	   this.b[id / BASE_VAL_SIZE].b &= ~( 1 << ( id % BASE_VAL_SIZE ) ); // ~反転にすることで&しても 0 になるようにする
	}

	// 指定番目のビットがtureかどうか
	public bool get( int id )
	{
		if( b == null ) return false;

		return ( ( b[id / BASE_VAL_SIZE].b & ( 1 << id % BASE_VAL_SIZE ) ) == 0) ? false : true;
	}

	// ビットの反転
	public void reverse( int id ) { set( id, !get( id ) ); }

	// 全体のビットの反転
	public void reverse()
	{
		for( int i = 0 ; i < ARRAY_SIZE ; i++ )
		{ 
			// Flips every bit of each word, including padding bits past the count given to create
			// and the bits above 24.
			this.b[i].b = ~this.b[i].b;
		}
	}
}
