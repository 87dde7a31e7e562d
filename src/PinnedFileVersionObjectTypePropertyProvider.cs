/*
 * Extends the file-version property provider with an optional boolean "Pinned" column. The caller
 * passes in a dictionary that maps files to their pinned flags. The constructor hooks a handler
 * for custom properties and sets the provider as its own definition and value source.
 * InitPropertyList adds the column definition, and the handler fills in cell values. The same
 * system name is matched when the header image is chosen, so all three places must use the same
 * string. The two flags also pick one of four grid-state types. The file ends with the non-pinned
 * attachments grid state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Connectivity.Request.Foundation.Currency;
using Connectivity.Services.Document;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Document;
using Connectivity.Explorer.Foundation;

namespace Connectivity.Explorer.Document
{
  public class PinnedFileVersionObjectTypePropertyProvider : FileVersionObjectTypePropertyProvider
  {
    /// <summary>
    /// The caller's dictionary is kept as it is, so later changes to it show up in later cell
    /// lookups.
    /// </summary>
    protected Dictionary<File, Boolean> m_pinnedFiles;
    private bool m_readOnly;
    private bool m_bSupportPinning;
    private bool m_supportFileAssocItems;

    public PinnedFileVersionObjectTypePropertyProvider(Dictionary<File, Boolean> pinnedFiles, bool supportPinning) : this (pinnedFiles, supportPinning, false) {}

    public PinnedFileVersionObjectTypePropertyProvider(Dictionary<File, Boolean> pinnedFiles, bool supportPinning, bool supportFileAssocItems)
    {
      m_pinnedFiles = pinnedFiles;
      m_bSupportPinning = supportPinning;
      m_supportFileAssocItems = supportFileAssocItems;
      // Without this subscription, the Pinned column would have a definition but no values.
      GetFileVersionCustomPropertyEvent += new GetFileVersionCustomPropertyDelegate(PinnedFileVersionObjectTypePropertyProvider_GetFileVersionCustomPropertyEvent);
      DefinitionProvider = this;
      ValueProvider = this;
    }

    public Dictionary<File, Boolean> PinnedFilesHashtable
    {
      get { return m_pinnedFiles; }
    }

    /// <summary>
    /// Despite its name, this reads and writes whether pinning is supported, the same flag that
    /// adds the Pinned column.
    /// </summary>
    public Boolean IsPinned
    {
      get { return m_bSupportPinning; }
      set { m_bSupportPinning = value; }
    }

    public override PropertyDefinitions InitPropertyList()
    {
      // The base call fills m_propertyList first, so the Pinned definition is added after the
      // default properties.
      base.InitPropertyList();  //create default properties

      if (m_bSupportPinning)
      {
        // Boolean definition with id 0. The system name "Pinned{Internal}" must match the checks
        // in GetPropertyHeaderImage and the value handler.
        Connectivity.Request.Foundation.Currency.PropertyDefinition Pinned = new Connectivity.Request.Foundation.Currency.PropertyDefinition(0L, null, "Pinned{Internal}", Resource.propertyPinnedName, Connectivity.Request.Foundation.Currency.PropertyDefinition.EDataType.Boolean);
        m_propertyList.Add(Pinned);
      }

      return m_propertyList;
    }

    #region IPropertyProvider Members

    public string Name
    {
      get
      {
        // The read-only flag and the pinning flag together pick one of four resource names.
        if (m_readOnly)
        {
          if (m_bSupportPinning)
            return Resource.pinnedFileVersionsReadOnly;
          else
            return Resource.fileVersionsReadOnlyProperty;
        }
        else
        {
          if (m_bSupportPinning)
            return Resource.pinnedFileVersions;
          else
            return Resource.fileVersionsProperty;
        }
      }
    }

    public bool ReadOnly
    {
      get { return m_readOnly; }
      set { m_readOnly = value; }
    }

    /// <summary>
    /// The pinning flag picks pinned or non-pinned, and the associated-items flag picks the CO
    /// variant. The context argument is not used.
    /// </summary>
    public override Type GetPersistentGridStateType(string context)
    {
      if (m_bSupportPinning)
      {
        if (m_supportFileAssocItems)
        {
          return typeof(PinnedCOFileAttachmentsGridState);
        }
        else
        {
          return typeof(PinnedFileAttachmentsGridState);
        }
      }
      else
      {
        if (m_supportFileAssocItems)
        {
          return typeof(NonPinnedCOFileAttachmentsGridState);
        }
        else
        {
          return typeof(NonPinnedFileAttachmentsGridState);
        }
      }
    }

    public override string GetDataTip(IExplorerObject explorerObject, Connectivity.Request.Foundation.Currency.PropertyDefinition propDef, object currentCellValue, string strCurrentValue)
    {
      string dataTip = base.GetDataTip(explorerObject, propDef, currentCellValue, strCurrentValue);

      return dataTip;
    }

    public override Image GetPropertyHeaderImage(Connectivity.Request.Foundation.Currency.PropertyDefinition propDef)
    {
      Image headerImage = null;

      // The pin icon is used only when pinning is on. With pinning off, a column with this name
      // gets the base image.
      if (m_bSupportPinning && (propDef.SystemName == "Pinned{Internal}"))
      {
        headerImage = FrameworkImages.GetImage(FrameworkImages.ImageIds16.PinHorizontal);
      }
      else
      {
        headerImage = base.GetPropertyHeaderImage(propDef);
      }

      return headerImage;
    }

    #endregion

    private bool PinnedFileVersionObjectTypePropertyProvider_GetFileVersionCustomPropertyEvent(FileVersion fileVersion, Connectivity.Explorer.Framework.PropertyDefinition propDef, System.Collections.Hashtable explorerProperties)
    {
      // Returns true when the handler deals with the Pinned column and false for every other
      // property. A file missing from the dictionary is still reported as handled, but its cell
      // value is left unset.
      if (m_bSupportPinning && (propDef.SystemName == "Pinned{Internal}"))
      {
        if (m_pinnedFiles.ContainsKey(fileVersion.File))
        {
          explorerProperties[propDef.Key] = m_pinnedFiles[fileVersion.File];
        }
        return true;
      }
      return false;
    }
  }

  /// <summary>
  /// Grid state with the file name and version number columns, neither of them editable.
  /// </summary>
  public class NonPinnedFileAttachmentsGridState : BaseGridState
  {
    public NonPinnedFileAttachmentsGridState()
    {
      Connectivity.Explorer.Framework.GridState.ColumnMetaData columnMetaData = new Connectivity.Explorer.Framework.GridState.ColumnMetaData();
      columnMetaData.Editable = false;
      ColumnSetupInfo.Add("ClientFileName", columnMetaData);
      columnMetaData = new Connectivity.Explorer.Framework.GridState.ColumnMetaData();
      columnMetaData.Editable = false;
      ColumnSetupInfo.Add("VersionNumber", columnMetaData);
    }

    public override object CreateUIElement(string propertyKey)
    {
      if (propertyKey == "VersionNumber")
      {
        // Version numbers get a combo box whose text editor is hidden, so a value can only be
        // picked from the list and not typed.
        DevExpress.XtraEditors.Repository.RepositoryItemComboBox cboPropertyEditor = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
        cboPropertyEditor.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
        return cboPropertyEditor;
      }
      return null;
    }

    public override void Reset()
    {
      base.Reset();
      // Clears the columns after the base reset, then rebuilds them in a fixed order: icon, file
      // name, version.
      Columns.Clear();
      Columns.Add("EntityIcon");
      Columns.Add("ClientFileName");
      Columns.Add("VersionNumber");
      SetDefaultColumnProperties();
    }
  }
}
