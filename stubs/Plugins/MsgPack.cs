// Stand-in for the MsgPack ObjectPacker: Pack(object) writes an object of the game's plain classes (public fields) as MessagePack; Unpack(Type, byte[]) reads it back. The work is handed on to the MessagePack package's contractless resolver; a class with no parameterless constructor (a battle card's Info in the quest save) is read back into an uninitialized object, its public fields set by name.
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.Serialization;
using MessagePack;
using MessagePack.Formatters;
using MessagePack.Resolvers;

namespace MsgPack
{
	public class ObjectPacker
	{
		static readonly MessagePackSerializerOptions options = ContractlessStandardResolver.Options.WithResolver(
			CompositeResolver.Create(new FieldsResolver(), ContractlessStandardResolver.Instance));

		public byte[] Pack(object o)
		{
			Type t = (o != null) ? o.GetType() : typeof(object);
			return MessagePackSerializer.Serialize(t, o, options);
		}

		public object Unpack(Type type, byte[] buf)
		{
			return MessagePackSerializer.Deserialize(type, buf, options);
		}

		// The classes the contractless resolver can't build: no parameterless constructor, not a collection.
		class FieldsResolver : IFormatterResolver
		{
			public IMessagePackFormatter<T> GetFormatter<T>()
			{
				Type t = typeof(T);
				bool plain = t.IsClass && !t.IsAbstract && t != typeof(string) && !typeof(IEnumerable).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) == null;
				return plain ? new FieldsFormatter<T>() : null;
			}
		}

		// A map of the public fields by name, as the contractless resolver writes one.
		class FieldsFormatter<T> : IMessagePackFormatter<T>
		{
			public void Serialize(ref MessagePackWriter writer, T value, MessagePackSerializerOptions options)
			{
				if (value == null) {
					writer.WriteNil();
					return;
				}
				FieldInfo[] fields = typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance);
				writer.WriteMapHeader(fields.Length);
				foreach (FieldInfo f in fields) {
					writer.Write(f.Name);
					MessagePackSerializer.Serialize(f.FieldType, ref writer, f.GetValue(value), options);
				}
			}

			public T Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
			{
				if (reader.TryReadNil()) {
					return default(T);
				}
				object obj = FormatterServices.GetUninitializedObject(typeof(T));
				int n = reader.ReadMapHeader();
				for (int i = 0; i < n; i++) {
					FieldInfo f = typeof(T).GetField(reader.ReadString(), BindingFlags.Public | BindingFlags.Instance);
					if (f == null) {
						reader.Skip();
						continue;
					}
					f.SetValue(obj, MessagePackSerializer.Deserialize(f.FieldType, ref reader, options));
				}
				return (T)obj;
			}
		}
	}
}
