/*
 * Writes a bound value into a named shader property of this object's material. The material comes
 * from a Graphic's rendering material when one is present, otherwise from a Renderer's shared
 * material. Ints, floats, 2-, 3- and 4-component vectors, and Color or Color32 values are written,
 * and other types are ignored.
 */
using UnityEngine;

[AddComponentMenu("RenraTo/FSM/Material property binding")]
public class FSMMaterialPropertyBinding : FSMDataBindingBase {
    public string propertyName;

    private Material material;

    // Use this for initialization
    void Start()
    {
        var renderer = GetComponent<Renderer>();
        var graphic = GetComponent<UnityEngine.UI.Graphic>();

        // If both components exist, the Graphic's material wins because it is assigned second.
        // sharedMaterial is the asset every renderer using it shares, so changes reach all of
        // them.
        if (renderer != null)
            material = renderer.sharedMaterial;
        if (graphic != null)
        {
            material = graphic.materialForRendering;
        }

        if (material == null)
        {
            Debug.LogError("No Renderer or Graphic component found, nothing to bind to!", this);
            return;
        }

        UpdateBindingSource();
    }

    protected override void UpdateBinding(object value)
    {
        if (material == null)
            return;

        // A missing property is only logged, and the set calls below still run.
        if (!material.HasProperty(propertyName))
        {
            Debug.LogError("The material has no property named " + propertyName, this);
        }

        if (value is int)
        {
            material.SetInt(propertyName, (int)value);
        }
        if (value is float)
        {
            material.SetFloat(propertyName, (float)value);
        }
        if (value is Vector4 || value is Vector3 || value is Vector2)
        {
            // Vector2 and Vector3 widen to Vector4 with the extra components set to 0.
            material.SetVector(propertyName, value is Vector4 ? (Vector4)value : value is Vector3 ? (Vector4)(Vector3)value : (Vector4)(Vector2)value);
        }
        if (value is Color || value is Color32)
        {
            // Color32 channels in 0-255 become floats in 0-1, so 255 becomes 1.0.
            material.SetColor(propertyName, value is Color ? (Color)value : (Color)(Color32)value);
        }
    }
}
