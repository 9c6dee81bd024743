namespace ObvoTra.Helpers
{
    public static class Helper
    {
        public static void clearAppData()
        {
            ObvoTra.Helper.clearAppData();
        }
    }
}
