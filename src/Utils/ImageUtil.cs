/*
 * Turns an Image into a Base64 string in two steps: ImageConverter produces the image's bytes,
 * then Convert.ToBase64String encodes them. A null image gives an empty string without any
 * conversion. Every catch block rethrows, so a failure in either conversion step reaches the
 * caller.
 */
using System;
using System.Drawing;

namespace OOXMLGenerator.Utils
{
    class ImageUtil
    {
        internal static string ImageToString(Image image)
        {
            try
            {
                if (image == null) return string.Empty;

                //Convert image to byte
                byte[] bytes = ImageToByte(image);
                //Convert byte to string
                return ByteToString(bytes);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        internal static byte[] ImageToByte(Image image)
        {
            try
            {
                ImageConverter imgConverter = new ImageConverter();
                byte[] bytes = (byte[])imgConverter.ConvertTo(image, typeof(byte[]));
                return bytes;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        internal static string ByteToString(byte[] bytes)
        {
            try
            {
                return Convert.ToBase64String(bytes);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
