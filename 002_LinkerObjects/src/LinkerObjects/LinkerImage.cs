/*
 * Carries one image's bytes with its product and image IDs. CombinationId stays zero unless set
 * afterwards, because neither constructor assigns it.
 */
namespace LinkerObjects
{
    public class LinkerImage
    {
        #region Constructors

        public LinkerImage() { }

        public LinkerImage(int productId, int imageId, byte[] image)
        {
            ProductId = productId;
            ImageId = imageId;
            Image = image;
        }

        #endregion

        #region Properties

        public int ImageId { get; set; }
        public int ProductId { get; set; }
        public int CombinationId { get; set; }
        public byte[] Image { get; set; }

        #endregion
    }
}
