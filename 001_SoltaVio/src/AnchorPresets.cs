using UnityEngine;

public enum AnchorPresets
{
	BottomLeft,
	BottonCenter,
	BottomRight,
}

public static class RectTransformExtensions
{
	/// <summary>
	/// Puts both anchors at the bottom corner or edge and the anchored position at the offset.
	/// </summary>
	public static void SetAnchor(this RectTransform source, AnchorPresets align, int offsetX = 0, int offsetY = 0)
	{
		float x = align == AnchorPresets.BottomLeft ? 0.0f : (align == AnchorPresets.BottonCenter ? 0.5f : 1.0f);
		source.anchorMin = new Vector2(x, 0.0f);
		source.anchorMax = new Vector2(x, 0.0f);
		source.anchoredPosition = new Vector2(offsetX, offsetY);
	}
}
