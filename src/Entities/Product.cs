namespace client.Entities
{
    /// <summary>
    /// A product of the catalogue kept by ProductList.
    /// </summary>
    public class Product
    {
        public int VendorID { get; set; }
        /// <summary>
        /// ProductList.FindByPid matches on this field. Update keeps one entry per value, and an
        /// incoming product replaces the stored one.
        /// </summary>
        public int ProductID { get; set; }
        public string SerialNumber { get; set; }
        public string Model { get; set; }
        public string ManufactureYear { get; set; }
        public string Power { get; set; }
        public string Resistance { get; set; }
        public string Voltage { get; set; }
        public string WebUrl { get; set; }
        public string PictureUrl { get; set; }
        public string LocalPicturePath { get; set; }
        public int RomVersion { get; set; }
        public string RomUrl { get; set; }
        public string LocalRomPath { get; set; }
    }
}
