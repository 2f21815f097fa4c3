namespace Cleaner.Lib.Helper.SecureDelete
{
    /// <summary>
    /// How files are deleted: Normal removes them plainly, every other member overwrites their
    /// data that many times first.
    /// </summary>
    public enum Method
    {
        Normal = 0,
        OnePass = 1,
        ThreePasses = 3,
        SevenPasses = 7,
        ThirtyFivePasses = 35,
    }
}
