/*
 * Parses a .ico file and rebuilds its directory in the icon group resource layout that
 * ChangeInstallPackageIcon writes into the installer. Load reads the 6-byte header, one 16-byte
 * entry per image, and then each image's bytes from the offset its entry gives; IconsCount and the
 * indexer expose those images. GetIconGroupData emits the header and 14-byte group entries, each
 * naming resource id 1+i instead of a file offset, padded with copies of the first entry up to
 * ten. Load must be called first: on a fresh instance IconsCount is 0 and the indexer throws.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.IO;
using Intel.SBA.UI.ConfigurationWizard.Properties;

namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.SetupComplete
{
    /// <summary>
    /// Reads an icon file and builds the icon group resource data from it.
    /// </summary>
    public class IconFile
    {
        /// <summary>
        /// BitConverter uses the machine's byte order, which matches the little-endian file layout
        /// on little-endian hosts.
        /// </summary>
        public struct ICONDIR
        {
            public ushort idReserved;   // Reserved
            public ushort idType;       // Resource type (1 for icons)
            public ushort idCount;      // How many images?

            /// <summary>
            /// Reads the first 6 bytes. A shorter buffer, as from a truncated file, makes
            /// BitConverter throw.
            /// </summary>
            public static explicit operator ICONDIR(byte[] buffer)
            {
                var iconDir = new ICONDIR();
                int offset = 0;
                iconDir.idReserved = BitConverter.ToUInt16(buffer, offset);
                offset += 2;
                iconDir.idType = BitConverter.ToUInt16(buffer, offset);
                offset += 2;
                iconDir.idCount = BitConverter.ToUInt16(buffer, offset);

                return iconDir;
            }

            /// <summary>
            /// Inserting at 0, 2 and 4 into the growing list is the same as appending, giving 6
            /// bytes in field order.
            /// </summary>
            public byte[] GetBytes()
            {
                var lst = new List<byte>(6);

                lst.InsertRange(0, BitConverter.GetBytes(idReserved));
                lst.InsertRange(2, BitConverter.GetBytes(idType));
                lst.InsertRange(4, BitConverter.GetBytes(idCount));

                return lst.ToArray();
            }
        }

        /// <summary>
        /// The 4-byte dwImageOffset is the field the group entry swaps for a 2-byte nID, which is
        /// why these 16 bytes become 14 in GRPICONDIRENTRY.
        /// </summary>
        public struct ICONDIRENTRY
        {
            public byte bWidth;               // Width, in pixels, of the image
            public byte bHeight;              // Height, in pixels, of the image
            public byte bColorCount;          // Number of colors in image (0 if >=8bpp)
            public byte bReserved;            // Reserved
            public ushort wPlanes;            // Color Planes
            public ushort wBitCount;          // Bits per pixel
            public uint dwBytesInRes;        // how many bytes in this resource?
            public uint dwImageOffset;       // where in the file is this image?

            /// <summary>
            /// Width and height are single bytes, and 0 stands for 256 by the icon format's
            /// convention. The buffer must hold at least 16 bytes.
            /// </summary>
            public static explicit operator ICONDIRENTRY(byte[] buffer)
            {
                ICONDIRENTRY iconDirEntry = new ICONDIRENTRY();

                iconDirEntry.bWidth = buffer[0];
                iconDirEntry.bHeight = buffer[1];
                iconDirEntry.bColorCount = buffer[2];
                iconDirEntry.bReserved = buffer[3];
                int offset = 4;

                iconDirEntry.wPlanes = BitConverter.ToUInt16(buffer, offset);
                offset += 2;
                iconDirEntry.wBitCount = BitConverter.ToUInt16(buffer, offset);
                offset += 2;
                iconDirEntry.dwBytesInRes = BitConverter.ToUInt32(buffer, offset);
                offset += 4;
                iconDirEntry.dwImageOffset = BitConverter.ToUInt32(buffer, offset);

                return iconDirEntry;
            }
        }

        /// <summary>
        /// Read from the first bytes of each bitmap image's data. Planes and bit count for the group
        /// entry come from here, not from the directory entry, except for a PNG-compressed image,
        /// which has no such header.
        /// </summary>
        public struct BITMAPINFOHEADER
        {
            public uint biSize;
            public int biWidth;
            public int biHeight;
            public ushort biPlanes;
            public ushort biBitCount;
            public uint biCompression;
            public uint biSizeImage;
            public int biXPelsPerMeter;
            public int biYPelsPerMeter;
            public uint biClrUsed;
            public uint biClrImportant;

            /// <summary>
            /// Reads exactly the first 40 bytes, so an image shorter than that throws.
            /// CreatGrpEntry uses only biPlanes and biBitCount.
            /// </summary>
            public static explicit operator BITMAPINFOHEADER(byte[] buffer)
            {
                int offset = 0;

                var header = new BITMAPINFOHEADER();

                header.biSize = BitConverter.ToUInt32(buffer, offset);
                offset += 4;
                header.biWidth = BitConverter.ToInt32(buffer, offset);
                offset += 4;
                header.biHeight = BitConverter.ToInt32(buffer, offset);
                offset += 4;
                header.biPlanes = BitConverter.ToUInt16(buffer, offset);
                offset += 2;
                header.biBitCount = BitConverter.ToUInt16(buffer, offset);
                offset += 2;
                header.biCompression = BitConverter.ToUInt32(buffer, offset);
                offset += 4;
                header.biSizeImage = BitConverter.ToUInt32(buffer, offset);
                offset += 4;
                header.biXPelsPerMeter = BitConverter.ToInt32(buffer, offset);
                offset += 4;
                header.biYPelsPerMeter = BitConverter.ToInt32(buffer, offset);
                offset += 4;
                header.biClrUsed = BitConverter.ToUInt32(buffer, offset);
                offset += 4;
                header.biClrImportant = BitConverter.ToUInt32(buffer, offset);

                return header;
            }
        }

        /// <summary>
        /// Pack = 2 gives the 14-byte size with no trailing padding. GetBytes builds its bytes by
        /// hand and does not depend on this layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct GRPICONDIRENTRY
        {
            public byte bWidth;               // Width, in pixels, of the image
            public byte bHeight;              // Height, in pixels, of the image
            public byte bColorCount;          // Number of colors in image (0 if >=8bpp)
            public byte bReserved;            // Reserved

            public ushort wPlanes;            // Color Planes
            public ushort wBitCount;          // Bits per pixel
            public uint dwBytesInRes;        // Bytes in resource
            public ushort nID;                // Resource ID

            /// <summary>
            /// Produces 14 bytes: four single bytes, then planes, bit count, size and nID at
            /// offsets 4, 6, 8 and 12. Each InsertRange index equals the list's current length, so
            /// each call appends.
            /// </summary>
            public byte[] GetBytes()
            {
                var buff = new List<byte>(6);

                buff.Add(bWidth);
                buff.Add(bHeight);
                buff.Add(bColorCount);
                buff.Add(bReserved);

                buff.InsertRange(0 + 4, BitConverter.GetBytes(wPlanes));
                buff.InsertRange(2 + 4, BitConverter.GetBytes(wBitCount));
                buff.InsertRange(4 + 4, BitConverter.GetBytes(dwBytesInRes));
                buff.InsertRange(8 + 4, BitConverter.GetBytes(nID));
            
                return buff.ToArray();
            }
        }

        private ICONDIR _iconDir;
        /// <summary>
        /// Parallel lists filled by Load: entry i describes image i.
        /// </summary>
        private readonly List<ICONDIRENTRY> _iconsEntries;
        private readonly List<byte[]> _iconImages;

        /// <summary>
        /// Byte sizes of the on-disk records, used both to read the file and to size the group
        /// buffer.
        /// </summary>
        private const int SizeOfGrpIconDirEntry = 14;
        private const int SizeOfIconDirEntry = 16;
        private const int SizeOfIcondir = 6;

        public IconFile()
        {
            _iconsEntries = new List<ICONDIRENTRY>();
            _iconImages = new List<byte[]>();
            _iconDir = new ICONDIR();
        }

        public int IconsCount
        {
            get { return _iconDir.idCount; }
        }

        public byte[] this[int index]
        {
            get { return _iconImages[index]; }
        }

        public void Load(string fileName)
        {
            // FileMode.Open throws if the file is missing; ChangeInstallPackageIcon catches and
            // logs that.
            using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {

                using (var reader = new BinaryReader(fs))
                {
                    _iconDir = (ICONDIR)reader.ReadBytes(SizeOfIcondir);

                    // Reserved must be 0, type 1 and at least one image, so a cursor file (type 2)
                    // fails here. The failure is a plain Exception.
                    if (_iconDir.idReserved != 0 || _iconDir.idType != 1 || _iconDir.idCount <= 0)
                        throw new Exception(Resources_Wizard.Bad_Icon_Dir_Format);

                    // The entries sit back to back right after the header, so all of them are read
                    // before any seek to image data.
                    for (int i = 0; i < _iconDir.idCount; i++)
                    {
                        var iconDirEntry = (ICONDIRENTRY)reader.ReadBytes(SizeOfIconDirEntry);
                        _iconsEntries.Add(iconDirEntry);
                    }

                    for (int i = 0; i < _iconDir.idCount; i++)
                    {
                        // Images are read at each entry's own offset, so they may lie in any
                        // order. A range past the end of the file yields a shorter array instead
                        // of an error.
                        fs.Position = _iconsEntries[i].dwImageOffset;
                        var iconImage = reader.ReadBytes((int)_iconsEntries[i].dwBytesInRes);
                        _iconImages.Add(iconImage);
                    }
                }
            }
        }

        /// <summary>
        /// Example: twelve images give 6 + 14 × 12 = 174 bytes.
        /// </summary>
        private int SizeOfIconGroupData()
        {
            // 6 + 14 bytes for each image, at least ten entries (146 bytes): the padding below.
            return SizeOfIcondir + (SizeOfGrpIconDirEntry * Math.Max(10, IconsCount));
        }

        /// <summary>
        /// Writes the header, then one group entry per image, then copies of entry 0 until ten
        /// entries are written, which exactly fills the buffer. Example: three images give 6 + 3 ×
        /// 14 = 48 bytes, and seven copies bring it to 146.
        /// </summary>
        public byte[] GetIconGroupData()
        {
            var buff = new byte[SizeOfIconGroupData()];

            Array.Copy(_iconDir.GetBytes(), buff, SizeOfIcondir);

            int index = SizeOfIcondir;
            for(int i = 0 ; i < IconsCount ; i++)
            {
                var grIconDirEntry = CreatGrpEntry(i);
                Array.Copy(grIconDirEntry.GetBytes(), 0, buff, index, SizeOfGrpIconDirEntry);
                index += SizeOfGrpIconDirEntry;
            }
            
            if (IconsCount < 10 && IconsCount > 0) //Should be 10 icons for XP need to copy the first one
            {
                for (int i = IconsCount; i < 10 ; i++)
                {
                    // CreatGrpEntry(0) sets nID to 1, so every padding entry names the first icon
                    // resource.
                    var grIconDirEntry = CreatGrpEntry(0);
                    Array.Copy(grIconDirEntry.GetBytes(), 0, buff, index, SizeOfGrpIconDirEntry);
                    index += SizeOfGrpIconDirEntry;
                }

            }
        
            return buff;
        }

        /// <summary>
        /// Builds image i's group entry from its file entry, except planes and bit count, which
        /// come from the image's own header. nID is 1+i, the RtIcon id under which
        /// ChangeInstallPackageIcon writes this image. An image shorter than 4 bytes throws.
        /// </summary>
        private GRPICONDIRENTRY CreatGrpEntry(int i)
        {
            // A PNG image starts with its signature, 0x89 "PNG"; its directory entry gives planes
            // and bit count.
            var biInfo = BitConverter.ToUInt32(this[i], 0) == 0x474E5089
                ? new BITMAPINFOHEADER { biPlanes = _iconsEntries[i].wPlanes, biBitCount = _iconsEntries[i].wBitCount }
                : (BITMAPINFOHEADER)this[i];

            // dwBytesInRes is the file entry's size, which equals the length of the array Load
            // read unless the file ended early.
            return new GRPICONDIRENTRY { 
                bWidth = _iconsEntries[i].bWidth,
                bHeight = _iconsEntries[i].bHeight,
                bColorCount = _iconsEntries[i].bColorCount,
                bReserved = _iconsEntries[i].bReserved,
                wPlanes = biInfo.biPlanes,
                wBitCount = biInfo.biBitCount,
                dwBytesInRes = _iconsEntries[i].dwBytesInRes,
                nID = (ushort)(1 + i)
            };
        }
    }
}
