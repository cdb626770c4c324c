// Stand-in for NGUIMath: the number helpers the game uses.
using UnityEngine;

public static class NGUIMath
{
    /// <summary>The value as eight upper-case hex digits.</summary>
    public static string DecimalToHex32(int num)
    {
        return num.ToString("X8");
    }

    /// <summary>A pixel rectangle (y down from the top) as texture coordinates (0..1, y up from the bottom).</summary>
    public static Rect ConvertToTexCoords(Rect rect, int width, int height)
    {
        if (width == 0 || height == 0) return rect;
        float x = rect.x / width;
        float w = rect.width / width;
        float h = rect.height / height;
        float y = 1f - (rect.y + rect.height) / height;
        return new Rect(x, y, w, h);
    }
}
