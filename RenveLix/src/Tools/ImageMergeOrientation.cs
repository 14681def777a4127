namespace RenveLix.Tools
{
    /// <summary>
    /// How PicHelper.CombineImages lays the images side by side.
    /// </summary>
    public enum ImageMergeOrientation
    {
        Horizontal,
        Vertical,
    }
}
