namespace ObvoTra
{
    public static class Constants
    {
        /// <summary>GetRawInputData command that returns the whole RAWINPUT record.</summary>
        public const uint RID_INPUT = 0x10000003;
    }
}
