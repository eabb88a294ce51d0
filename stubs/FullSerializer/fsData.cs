// Stand-in for FullSerializer (replacement written from its callers): the data model (fsData, fsDataType),
// results (fsResult), the static fsConfig of the old API and the member attributes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace FullSerializer {
	public enum fsDataType { Array, Object, Double, Int64, Boolean, String, Null }

	/// <summary>One JSON value: null, bool, double, Int64, string, list or dictionary.</summary>
	public sealed class fsData {
		internal readonly object value;
		public fsDataType Type { get; private set; }

		public fsData() { Type = fsDataType.Null; }
		public fsData(bool b) { value = b; Type = fsDataType.Boolean; }
		public fsData(double d) { value = d; Type = fsDataType.Double; }
		public fsData(long i) { value = i; Type = fsDataType.Int64; }
		public fsData(string str) { value = str; Type = str == null ? fsDataType.Null : fsDataType.String; }
		public fsData(List<fsData> list) { value = list; Type = fsDataType.Array; }
		public fsData(Dictionary<string, fsData> dict) { value = dict; Type = fsDataType.Object; }

		public static fsData CreateDictionary() { return new fsData(new Dictionary<string, fsData>()); }
		public static fsData CreateList() { return new fsData(new List<fsData>()); }

		public bool IsNull { get { return Type == fsDataType.Null; } }
		public bool IsString { get { return Type == fsDataType.String; } }
		public bool IsDictionary { get { return Type == fsDataType.Object; } }

		public string AsString { get { return As<string>(fsDataType.String); } }
		public bool AsBool { get { return As<bool>(fsDataType.Boolean); } }
		public List<fsData> AsList { get { return As<List<fsData>>(fsDataType.Array); } }
		public Dictionary<string, fsData> AsDictionary { get { return As<Dictionary<string, fsData>>(fsDataType.Object); } }

		T As<T>(fsDataType type) {
			if (Type != type) throw new InvalidCastException("fsData is " + Type + ", not " + type + ": " + this);
			return (T)value;
		}

		public override string ToString() { return fsJsonPrinter.CompressedJson(this); }
	}

	/// <summary>Success or failure of an operation, with the messages (warnings) gathered on the way.</summary>
	public struct fsResult {
		public static readonly fsResult Success = new fsResult();
		bool failed;
		string[] messages;

		public bool Failed { get { return failed; } }
		IEnumerable<string> RawMessages { get { return messages ?? new string[0]; } }

		public static fsResult Fail(string warning) { return new fsResult { failed = true, messages = new[] { warning } }; }

		/// <summary>Takes over the other result's messages (not its failure).</summary>
		public void AddMessages(fsResult result) { messages = RawMessages.Concat(result.RawMessages).ToArray(); }

		public static fsResult operator +(fsResult a, fsResult b) {
			return new fsResult { failed = a.failed || b.failed, messages = a.RawMessages.Concat(b.RawMessages).ToArray() };
		}

		public fsResult AssertSuccessWithoutWarnings() {
			if (failed || RawMessages.Any()) throw new Exception((failed ? "fsResult failed: " : "fsResult has warnings: ") + string.Join("; ", RawMessages));
			return this;
		}
	}

	/// <summary>Settings of the old API: static fields that callers toggle around a call.</summary>
	public static class fsConfig {
		public static bool SerializeEnumsAsInteger;
		public static bool Serialize64BitIntegerAsString;
		public static string CustomDateTimeFormatString;
	}

	/// <summary>Serialize this member (a property, or a non-public field).</summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class fsPropertyAttribute : Attribute { }

	/// <summary>Never serialize this member.</summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class fsIgnoreAttribute : Attribute { }
}
