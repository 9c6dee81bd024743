namespace ObvoTra
{
    /// <summary>
    /// One button of a Krypton profile on the assign page: the key index it sets and the name of
    /// the function it holds.
    /// </summary>
    public class ProfileAssign
    {
        public ProfileAssign(int keyIndex, string functionName)
        {
            KeyIndex = keyIndex;
            FunctionName = functionName;
        }

        public int KeyIndex { get; set; }
        public string FunctionName { get; set; }
    }
}
