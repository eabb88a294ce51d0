/*
 * Forwards bound values to an EnumImage<T> component through reflection, because this binding does
 * not know T. Start uses the assigned component, or searches this object for one whose direct base
 * is EnumImage<>. It caches that component's SetImageSprite method and then refreshes from the
 * binding source.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Reflection;
using FullInspector;

[RequireComponent(typeof(Image))]
public class EnumImageBinding : FSMDataBindingBase {

    private Image image;
    public MonoBehaviour enumImage;
    public MethodInfo setMethodInfo;

    // Use this for initialization
    void Start () {
        image = GetComponent<Image>();
        if (enumImage != null)
        {
            Type ty = enumImage.GetType();
            // Only direct subclasses match; a type deriving from a further subclass of EnumImage<>
            // is not recognised, and setMethodInfo stays null.
            if (ty.BaseType.IsGenericType && ty.BaseType.GetGenericTypeDefinition() == typeof(EnumImage<>))
            {
                setMethodInfo = ty.GetMethod("SetImageSprite");
            }
        }
        else
        {
            MonoBehaviour[] mbs = GetComponents<MonoBehaviour>();
            foreach (MonoBehaviour mb in mbs)
            {
                Type ty = mb.GetType();
                if (ty.BaseType.IsGenericType && ty.BaseType.GetGenericTypeDefinition() == typeof(EnumImage<>))
                {
                    enumImage = mb;
                    setMethodInfo = ty.GetMethod("SetImageSprite");
                    break;
                }
            }
        }
        // An assigned component that is not an EnumImage subclass passes this check but leaves
        // setMethodInfo null, so updates do nothing.
        if (enumImage == null)
        {
            Debug.LogError("Could not find an EnumSprite component!");
        }
        UpdateBindingSource();
    }

    [InspectorButton]
    protected override void UpdateBinding(object value)
    {
        if (image == null) 
        {
            image = GetComponent<Image>();
        }
        if (setMethodInfo != null)
        {
            // Invoke throws if the value cannot be passed as the component's T.
            setMethodInfo.Invoke(enumImage, new object[] { image, value });
        }
    }
}
