namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// Type of a document. Stored as int: 0 image, 1 drawing, 3 3D model (see the migrations).
    /// </summary>
    public enum DocumentType
    {
        Image = 0,
        ProductPicture = 4,
        ItemImage = 5,
        PdfLink = 6,
        Other = 2,
        Drawing = 1,
        Model3D = 3,
    }
}
