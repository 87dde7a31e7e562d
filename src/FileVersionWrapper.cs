using System;
using System.Windows.Forms;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
  /// <summary>
  /// A container object that keeps track of an in-memory file version object (expensive to create each time)
  /// and provides a unique identifier of the object (necessary when the VersionID is used in multiple objects)
  /// </summary>
  public class FileVersionWrapper
  {
    public FileVersionWrapper(FileVersion fileVersion)
    {
      m_fileVersion = fileVersion;
    }

    public FileVersion        FileVersion { get { return m_fileVersion; } }
    public string             ID { get { return m_guid.ToString(); } }
    /// <summary>
    /// Reads through to the wrapped version, so a wrapper built with null throws here.
    /// </summary>
    public Int64              VersionID { get { return m_fileVersion.VersionId; } }

    private FileVersion m_fileVersion;
    /// <summary>
    /// Each wrapper gets its own new Guid, so two wrappers around the same version have different
    /// IDs while sharing one VersionID.
    /// </summary>
    private Guid        m_guid = Guid.NewGuid();
  }
}
