namespace client.Entities
{
    /// <summary>
    /// A background picture of the library; Path and ThumbPath are relative to the base directory.
    /// </summary>
    public class Picture
    {
        public long ID { get; set; }
        public DeviceType Type { get; set; }
        public string Name { get; set; }
        public string Path { get; set; }
        public string ThumbPath { get; set; }
        public bool IsEmbed { get; set; }
    }
}
