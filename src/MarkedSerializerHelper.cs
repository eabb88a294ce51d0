/*
 * Wraps one shared fsSerializer with MarkedConverter registered, and converts between objects and
 * compact JSON. Deserialize can fill an existing object: it places that object in
 * currentMarkedRoot, and the converter takes it when creating an instance of the same type.
 */
using FullSerializer;

public static class MarkedSerializerHelper {

    public static readonly fsSerializer serializer;
    public static object currentMarkedRoot;
    static MarkedSerializerHelper() {
        serializer = new fsSerializer();
        serializer.AddConverter(new MarkedConverter());
    }
    public static string Serialize<T>(T value) where T : class {
        fsData data;
        // Any failure or warning raises an error instead of returning partial output.
        serializer.TrySerialize<T>(value, out data).AssertSuccessWithoutWarnings();
        return fsJsonPrinter.CompressedJson(data);
    }

    public static T Deserialize<T>(string serializedState, object serializeTo = null) where T : class {
        // Passing null also clears any root left from an earlier call.
        currentMarkedRoot = serializeTo;
        fsData data = fsJsonParser.Parse(serializedState);
        T deserialized = null;
        serializer.TryDeserialize<T>(data, ref deserialized).AssertSuccessWithoutWarnings();
        return deserialized;
    }
}
