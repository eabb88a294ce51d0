/*
 * Converts plain classes to and from compact JSON with its own fsSerializer, which has no
 * MonoBehaviour converter. Both directions fail on any error or warning.
 */
using FullSerializer;

public static class fsSerializerHelper {
	private readonly static fsSerializer _serializer = new fsSerializer();

	public static string Serialize<T>(T value) where T : class {
		fsData data;
		_serializer.TrySerialize<T>(value, out data).AssertSuccessWithoutWarnings();
		return fsJsonPrinter.CompressedJson(data);
	}

	public static T Deserialize<T>(string serializedState) where T : class {
		// step 1: parse the JSON data
		fsData data = fsJsonParser.Parse(serializedState);

		// step 2: deserialize the data
		T deserialized = null;
		_serializer.TryDeserialize(data, ref deserialized).AssertSuccessWithoutWarnings();
		return deserialized;
	}
}
