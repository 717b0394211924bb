namespace SmartFileNDbSync
{
    /// <summary>
    /// Values of SyncTask.Direction: 1 is directory 1 to 2, 2 is 2 to 1, 3 is both ways.
    /// </summary>
    public class SyncDirection
    {
        public const int LeftRight_Both = 3;
    }
}
