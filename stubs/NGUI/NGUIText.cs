// Stand-in for NGUIText: recognises the label markup symbols ([b], [-], [ff0000], [url=...] ...).
using System;

public static class NGUIText
{
    /// <summary>When a markup symbol starts at index, moves index past it and returns true.</summary>
    public static bool ParseSymbol(string text, ref int index)
    {
        if (text == null || index < 0 || index + 2 >= text.Length || text[index] != '[') return false;
        int close = text.IndexOf(']', index + 1);
        if (close < 0) return false;
        if (!IsSymbol(text.Substring(index + 1, close - index - 1))) return false;
        index = close + 1;
        return true;
    }

    static bool IsSymbol(string s)
    {
        switch (s)
        {
            case "-": case "b": case "i": case "u": case "s": case "c": case "sub": case "sup":
            case "/b": case "/i": case "/u": case "/s": case "/c": case "/sub": case "/sup": case "/url":
                return true;
        }
        if (s.StartsWith("url=")) return true;
        if (s.Length != 6 && s.Length != 8) return false;
        foreach (char c in s)
        {
            if (!Uri.IsHexDigit(c)) return false;
        }
        return true;
    }
}
