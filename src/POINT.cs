namespace ObvoTra
{
    /// <summary>
    /// Mirrors the Win32 POINT layout for GetCursorPos: two 32-bit ints, X then Y; do not
    /// reorder or add fields.
    /// </summary>
    public struct POINT
    {
        public int X;
        public int Y;

        public POINT(int x, int y)
        {
            X = x;
            Y = y;
        }
    }
}
