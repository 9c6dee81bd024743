namespace ObvoTra
{
    /// <summary>
    /// Named only by the alias in MainWindow.2.cs; no code uses a value of it.
    /// </summary>
    public enum LoopStyle
    {
    }
}
