// Stand-in for UnityEngine.Texture, Texture2D and ImageConversion (Unity engine): a texture knows its size;
// LoadImage reads the size from PNG or JPEG data and keeps no pixels.
namespace UnityEngine
{
    public class Texture : Object
    {
        internal int _width, _height;
        internal Texture() { name = ""; }

        public int width => _width;
        public int height => _height;

        internal override void CopyState(Object from)
        {
            base.CopyState(from);
            if (from is Texture t) { _width = t._width; _height = t._height; }
        }
    }

    public sealed class Texture2D : Texture
    {
        Texture2D() { }
        public Texture2D(int width, int height)
        {
            _width = width;
            _height = height;
        }
    }

    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data) => LoadImage(tex, data, false);

        // On data that is neither PNG nor JPEG the texture becomes Unity's 8x8 error image and false is returned.
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable)
        {
            if (ReferenceEquals(tex, null)) throw new System.ArgumentNullException(nameof(tex));
            // markNonReadable is ignored here. In Unity, passing true drops the CPU-side pixel
            // copy after upload, so the texture can no longer be read from script.
            if (data != null && (PngSize(data, out int w, out int h) || JpegSize(data, out w, out h)) && w > 0 && h > 0)
            {
                tex._width = w;
                tex._height = h;
                return true;
            }
            tex._width = tex._height = 8;
            return false;
        }

        static bool PngSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            byte[] sig = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            if (d.Length < 24) return false;
            for (int i = 0; i < 8; i++) if (d[i] != sig[i]) return false;
            if (d[12] != 'I' || d[13] != 'H' || d[14] != 'D' || d[15] != 'R') return false;
            w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
            h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
            return true;
        }

        static bool JpegSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
            int i = 2;
            while (i + 3 < d.Length)
            {
                if (d[i] != 0xFF) return false;
                byte marker = d[i + 1];
                if (marker == 0xFF) { i++; continue; }
                if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) { i += 2; continue; }
                if (marker == 0xD9 || marker == 0xDA) return false;
                int len = (d[i + 2] << 8) | d[i + 3];
                bool sof = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                if (sof)
                {
                    if (i + 8 >= d.Length) return false;
                    h = (d[i + 5] << 8) | d[i + 6];
                    w = (d[i + 7] << 8) | d[i + 8];
                    return true;
                }
                i += 2 + len;
            }
            return false;
        }
    }
}
