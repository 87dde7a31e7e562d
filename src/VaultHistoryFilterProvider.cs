/*
 * Offers the plain vault history view. Its "filter" keeps every version and only orders them
 * newest first. Two instances count as equal when their resource display names match, and the hash
 * code is based on that same name.
 */
using System;
using System.Collections.Generic;
using Connectivity.Services.Document;
using Connectivity.Request.Document;
using System.Collections;
using Connectivity.Application.VaultBase;

namespace Connectivity.Explorer.Document
{
  public class VaultHistoryFilterProvider : IHistoryFilterProvider
  {
    private string m_name = string.Empty;

    public VaultHistoryFilterProvider()
    {
      m_name = Resource.vaultHistoryFilterName;
    }

    public string DisplayName
    {
      get { return m_name; }
    }

    public List<FileVersionExplorerObject> FilterFileVersions(List<FileVersionExplorerObject> allFileVersions)
    {
      // Sorts the caller's list in place and returns that same list, not a copy.
      allFileVersions.Sort(new CompareByVersionNumber());
      return allFileVersions; //sorted list
    }

    public override bool Equals(object obj)
    {
      if (obj == null)
        return false;

      VaultHistoryFilterProvider provider = obj as VaultHistoryFilterProvider;
      return provider != null && (string.Equals(m_name, provider.m_name));
    }

    public override int GetHashCode()
    {
      // Uses the same field as Equals, so providers that are equal also share a hash code.
      return m_name.GetHashCode();
    }

    public override string ToString()
    {
      return m_name;
    }

    private class CompareByVersionNumber : IComparer<FileVersionExplorerObject>
    {
      public int Compare(FileVersionExplorerObject x, FileVersionExplorerObject y)
      {
        // Compares y to x, which reverses the order. Versions 1, 3, 2 come out as 3, 2, 1.
        return y.FileVersion.VersionNumber.CompareTo(x.FileVersion.VersionNumber);
      }
    }
  }
}
