// Stand-in for NGUI's UISpriteData: name and pixel rectangle of one sprite inside an atlas texture.
[System.Serializable]
public class UISpriteData
{
    public string name;
    public int x;
    public int y;
    public int width;
    public int height;
}
