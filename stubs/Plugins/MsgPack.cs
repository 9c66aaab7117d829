// Stand-in for the MsgPack ObjectPacker: Pack(object) writes an object of the game's plain classes (public fields) as MessagePack; Unpack(Type, byte[]) reads it back. The work is handed on to the MessagePack package's contractless resolver.
using System;
using MessagePack;
using MessagePack.Resolvers;

namespace MsgPack
{
	public class ObjectPacker
	{
		static readonly MessagePackSerializerOptions options = ContractlessStandardResolver.Options;

		public byte[] Pack(object o)
		{
			Type t = (o != null) ? o.GetType() : typeof(object);
			return MessagePackSerializer.Serialize(t, o, options);
		}

		public object Unpack(Type type, byte[] buf)
		{
			return MessagePackSerializer.Deserialize(type, buf, options);
		}
	}
}
