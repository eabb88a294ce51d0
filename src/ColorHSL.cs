/*
 * Both implicit operators let a Color and a ColorHSL be assigned to each other; HueToRgb serves
 * only the way back to RGB.
 */
using UnityEngine;

// A colour as hue, saturation and lightness (each 0..1) with alpha; converts from and to Color.
// Values moved out of 0..1 are clamped when converted back.
public struct ColorHSL
{
	public float h, s, l, a;

	public ColorHSL(float h, float s, float l, float a = 1f)
	{
		this.h = h;
		this.s = s;
		this.l = l;
		this.a = a;
	}

	public static implicit operator ColorHSL(Color c)
	{
		float max = Mathf.Max(c.r, Mathf.Max(c.g, c.b));
		float min = Mathf.Min(c.r, Mathf.Min(c.g, c.b));
		float l = (max + min) / 2f;
		// Equal channels mean grey: hue and saturation are set to 0.
		if (max == min)
			return new ColorHSL(0f, 0f, l, c.a);

		float d = max - min;
		float s = l > 0.5f ? d / (2f - max - min) : d / (max + min);
		float h;
		// Hue in sixths from the largest channel: pure red (1,0,0) gives 0, pure green gives 2,
		// and dividing by 6 brings it into 0..1.
		if (max == c.r)
			h = (c.g - c.b) / d + (c.g < c.b ? 6f : 0f);
		else if (max == c.g)
			h = (c.b - c.r) / d + 2f;
		else
			h = (c.r - c.g) / d + 4f;
		return new ColorHSL(h / 6f, s, l, c.a);
	}

	public static implicit operator Color(ColorHSL c)
	{
		// Hue wraps around, so 1.25 becomes 0.25, while the other values clamp.
		float h = Mathf.Repeat(c.h, 1f);
		float s = Mathf.Clamp01(c.s);
		float l = Mathf.Clamp01(c.l);
		float a = Mathf.Clamp01(c.a);
		if (s == 0f)
			return new Color(l, l, l, a);

		float q = l < 0.5f ? l * (1f + s) : l + s - l * s;
		float p = 2f * l - q;
		return new Color(HueToRgb(p, q, h + 1f / 3f), HueToRgb(p, q, h), HueToRgb(p, q, h - 1f / 3f), a);
	}

	static float HueToRgb(float p, float q, float t)
	{
		t = Mathf.Repeat(t, 1f);
		if (t < 1f / 6f) return p + (q - p) * 6f * t;
		if (t < 1f / 2f) return q;
		if (t < 2f / 3f) return p + (q - p) * (2f / 3f - t) * 6f;
		return p;
	}
}
