/*
 * A FullSerializer converter for classes tagged with MarkedAttribute that stores only their tagged
 * members, each under its member name in a JSON object. Members are found through
 * PSReflection.GetPSMembers. Each member value goes back through the serializer, so nested types
 * use their own converters. When reading, CreateInstance returns
 * MarkedSerializerHelper.currentMarkedRoot if its type matches, so an existing object is filled
 * in. Members missing from the data keep their current values.
 */
using System;
using FullSerializer;
using System.Reflection;

public class MarkedConverter : FullSerializer.fsConverter {
    public override bool CanProcess(Type type)
    {
        // inherit is false, so a subclass of a tagged class is handled only if it is tagged
        // itself.
        return type.GetCustomAttributes(typeof(MarkedAttribute), false).Length > 0;
    }

    public override object CreateInstance(fsData data, Type storageType)
    {
        if (MarkedSerializerHelper.currentMarkedRoot != null && storageType == MarkedSerializerHelper.currentMarkedRoot.GetType())
        {
            // if we have this instance for deserialization, we cannot create a new instance.
            object instance = MarkedSerializerHelper.currentMarkedRoot;
            // Cleared after one use, so nested objects of the same type get fresh instances
            // instead of the root.
            MarkedSerializerHelper.currentMarkedRoot = null;
            return instance;
        }
        else
        {
            fsMetaType metaType = fsMetaType.Get(storageType);
            // Otherwise the instance is created the way FullSerializer's own type metadata creates
            // it.
            return metaType.CreateInstance();
        }
    }

    public override bool RequestCycleSupport(Type storageType) {
        // With cycle and inheritance support both off, the serializer adds no reference or type
        // metadata for these objects.
        return false;
    }

    public override bool RequestInheritanceSupport(Type storageType) {
        return false;
    }

    private void SerializeMember(ref fsResult result, ref fsData parent, string name, Type storageType, object obj) {
        fsData fieldData;
        fsResult fieldRes = Serializer.TrySerialize(storageType, obj, out fieldData);
        result.AddMessages(fieldRes);
        // A member that fails to serialize is left out of the dictionary, while its messages still
        // go into the overall result.
        if (fieldRes.Failed) {
            return;
        }
        parent.AsDictionary[name] = fieldData;
    }
    public override fsResult TrySerialize(object instance, out fsData serialized, Type storageType) {
        serialized = fsData.CreateDictionary();
        var result = fsResult.Success;
        PSMemberInfo[] members = PSReflection.GetPSMembers(instance.GetType());
        foreach (PSMemberInfo member in members)
        {
            // Only tagged members are written; everything else on the object is left out.
            if (member.GetCustomAttributes(typeof(MarkedAttribute), true).Length > 0) {
                SerializeMember(ref result, ref serialized, member.Name, member.MemberType, member.GetValue(instance));
            }
        }
        return result;
    }

    public bool DeserializeMember(ref fsResult result, ref fsData parent, string name, Type storageType, ref object instance) {
        fsData fieldData;
        // Returns false both when the name is absent and when its data fails, so in either case
        // the caller leaves the member untouched.
        if (parent.AsDictionary.TryGetValue(name, out fieldData)) {
            fsResult fieldRes = Serializer.TryDeserialize(fieldData, storageType, ref instance);
            result.AddMessages(fieldRes);
            if (fieldRes.Failed) {
                return false;
            }
            return true;
        }
        return false;
    }

    public override fsResult TryDeserialize(fsData data, ref object instance, Type storageType) {
        var result = fsResult.Success;

        // Data that is not an object fails at once, before any member is changed.
        if ((result += CheckType(data, fsDataType.Object)).Failed) {
            return result;
        }

        PSMemberInfo[] members = PSReflection.GetPSMembers(instance.GetType());
        foreach (PSMemberInfo member in members) {
            if (member.GetCustomAttributes(typeof(MarkedAttribute), true).Length > 0) {
                // The current value goes in by ref, so FullSerializer can deserialize into the
                // existing object.
                object val = member.GetValue(instance);
                if (DeserializeMember(ref result, ref data, member.Name, member.MemberType, ref val)) {
                    // The value is written back even for reference types, because the deserializer
                    // may have replaced the instance.
                    member.SetValue(instance, val);
                }
            }
        }
        return result;
    }
}
