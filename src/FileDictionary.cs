using System;
using System.Collections;
using System.Collections.Generic;
using Connectivity.Services.Document;
using Connectivity.Request.Document;
using File = Connectivity.Services.Document.File;
using Connectivity.Application.VaultBase;

namespace Connectivity.Explorer.Document
{
  /// <summary>
  /// Strongly-typed container class for File(s).  This class actually stores the file and fileversion by using the file as 
  /// root object because it allows easier manipulation of files and their versions together.
  /// </summary>
  public class FileDictionary : Dictionary<long, File>
  {
    /// <summary>
    /// Adds a file to this File Dictionary
    /// </summary>
    /// <param name="file"></param>
    public void Add(File file)
    {
      // The key is the file's master id, so a second version of the same file throws here; use
      // Replace to overwrite it.
      this.Add(file.MasterId, file);
    }

    /// <summary>
    /// Replaces the current file for the same file if it exists otherwise adds the new file
    /// </summary>
    /// <param name="file"></param>
    public void Replace(File file)
    {
      // Keeps one entry per master id: a later version of a file overwrites the earlier one
      // instead of adding a duplicate.
      if (this.ContainsKey(file.MasterId))
        this[file.MasterId] = file;
      else
        this.Add(file.MasterId, file);
    }

    /// <summary>
    /// Checks whether this collection contains this file key
    /// </summary>
    /// <param name="file"></param>
    /// <returns></returns>
    public bool Contains(File file)
    {
      return this.ContainsKey(file.MasterId);
    }

    /// <summary>
    /// Removes a file and its version from the collection.
    /// </summary>
    /// <param name="file"></param>
    /// <returns></returns>
    public bool Remove(File file)
    {
      return this.Remove(file.MasterId);
    }

    /// <summary>
    /// Populates this file dictionary with this collection of files
    /// </summary>
    /// <param name="iEnumerable"></param>
    /// <param name="clear">set to true to clear out the current entries in this dictionary</param>
    public void Populate(IEnumerable iEnumerable, bool clear)
    {
      if (clear)
        this.Clear();

      // Every item must be a File; any other element type throws an invalid cast here.
      foreach (File iEnum in iEnumerable)
      {
        this.Replace(iEnum);
      }
    }

    public void Populate(IEnumerable<File> fileEnumerable, bool clear)
    {
      if (clear)
        Clear();

      foreach (File iEnum in fileEnumerable)
      {
        Replace(iEnum);
      }
    }

    /// <summary>
    /// Populates this file dictionary with this enumerator of files
    /// </summary>
    /// <param name="iEnumerator">iterator of the file list to try and loop through</param>
    /// <param name="clear">set to true to clear out the current entries in this dictionary</param>
    public void Populate(IEnumerator iEnumerator, bool clear)
    {
      if (clear)
        this.Clear();

      while (iEnumerator.MoveNext())
      {
        // Items that are not File objects are skipped rather than failing the whole load.
        File file = iEnumerator.Current as File;
        if (file != null)
        {
          this.Replace(file);
        }
      }
    }

    public void Populate(IEnumerator<File> fileEnumerator, bool clear)
    {
      if (clear)
        Clear();

      while (fileEnumerator.MoveNext())
      {
        //It is possible for the result set to return a null file...guard against this condition
        File file = fileEnumerator.Current;
        if (file != null)
        {
          Replace(file);
        }
      }
    }

    /// <summary>
    /// Populates this file dictionary with this collection of files
    /// </summary>
    /// <param name="fileCollection"></param>
    /// <param name="clear">set to true to clear out the current entries in this dictionary</param>
    public void Populate(ICollection<File> fileCollection, bool clear)
    {
      if (clear)
        this.Clear();

      foreach (File file in fileCollection)
      {
        this.Replace(file);
      }
    }

