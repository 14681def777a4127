namespace RenveLix
{
    /// <summary>
    /// Texts of the data item views.
    /// </summary>
    public static class L_WPF
    {
        public static string ErrorDataEditInvalid { get; } = "A bit takes 0 or 1";
        public static string RALTAVAN_DataBitText { get; } = "Bit";
    }
}
