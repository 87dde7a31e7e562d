using System;
using System.Collections.Generic;

using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
  /// <summary>
  /// FileFilter is currently designed to be a monostate otherwise userControls will need to share/pass around their filter values.
  /// Additional instances (objects) of this class can be created for now.
  /// FileFilter is provided as a re-usable component independent of a Connectivity.Explorer
  /// </summary>
  public class FileFilter
  {
    public enum FilterType { All, Drawing, Documents, CAD, Other }

    /// <summary>
    /// Extensions are lower case with a leading dot, to match Path.GetExtension after ToLower.
    /// </summary>
    private readonly string[] DrawingFiles = { ".dwf", ".dwfx", ".idw" };
    private readonly string[] CADFiles = { ".ipt", ".iam", ".dwg" };
    private readonly string[] DocumentFiles = { ".doc", ".docx", ".xls", ".xlsx", ".ppt", ".pptx", ".pdf", ".txt" };

    private FilterType m_filterType;

    public FilterType Type
    {
      get { return m_filterType; }
      set { m_filterType = value; }
    }


    /// <summary>
    /// Screens the files based upon the filter type set
    /// </summary>
    /// <param name="files"></param>
    /// <returns></returns>
    public List<FileVersion> ScreenFile(List<FileVersion> files)
    {
      List<FileVersion> filteredFiles = new List<FileVersion>();
      bool passed = false;
      string fileExt = string.Empty;

      string[] filesToCheck = null;

      switch (m_filterType)
      {
        case FilterType.Drawing:
          filesToCheck = DrawingFiles;
          break;
        case FilterType.Documents:
          filesToCheck = DocumentFiles;
          break;
        case FilterType.CAD:
          filesToCheck = CADFiles;
          break;
        // Other keeps only files whose extension is in none of the three lists; passed is flipped
        // to false on a match and reset for the next file.
        case FilterType.Other: //create custom screening on matching the other types below.
          passed = true;
          foreach (FileVersion file in files)
          {
            fileExt = System.IO.Path.GetExtension(file.Name).ToLower();
            //find match for extensions within the drawing files
            foreach (string draw in DrawingFiles)
            {
              if (fileExt == draw)
              {
                passed = false;
                break;
              }
            }
            if (!passed)  //file is a match already...skip all other checks
              passed = true;
            else
            {
              //find match for extensions within the cad files since no drawing file match found
              foreach (string cad in CADFiles)
              {
                if (fileExt == cad)
                {
                  passed = false;
                  break;
                }
              }
              if (!passed)  //file is a match already...skip all other checks
                passed = true;
              else
              {
                //find match for extensions within the documents only searching if no other;
                foreach (string doc in DocumentFiles)
                {
                  if (fileExt == doc)
                  {
                    passed = false;
                    break;
                  }
                }

                if (passed)  //no matches found on any case add to list
                  filteredFiles.Add(file);

                passed = true;  //reset
              }
            }
          }
          return filteredFiles;

        //pass all files as is
        case FilterType.All:
        // All and any unknown value return the same list instance, not a copy.
        default:
          return files;
      }

      //Check drawings, cad, and documents by extensions above
      foreach (FileVersion file in files)
      {
        // The extension is taken before the null check, so a null entry throws here instead of
        // being skipped.
        fileExt = System.IO.Path.GetExtension(file.Name).ToLower();
        if (file != null)
        {
          foreach (string match in filesToCheck)
          {
            if (fileExt == match)
            {
              passed = true;
              break;
            }
          }
          if (passed)  //only add if the file extension was on of the match extensions
            filteredFiles.Add(file);

          // Reset so a match on one file does not carry over to the next.
          passed = false;
        }
      }

      return filteredFiles;
    }
  }
}
