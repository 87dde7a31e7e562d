using Connectivity.Shared.SVFExtractor.Objects;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Connectivity.Shared.SVFExtractor
{
    /// <summary>
    /// Zip helpers that tolerate a missing or unopenable archive by reporting the part as not
    /// found.
    /// </summary>
    class ZipUtils
    {
        public static void ZipContents(DirectoryInfo fromFolder, FileInfo toZipFile)
        {
            if(fromFolder == null || !fromFolder.Exists)
            {
                throw new ArgumentException();
            }

            // toZipFile.Directory would throw on a name without a folder; callers pass full paths.
            if(toZipFile == null || !toZipFile.Directory.Exists)
            {
                throw new ArgumentException();
            }

            if(toZipFile.Exists)
            {
                toZipFile.Delete();
            }
            // NoCompression keeps entry data stored raw, which makes reading byte ranges cheaper;
            // the base folder name is not included, so entries are relative to fromFolder.
            ZipFile.CreateFromDirectory(fromFolder.FullName, toZipFile.FullName, CompressionLevel.NoCompression, false);
        }

        public static ZipPartInfo GetEntry(FileInfo zipLoc, string relativePath)
        {
            // A zip that cannot be opened, whether missing, locked or in use, yields PartNotFound
            // rather than an exception.
            if(!zipLoc.Exists || IsZipFileLocked(zipLoc))
            {
                return ZipPartInfo.PartNotFound;
            }

            using (ZipArchive currentZip = ZipFile.OpenRead(zipLoc.FullName))
            {
                var entry = ReadInternal(currentZip, relativePath);
                return entry != null ? new ZipPartInfo(entry) : ZipPartInfo.PartNotFound;
            }
                
        }

        /// <summary>
        /// Returns a seekable in-memory copy of the requested range. On a missing archive or entry,
        /// isComplete is true and an empty stream is returned.
        /// </summary>
        public static Stream ReadEntry(FileInfo zipLoc, string relativePath, long rangestart, long rangeend, out bool isComplete, out ZipPartInfo partInfo)
        {
            if (!zipLoc.Exists || IsZipFileLocked(zipLoc))
            {
                isComplete = true;
                partInfo = ZipPartInfo.PartNotFound;
                return new MemoryStream(0);
            }

            using (ZipArchive currentZip = ZipFile.OpenRead(zipLoc.FullName))
            {
                //ReadOnly stream might not be seekable, so return a seekable memory stream as we cannot dispose the ZipArchive here
                var entry = ReadInternal(currentZip, relativePath);
                if (entry == null)
                {
                    isComplete = true;
                    partInfo = ZipPartInfo.PartNotFound;
                    return new MemoryStream(0);
                }
                return ReadResourceStream(entry, rangestart, rangeend, out isComplete, out partInfo);
            }
        }

        /// <summary>
        /// Returns the zip entry after compensating for rel paths with differing Seperator 
        /// </summary>
        private static ZipArchiveEntry ReadInternal(ZipArchive currentZip, string relativePath)
        {
            if (currentZip == null)
            {
                return null;
            }

            // Search for entry as it is in zip
            var entry = currentZip.GetEntry(relativePath);
            // Lookup order: exact name, then with the separator flipped, then a case-insensitive
            // match on either form.
            string oppositeSeparatorName = relativePath;

            if (entry == null)
            {
                // if not found, assume directory separator mismatch and convert
                if(oppositeSeparatorName.Contains("\\"))
                {
                    oppositeSeparatorName = oppositeSeparatorName.Replace("\\", "/");
                }
                else
                {
                    oppositeSeparatorName = oppositeSeparatorName.Replace("/", "\\");
                }
                entry = currentZip.GetEntry(oppositeSeparatorName);
            }

            if (entry == null)
            {
                // Search for entry by comparing the full name.
                // Search for entry by converting to opposite seperator.               
                entry = currentZip.Entries.SingleOrDefault(x => x.FullName.Equals(relativePath, StringComparison.OrdinalIgnoreCase) || x.FullName.Equals(oppositeSeparatorName, StringComparison.OrdinalIgnoreCase));
            }            

            return entry;
        }

        /// <summary>
        /// Reads a range of bytes of a zip entry into a memory stream.
        /// </summary>
        /// <param name="partEntry">Zip Entry to be extracted</param>
        /// <param name="rangestart">Start Range of bytes</param>
        /// <param name="rangeend">End of range of bytes</param>
        /// <param name="isComplete">Is complete (ie did the range clamp to the end of stream)</param>
        /// <param name="partInfo">Part Info aka Size in Bytes</param>
        /// <returns>Seekable memory stream holding the requested range</returns>
        private static Stream ReadResourceStream(ZipArchiveEntry partEntry, long rangestart, long rangeend, out bool isComplete, out ZipPartInfo partInfo)
        {
            long lengthOfEntryFile = partEntry.Length;

            partInfo = new ZipPartInfo(partEntry);

            // A start before 0 or past the last byte gives an empty stream marked complete; an
            // empty entry always lands here.
            if (rangestart < 0 || rangestart > lengthOfEntryFile - 1)
            {
                isComplete = true;
                return new MemoryStream(0);
            }

            //Clamp rangeEnd to Entity file length
            rangeend = Math.Max(rangestart, Math.Min(rangeend, lengthOfEntryFile - 1));

            isComplete = (rangeend == (lengthOfEntryFile - 1));

            long rangeSize = rangeend - rangestart + 1;

            using (Stream partStream = partEntry.Open())
            {
                byte[] buffer = new byte[1024 * 64];
                int bytesRead;

                // Position ourself into the stream to rangestart
                long streamPos = rangestart;
                // Entry streams are not seekable, so the start is reached by reading and
                // discarding bytes.
                while (streamPos > 0 && (bytesRead = partStream.Read(buffer, 0, (int)Math.Min(buffer.Length, streamPos))) > 0)
                {
                    streamPos -= bytesRead;
                }
                long bytesToRead = rangeSize;

                // The int cast caps one range at about 2 GB.
                MemoryStream streamRet = new MemoryStream((int)bytesToRead);
                while (bytesToRead > 0 && (bytesRead = partStream.Read(buffer, 0, (int)Math.Min(buffer.Length, bytesToRead))) > 0)
                {
                    streamRet.Write(buffer, 0, bytesRead);
                    bytesToRead -= bytesRead;
                }

                // Reset position for our new memory stream
                streamRet.Position = 0;

                return streamRet;
            }
        }

        /// <summary>
        /// Opens and closes the archive; any IOException, including file not found, is reported as
        /// locked.
        /// </summary>
        private static bool IsZipFileLocked(FileInfo zipLoc)
        {
            try
            {
                ZipArchive z = ZipFile.OpenRead(zipLoc.FullName);
                z.Dispose();
            }
            catch (IOException) // Cannot use FileNotFoundException as it is a subclass of IOException
            {
                return true;
            }
            return false;
        }
    }
}
