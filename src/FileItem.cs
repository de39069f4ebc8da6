namespace Shell
{
    /// <summary>
    /// One line of ResList.txt: path,crc,size
    /// </summary>
    public class FileItem
    {
        public string shortFile;
        public string crc;
        public uint size;
    }
}
