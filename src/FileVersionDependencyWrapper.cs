using System.Windows.Forms;
using Connectivity.Services.Document;
  

namespace Connectivity.Explorer.Document
{
  /// <summary>
  /// A container object that keeps track of in memory file version objects (expensive to create each time)
  /// </summary>
  public class FileVersionDependencyWrapper
  {
    /// <summary>
    /// Parent and child are wrappers, not raw versions, so a version taking part in several
    /// dependencies can still be told apart by wrapper ID.
    /// </summary>
    public FileVersionDependencyWrapper(FileVersion.Dependency fileVersionDependency, FileVersionWrapper parentWrapper, FileVersionWrapper childWrapper)
    {
      m_fileVersionDependency = fileVersionDependency;
      m_parentWrapper = parentWrapper;
      m_childWrapper = childWrapper;
    }

    public FileVersion.Dependency   FileVersionDependency { get { return m_fileVersionDependency; } }
    /// <summary>
    /// Parent and Child return the same wrapper instances that were passed in, which keeps their
    /// IDs matching wherever they are used.
    /// </summary>
    public FileVersionWrapper       Parent { get { return m_parentWrapper; } }
    public FileVersionWrapper       Child { get { return m_childWrapper; } }
    
    private FileVersion.Dependency  m_fileVersionDependency;
    private FileVersionWrapper      m_parentWrapper;
    private FileVersionWrapper      m_childWrapper;
  }
}
