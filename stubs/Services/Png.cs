// Stand-in for the Facebook picture server's images: a blank (white) PNG of a given size.
using System.IO;
using System.IO.Compression;
using System.Text;

/// <summary>
/// Builds a white 8-bit RGB PNG of the given size in memory: unfiltered rows are deflated into one
/// IDAT chunk, and each chunk ends with a CRC-32 over its type and data.
/// </summary>
public static class Png
{
    public static byte[] Blank(int width, int height)
    {
        // Each row: filter byte 0, then RGB white.
        byte[] raw = new byte[height * (1 + width * 3)];
        for (int y = 0; y < height; y++)
        {
            int row = y * (1 + width * 3);
            raw[row] = 0;
            for (int i = 1; i <= width * 3; i++) raw[row + i] = 255;
        }
        var zipped = new MemoryStream();
        using (var z = new ZLibStream(zipped, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);

        var header = new MemoryStream();
        WriteInt(header, width);
        WriteInt(header, height);
        header.Write(new byte[] { 8, 2, 0, 0, 0 }, 0, 5); // 8-bit RGB, deflate, no filter set, no interlace

        var png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
        Chunk(png, "IHDR", header.ToArray());
        Chunk(png, "IDAT", zipped.ToArray());
        Chunk(png, "IEND", new byte[0]);
        return png.ToArray();
    }

    static void Chunk(Stream s, string type, byte[] data)
    {
        byte[] typeBytes = Encoding.ASCII.GetBytes(type);
        WriteInt(s, data.Length);
        s.Write(typeBytes, 0, 4);
        s.Write(data, 0, data.Length);
        uint crc = Crc32(0xFFFFFFFFu, typeBytes);
        crc = Crc32(crc, data) ^ 0xFFFFFFFFu;
        WriteInt(s, (int)crc);
    }

    static void WriteInt(Stream s, int v)
    {
        s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v);
    }

    // CRC-32 (polynomial 0xEDB88320), bit by bit.
    static uint Crc32(uint crc, byte[] data)
    {
        foreach (byte b in data)
        {
            crc ^= b;
            for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
        }
        return crc;
    }
}
