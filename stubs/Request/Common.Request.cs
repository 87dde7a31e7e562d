// Stand-in for the client request layer: zip, DWF merge and publish-message helpers (Connectivity.Request.Common.Request.*, Connectivity.Request.Common.Properties).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Connectivity.Request.Foundation;

namespace Connectivity.Request.Common.Request.ZipFile
{
    /// <summary>Writes a zip file of the given local files under their entry names.</summary>
    public class CreateZipFile : RequestBase<FileInfo>
    {
        public class ZipFileEntry
        {
            public ZipFileEntry(string sourcePath, string entryName) { SourcePath = sourcePath; EntryName = entryName; }
            public string SourcePath { get; }
            public string EntryName { get; }
        }

        readonly string m_path; readonly List<ZipFileEntry> m_entries;
        public CreateZipFile(string zipFilePath, List<ZipFileEntry> entries) { m_path = zipFilePath; m_entries = entries ?? new List<ZipFileEntry>(); }
        protected override FileInfo Run()
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(m_path));
            Directory.CreateDirectory(dir);
            if (System.IO.File.Exists(m_path)) System.IO.File.Delete(m_path);
            using (var zip = System.IO.Compression.ZipFile.Open(m_path, System.IO.Compression.ZipArchiveMode.Create))
                foreach (ZipFileEntry e in m_entries)
                    System.IO.Compression.ZipFileExtensions.CreateEntryFromFile(zip, e.SourcePath, (e.EntryName ?? Path.GetFileName(e.SourcePath)).Replace('\\', '/'));
            return new FileInfo(m_path);
        }
    }
}

namespace Connectivity.Request.Common.Request.Dwf
{
    /// <summary>Merges visualization files into one.</summary>
    public class MergeDWFFiles : CommandBase
    {
        readonly List<global::Connectivity.Services.Document.DWFInputFile> m_inputs; readonly string m_output; readonly bool m_overwrite;
        public MergeDWFFiles(List<global::Connectivity.Services.Document.DWFInputFile> inputFiles, string outputFileName, bool overwrite) { m_inputs = inputFiles ?? new List<global::Connectivity.Services.Document.DWFInputFile>(); m_output = outputFileName; m_overwrite = overwrite; }
        protected override void Run()
        {
            if (!m_overwrite && System.IO.File.Exists(m_output)) throw new IOException(m_output + " exists.");
            DWFMergerUtil.DWFMerger.Merge(m_inputs.Select(i => i.FileName), m_output);
        }
    }
}

namespace Connectivity.Request.Common.Properties
{
    public static class Util
    {
        /// <summary>The message shown when publishing a visualization file ended with the status.</summary>
        public static string GetPublishFailureMessage(DWFGenerator.DWFGeneratorStatusEnum status)
        {
            switch (status)
            {
                case DWFGenerator.DWFGeneratorStatusEnum.SUCCESS: return string.Empty;
                case DWFGenerator.DWFGeneratorStatusEnum.NothingToPublish: return "There is nothing to publish.";
                case DWFGenerator.DWFGeneratorStatusEnum.NoInternetConnection: return "Publishing needs an internet connection.";
                case DWFGenerator.DWFGeneratorStatusEnum.LayoutNotInitialised: return "The layout of the file is not initialised.";
                case DWFGenerator.DWFGeneratorStatusEnum.DWFGeneratorException: return "The visualization file could not be created.";
                default: return "Publishing the visualization file failed.";
            }
        }
    }
}
