/*
 * Reflection helpers for calling non-public methods by name, plus PSMemberInfo, a single wrapper
 * over fields and properties so callers can list, read and write both the same way. GetPSMember
 * and GetPSMembers build wrappers from a type's properties and fields. PSMemberInfo then passes
 * each call to whichever of the two it holds.
 */
using UnityEngine;
using System.Reflection;
using System.Collections.Generic;
using System;

public static class PSReflection
{
    /// <summary>
    /// Looks up only non-public instance methods of the object's runtime type by name. Overloads
    /// sharing the name make GetMethod throw AmbiguousMatchException.
    /// </summary>
    public static void CallInstanceMethod(object obj, string methodName, params object[] parameters)
    {
        var method = obj.GetType().GetMethod(methodName,
          BindingFlags.NonPublic | BindingFlags.Instance);
        method.Invoke(obj, parameters);
    }

    /// <summary>
    /// Same lookup, but the result is cast to Tret, so a value-type return is unboxed and a
    /// mismatched type throws InvalidCastException.
    /// </summary>
    public static Tret CallInstanceMethod<Tret>(object obj, string methodName, params object[] parameters)
    {
        var method = obj.GetType().GetMethod(methodName,
          BindingFlags.NonPublic | BindingFlags.Instance);
        return (Tret)method.Invoke(obj, parameters);
    }

    /// <summary>
    /// Static variant on Tstatic: null is passed as the target, and only non-public static methods
    /// are searched.
    /// </summary>
    public static void CallStaticMethod<Tstatic>(string methodName, params object[] parameters)
    {
        var method = typeof(Tstatic).GetMethod(methodName,
           BindingFlags.NonPublic | BindingFlags.Static);
        method.Invoke(null, parameters);
    }

    public static Tret CallStaticMethod<Tstatic, Tret>(string methodName, params object[] parameters)
    {
        var method = typeof(Tstatic).GetMethod(methodName,
           BindingFlags.NonPublic | BindingFlags.Static);
        return (Tret)method.Invoke(null, parameters);
    }

    /// <summary>
    /// Gets members for the type. Searching on properties or fields.
    /// </summary>
    /// <param name="type"></param>
    /// <param name="memberName">The member name. Searching for instanced and not instanced members</param>
    /// <returns></returns>
    public static PSMemberInfo GetPSMember(this Type type, string memberName)
    {
        // The default search covers public and non-public, instance and static members, including
        // public and protected static members of base types.
        return GetPSMember(type, memberName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.FlattenHierarchy);
    }

    /// <summary>
    /// Gets Members for the type. Searching on properties or fields.
    /// </summary>
    /// <param name="type"></param>
    /// <param name="memberName"></param>
    /// <param name="bindingFlags"></param>
    /// <returns></returns>
    public static PSMemberInfo GetPSMember(this Type type, string memberName, BindingFlags bindingFlags)
    {
        // Properties are checked before fields, so a property wins when both share the name; the
        // result is null if neither exists.
        var propertyInfo = type.GetProperty(memberName, bindingFlags);
        if (propertyInfo != null)
            return new PSMemberInfo(propertyInfo);

        var fieldInfo = type.GetField(memberName, bindingFlags);
        if (fieldInfo != null)
            return new PSMemberInfo(fieldInfo);

        return null;
    }

    public static PSMemberInfo[] GetPSMembers(this Type type)
    {
        return GetPSMembers(type, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.FlattenHierarchy);
    }

    public static PSMemberInfo[] GetPSMembers(this Type type, BindingFlags bindingFlags)
    {
        // Properties come first in the array, then fields, each in the order reflection returns
        // them.
        var res = new List<PSMemberInfo>();
        var propertyInfos = type.GetProperties(bindingFlags);
        foreach (var info in propertyInfos)
        {
            res.Add(new PSMemberInfo(info));
        }

        var fieldInfos = type.GetFields(bindingFlags);        
        foreach (var info in fieldInfos)
        {

            res.Add(new PSMemberInfo(info));
        }

        return res.ToArray();
    }
}

/// <summary>
/// Wraps exactly one FieldInfo or PropertyInfo. Each member tests the field first, then the
/// property, and throws only when the constructor was given null.
/// </summary>
public class PSMemberInfo
{
    public string Description;

    private FieldInfo _field;
    private PropertyInfo _property;

    public PSMemberInfo(FieldInfo field)
    {
        _field = field;                
    }

    public PSMemberInfo(PropertyInfo property)
    {
        _property = property;        
    }


    public string Name
    {
        get
        {
            if (_field != null)
            {
                return _field.Name;
            }
            else if (_property != null)
            {
                return _property.Name;
            }

            throw new Exception("It cannot be.");
        }
    }

    /// <summary>
    /// The declared FieldType or PropertyType, not the runtime type of a stored value.
    /// </summary>
    public Type MemberType
    {
        get
        {
            if (_field != null)
                return _field.FieldType;
            if (_property != null)
                return _property.PropertyType;

            throw new Exception("It cannot be.");
        }
    }

    /// <summary>
    /// obj may be null for static members; properties are set with null index arguments, which fits
    /// non-indexed properties.
    /// </summary>
    public void SetValue(object obj, object value)
    {
        if (_field != null)
            _field.SetValue(obj, value);
        else if (_property != null)
            _property.SetValue(obj, value, null);
        else
            throw new Exception("It cannot be.");
    }

    public object GetValue(object obj)
    {
        if (_field != null)
        {
            return _field.GetValue(obj);
        }
        else if (_property != null)
        {
            return _property.GetValue(obj, null);
        }

        throw new Exception("It cannot be.");
    }

    public object[] GetCustomAttributes(Type attributeType, bool inherit)
    {
        if (_field != null)
            return _field.GetCustomAttributes(attributeType, inherit);
        else if (_property != null)
            return _property.GetCustomAttributes(attributeType, inherit);

        throw new Exception("It cannot be.");
    }


    public object[] GetCustomAttributes(bool inherit)
    {
        if (_field != null)
            return _field.GetCustomAttributes(inherit);
        else if (_property != null)
            return _property.GetCustomAttributes(inherit);

        throw new Exception("It cannot be.");
    }
}
