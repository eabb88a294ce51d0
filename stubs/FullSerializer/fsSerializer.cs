// Stand-in for FullSerializer (replacement written from its callers): the reflection serializer (fsSerializer),
// the converter bases the project derives from (fsBaseConverter, fsConverter, fsDirectConverter) and fsMetaType.
// Objects are written by value: no $id/$ref references, so a converter's RequestCycleSupport is not asked.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace FullSerializer {
	public abstract class fsBaseConverter {
		/// <summary>The serializer this converter was added to; converters serialize their members through it.</summary>
		public fsSerializer Serializer;

		public virtual object CreateInstance(fsData data, Type storageType) { return fsMetaType.Get(storageType).CreateInstance(); }
		public virtual bool RequestCycleSupport(Type storageType) { return false; }
		/// <summary>True: when the value's type differs from the declared one, the data keeps it under "$type".</summary>
		public virtual bool RequestInheritanceSupport(Type storageType) { return true; }
		public abstract fsResult TrySerialize(object instance, out fsData serialized, Type storageType);
		public abstract fsResult TryDeserialize(fsData data, ref object instance, Type storageType);

		protected fsResult CheckType(fsData data, fsDataType type) { return fsSerializer.Check(data, type); }
	}

	/// <summary>A converter for every type it says it can process.</summary>
	public abstract class fsConverter : fsBaseConverter {
		public abstract bool CanProcess(Type type);
	}

	/// <summary>A converter for exactly one type.</summary>
	public abstract class fsDirectConverter : fsBaseConverter {
		public abstract Type ModelType { get; }
	}

	/// <summary>What the serializer knows of a type: how to create it and which members it writes.</summary>
	public class fsMetaType {
		static readonly Dictionary<Type, fsMetaType> cache = new Dictionary<Type, fsMetaType>();
		readonly Type type;
		/// <summary>Public fields, and fields or properties marked [SerializeField] or [fsProperty]; never [fsIgnore] or [NonSerialized].</summary>
		internal readonly List<MemberInfo> Members = new List<MemberInfo>();

		fsMetaType(Type type) {
			this.type = type;
			for (var t = type; t != null && t != typeof(object); t = t.BaseType) {
				foreach (var m in t.GetMembers(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					var field = m as FieldInfo;
					var prop = m as PropertyInfo;
					bool marked = m.IsDefined(typeof(SerializeField), true) || m.IsDefined(typeof(fsPropertyAttribute), true);
					// Properties are taken only when marked with [SerializeField] or [fsProperty];
					// FullSerializer also serializes public auto-properties with a public getter
					// and setter by default, so such properties are skipped here.
					bool wanted = field != null ? field.IsPublic || marked
						: prop != null && marked && prop.CanRead && prop.CanWrite && prop.GetIndexParameters().Length == 0;
					if (wanted && !typeof(Delegate).IsAssignableFrom(TypeOf(m)) && !m.IsDefined(typeof(fsIgnoreAttribute), true) && !m.IsDefined(typeof(NonSerializedAttribute), true)
						&& !Members.Any(known => known.Name == m.Name))
						Members.Add(m);
				}
			}
		}

		public static fsMetaType Get(Type type) {
			fsMetaType meta;
			if (!cache.TryGetValue(type, out meta)) cache[type] = meta = new fsMetaType(type);
			return meta;
		}

		public object CreateInstance() {
			if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(type, true);
			return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
		}

		internal static Type TypeOf(MemberInfo m) { return m is FieldInfo ? ((FieldInfo)m).FieldType : ((PropertyInfo)m).PropertyType; }
		internal static object GetValue(MemberInfo m, object obj) { return m is FieldInfo ? ((FieldInfo)m).GetValue(obj) : ((PropertyInfo)m).GetValue(obj, null); }
		internal static void SetValue(MemberInfo m, object obj, object value) {
			if (m is FieldInfo) ((FieldInfo)m).SetValue(obj, value);
			else ((PropertyInfo)m).SetValue(obj, value, null);
		}
	}

	/// <summary>
	/// Converts values to fsData and back: the added converters first (direct ones by exact type, the others by CanProcess,
	/// the latest added first), then primitives, strings, enums, DateTime, nullables, arrays, lists, dictionaries and objects
	/// (by their fsMetaType members). fsConfig's static fields are read at each call.
	/// </summary>
	public class fsSerializer {
		const string TypeKey = "$type";
		readonly List<fsBaseConverter> converters = new List<fsBaseConverter>();

		public void AddConverter(fsBaseConverter converter) {
			converter.Serializer = this;
			converters.Insert(0, converter);
		}

		fsBaseConverter ConverterFor(Type type) {
			foreach (var converter in converters) {
				var direct = converter as fsDirectConverter;
				if (direct != null ? direct.ModelType == type : ((fsConverter)converter).CanProcess(type)) return converter;
			}
			return null;
		}

		public fsResult TrySerialize<T>(T instance, out fsData data) {
			return TrySerialize(typeof(T), instance, out data);
		}

		public fsResult TryDeserialize<T>(fsData data, ref T instance) {
			object boxed = instance;
			var result = TryDeserialize(data, typeof(T), ref boxed);
			if (!result.Failed) instance = (T)boxed;
			return result;
		}

		public fsResult TrySerialize(Type storageType, object instance, out fsData data) {
			if (instance == null) {
				data = new fsData();
				return fsResult.Success;
			}
			var type = instance.GetType();
			var converter = ConverterFor(type);
			fsResult result;
			try {
				result = converter != null ? converter.TrySerialize(instance, out data, type) : SerializeBuiltIn(type, instance, out data);
			} catch (Exception ex) {
				data = null;
				return fsResult.Fail(type.Name + ": " + ex.Message);
			}
			// a value of a derived type keeps its type, written first
			if (!result.Failed && type != (Nullable.GetUnderlyingType(storageType) ?? storageType) && data.IsDictionary
				&& (converter == null || converter.RequestInheritanceSupport(storageType))) {
				// Only dictionary data gets the "$type" key here. FullSerializer also wraps other
				// data in a dictionary under "$content" so that its type is kept. Here, a derived
				// value whose data is a list, string or number is written without its type and
				// reads back as the declared type.
				var typed = new Dictionary<string, fsData> { { TypeKey, new fsData(type.FullName) } };
				foreach (var pair in data.AsDictionary) typed[pair.Key] = pair.Value;
				data = new fsData(typed);
			}
			return result;
		}

		public fsResult TryDeserialize(fsData data, Type storageType, ref object result) {
			if (data.IsNull) {
				if (!storageType.IsValueType || Nullable.GetUnderlyingType(storageType) != null) result = null;
				return fsResult.Success;
			}
			var type = Nullable.GetUnderlyingType(storageType) ?? storageType;
			fsData typeName;
			if (data.IsDictionary && data.AsDictionary.TryGetValue(TypeKey, out typeName) && typeName.IsString) {
				var found = FindType(typeName.AsString);
				if (found == null || !type.IsAssignableFrom(found)) return fsResult.Fail("Type " + typeName.AsString + " is not a " + type);
				type = found;
			}
			try {
				var converter = ConverterFor(type);
				if (converter == null) return DeserializeBuiltIn(data, type, ref result);
				if (result == null || result.GetType() != type) result = converter.CreateInstance(data, type);
				return converter.TryDeserialize(data, ref result, type);
			} catch (Exception ex) {
				return fsResult.Fail(type.Name + ": " + ex.Message);
			}
		}

		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		static Type FindType(string name) {
			Type type;
			if (!types.TryGetValue(name, out type))
				types[name] = type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
			return type;
		}

		static Type ElementType(Type type, Type generic, int index) {
			if (type.IsArray) return type.GetElementType();
			var face = type.GetInterfaces().Concat(new[] { type }).FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == generic);
			return face != null ? face.GetGenericArguments()[index] : typeof(object);
		}

		fsResult SerializeBuiltIn(Type type, object instance, out fsData data) {
			var inv = CultureInfo.InvariantCulture;
			var result = fsResult.Success;
			if (instance is string) data = new fsData((string)instance);
			else if (instance is bool) data = new fsData((bool)instance);
			else if (type.IsEnum) data = fsConfig.SerializeEnumsAsInteger ? new fsData(Convert.ToInt64(instance)) : new fsData(instance.ToString());
			else if (instance is long || instance is ulong) data = fsConfig.Serialize64BitIntegerAsString ? new fsData(Convert.ToString(instance, inv)) : new fsData(instance is long ? (long)instance : unchecked((long)(ulong)instance));
			else if (instance is float) data = new fsData(double.Parse(((float)instance).ToString("R", inv), inv));
			else if (instance is double || instance is decimal) data = new fsData(Convert.ToDouble(instance, inv));
			else if (type.IsPrimitive) data = new fsData(Convert.ToInt64(instance, inv));
			else if (instance is DateTime) data = new fsData(((DateTime)instance).ToString(fsConfig.CustomDateTimeFormatString ?? "o", inv));
			else if (instance is IDictionary) {
				data = fsData.CreateDictionary();
				var valueType = ElementType(type, typeof(IDictionary<,>), 1);
				// Every key is written with Convert.ToString, and DeserializeBuiltIn turns it back
				// with Enum.Parse or Convert.ChangeType. FullSerializer writes a dictionary as a
				// list of Key/Value pairs when its keys do not serialize to strings.
				foreach (DictionaryEntry entry in (IDictionary)instance) {
					fsData item;
					var itemResult = TrySerialize(valueType, entry.Value, out item);
					result.AddMessages(itemResult);
					if (!itemResult.Failed) data.AsDictionary[Convert.ToString(entry.Key, inv)] = item;
				}
			} else if (instance is IEnumerable) {
				data = fsData.CreateList();
				var elementType = ElementType(type, typeof(IEnumerable<>), 0);
				foreach (var element in (IEnumerable)instance) {
					fsData item;
					result += TrySerialize(elementType, element, out item);
					data.AsList.Add(item);
				}
			} else {
				data = fsData.CreateDictionary();
				foreach (var member in fsMetaType.Get(type).Members) {
					fsData item;
					var itemResult = TrySerialize(fsMetaType.TypeOf(member), fsMetaType.GetValue(member, instance), out item);
					result.AddMessages(itemResult);
					if (!itemResult.Failed) data.AsDictionary[member.Name] = item;
				}
			}
			return result;
		}

		fsResult DeserializeBuiltIn(fsData data, Type type, ref object instance) {
			var inv = CultureInfo.InvariantCulture;
			var result = fsResult.Success;
			if (type == typeof(string)) {
				if ((result += Check(data, fsDataType.String)).Failed) return result;
				instance = data.AsString;
			} else if (type == typeof(bool)) {
				if ((result += Check(data, fsDataType.Boolean)).Failed) return result;
				instance = data.AsBool;
			} else if (type.IsEnum) {
				instance = data.IsString ? Enum.Parse(type, data.AsString) : Enum.ToObject(type, Convert.ToInt64(data.value, inv));
			} else if (type.IsPrimitive || type == typeof(decimal)) {
				instance = Convert.ChangeType(data.value, type, inv);
			} else if (type == typeof(DateTime)) {
				if ((result += Check(data, fsDataType.String)).Failed) return result;
				var format = fsConfig.CustomDateTimeFormatString;
				instance = format != null ? DateTime.ParseExact(data.AsString, format, inv) : DateTime.Parse(data.AsString, inv, DateTimeStyles.RoundtripKind);
			} else if (typeof(IDictionary).IsAssignableFrom(type)) {
				if ((result += Check(data, fsDataType.Object)).Failed) return result;
				var dict = (IDictionary)(instance ?? fsMetaType.Get(type).CreateInstance());
				dict.Clear();
				Type keyType = ElementType(type, typeof(IDictionary<,>), 0), valueType = ElementType(type, typeof(IDictionary<,>), 1);
				foreach (var pair in data.AsDictionary) {
					object value = null;
					var itemResult = TryDeserialize(pair.Value, valueType, ref value);
					result.AddMessages(itemResult);
					if (!itemResult.Failed)
						dict[keyType.IsEnum ? Enum.Parse(keyType, pair.Key) : Convert.ChangeType(pair.Key, keyType, inv)] = value;
				}
				instance = dict;
			} else if (type.IsArray || typeof(IList).IsAssignableFrom(type)) {
				if ((result += Check(data, fsDataType.Array)).Failed) return result;
				var elementType = ElementType(type, typeof(IEnumerable<>), 0);
				var list = type.IsArray ? new List<object>() : (IList)(instance ?? fsMetaType.Get(type).CreateInstance());
				list.Clear();
				foreach (var item in data.AsList) {
					object element = null;
					result += TryDeserialize(item, elementType, ref element);
					list.Add(element);
				}
				if (type.IsArray) {
					var array = Array.CreateInstance(elementType, list.Count);
					list.CopyTo(array, 0);
					list = array;
				}
				instance = list;
			} else {
				if ((result += Check(data, fsDataType.Object)).Failed) return result;
				if (instance == null || instance.GetType() != type) instance = fsMetaType.Get(type).CreateInstance();
				foreach (var member in fsMetaType.Get(type).Members) {
					fsData item;
					if (!data.AsDictionary.TryGetValue(member.Name, out item)) continue;
					var value = fsMetaType.GetValue(member, instance);
					var itemResult = TryDeserialize(item, fsMetaType.TypeOf(member), ref value);
					result.AddMessages(itemResult);
					if (!itemResult.Failed) fsMetaType.SetValue(member, instance, value);
				}
			}
			return result;
		}

		internal static fsResult Check(fsData data, fsDataType type) {
			return data.Type == type ? fsResult.Success : fsResult.Fail("Expected " + type + " but got " + data.Type + " in " + data);
		}
	}
}
