// Stand-in for the MsgPack ObjectPacker: Pack(object) writes an object of the game's plain classes as MessagePack; Unpack(Type, byte[]) reads it back. The work is handed on to the MessagePack package's contractless resolver (public members); a class marked [Serializable] (the quest save's skill parameters with their private buffs), a non-public class, and a class with no parameterless constructor (a battle card's Info in the quest save) are written as a map of the fields they declare by name, public and not, and read back into a new object (an uninitialized one without that constructor).
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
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

		// The game's classes written field by field (not a collection): marked [Serializable] (their
		// non-public fields too), not public, or with no parameterless constructor; the contractless
		// resolver packs public members only and builds only public classes with that constructor.
		class FieldsResolver : IFormatterResolver
		{
			public IMessagePackFormatter<T> GetFormatter<T>()
			{
				Type t = typeof(T);
				bool plain = t.IsClass && !t.IsAbstract && t.Assembly != typeof(object).Assembly && !typeof(IEnumerable).IsAssignableFrom(t)
					&& (t.IsSerializable || !t.IsVisible || t.GetConstructor(Type.EmptyTypes) == null);
				return plain ? new FieldsFormatter<T>() : null;
			}
		}

		// A map of the fields the class declares by name, public and not ([NonSerialized] and a property's
		// hidden field aside, as the contractless resolver leaves a property with a private setter).
		class FieldsFormatter<T> : IMessagePackFormatter<T>
		{
			const BindingFlags Fields = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
			// Found once for the class: a user's cards pass through here one by one at each copy.
			static readonly FieldInfo[] written = Array.FindAll(typeof(T).GetFields(Fields), f => !f.IsNotSerialized && !f.IsDefined(typeof(CompilerGeneratedAttribute), false));
			static readonly bool constructible = typeof(T).GetConstructor(Fields, null, Type.EmptyTypes, null) != null;

			public void Serialize(ref MessagePackWriter writer, T value, MessagePackSerializerOptions options)
			{
				if (value == null) {
					writer.WriteNil();
					return;
				}
				writer.WriteMapHeader(written.Length);
				foreach (FieldInfo f in written) {
					writer.Write(f.Name);
					MessagePackSerializer.Serialize(f.FieldType, ref writer, f.GetValue(value), options);
				}
			}

			public T Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
			{
				if (reader.TryReadNil()) {
					return default(T);
				}
				object obj = constructible ? Activator.CreateInstance(typeof(T), true) : FormatterServices.GetUninitializedObject(typeof(T));
				int n = reader.ReadMapHeader();
				for (int i = 0; i < n; i++) {
					FieldInfo f = typeof(T).GetField(reader.ReadString(), Fields);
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