    /// <summary>
    /// Refreshes the files to update its properties.  This does not refresh file associations.
    /// </summary>
    public void RefreshFiles()
    {
      //refresh all file lists
      List<File> fileList = new List<File>(this.Values);

      //Get all the latest files
      List<File> allLatestFilesList = RequestWrapper.GetLatestFilesRequestWrapper(fileList);

      // Clearing first drops any file the latest-files request did not return, so the dictionary
      // holds only what came back.
      Populate(allLatestFilesList, true);
    }

    /// <summary>
    /// Populates this file dictionary with the parent folders of the files
    /// </summary>
    public void PopulateParentFolders()
    {
      //refresh all file lists
      List<long> masterIds = new List<long>(this.Keys);
      // Keys and Values of an unchanged Dictionary enumerate in matching order, so masterIds[i]
      // and files[i] refer to the same entry.
      List<File> files = new List<File>(this.Values);

      //Get all the parent folders
      List<List<Folder>> parentFolderList = RequestWrapper.GetParentFoldersByFilesRequestWrapper(files);

      //loop though the parent folder list separate the folders
      for (int i = 0; i < masterIds.Count; i++)
      {
        long masterId = masterIds[i];
        File file = this[masterId];
        // Relies on the request returning one folder list per file, in the order the files were
        // passed.
        file.ParentFolders(ConnectionManager.Instance.Connection, parentFolderList[i].ToArray());
      }
    }

    /// <summary>
    /// Populates this file dictionary with the dependency list for each file version owned by the file
    /// The relation field determines the type of relations that should be returned.
    /// </summary>
    public Dictionary<File, List<FileVersion.Dependency>> GetDependencyAssociations(FileVersion.DependencyRelationEnum relations, bool recurse, bool getLatest, File.Attributes fileAttribs, bool releasedBiased)
    {
      List<FileVersion> allFileVersions = GetFileVersionList();

      // The result is matched to the input by position, so it must hold one list per file version
      // in the same order.
      List<List<FileVersion.Dependency>> dependencyList = RequestWrapper.GetDependenciesRequestWrapper(allFileVersions, relations, recurse, getLatest, fileAttribs, releasedBiased);

      Dictionary<File, List<FileVersion.Dependency>> depDictionary = new Dictionary<File, List<FileVersion.Dependency>>(allFileVersions.Count);

      for (int i = 0; i < allFileVersions.Count; i++)
      {
        FileVersion fileVersion = allFileVersions[i];
        // Add throws if two versions share a File key; keys here come from distinct dictionary
        // entries.
        depDictionary.Add(fileVersion.File, dependencyList[i]);
      }

      return depDictionary;
    }

    /// <summary>
    /// Populates this file dictionary with the child dependent list only for each file version owned by the file
    /// </summary>
    public Dictionary<File, List<FileVersion.Dependency>> GetChildDependencies(File.Attributes attributes)
    {
      return GetDependencyAssociations(FileVersion.DependencyRelationEnum.Child, false, false, attributes, false);
    }


    /// <summary>
    /// Gets the File versions corresponding to each file.  This is used to assist in apis that
    /// require file versions.
    /// </summary>
    /// <returns></returns>
    public List<FileVersion> GetFileVersionList()
    {
      List<FileVersion> fileVersionList = new List<FileVersion>(this.Count);
      foreach (File file in this.Values)
      {
        // One version per file: the version each File object currently carries, in Values order.
        fileVersionList.Add(file.FileVersion);
      }
      return fileVersionList;
    }

    /// <summary>
    /// Gets the files held in this dictionary as a list.
    /// </summary>
    /// <returns></returns>
    public List<File> GetFilesList()
    {
      List<File> fileList = new List<File>(this.Count);
      foreach (File file in this.Values)
      {
        fileList.Add(file);
      }
      return fileList;
    }

    public long[] GetFileMasterIdsList()
    {
      // Sized from Count, so the dictionary must not change while the ids are copied.
      long[] fileMasterIds = new long[this.Count];
      int i = 0;
      foreach (long masterId in this.Keys)
      {
        fileMasterIds[i++] = masterId;
      }

      return fileMasterIds;
    }
  }
}
