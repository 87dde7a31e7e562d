/*
 * Describes the pinned file attachments grid: four columns in fixed order, two of them editable.
 * The constructor records metadata for the version and pin columns. CreateUIElement hands the grid
 * an editor for each of those columns. Reset restores the column list and default properties.
 */
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using static Connectivity.Explorer.Framework.GridState;
using Connectivity.Services.Document;
using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Document;

namespace Connectivity.Explorer.Document
{
   /// <summary>
   ///The Grid state definition for Pinned File Attachments Grid
   /// </summary>
   public class PinnedFileAttachmentsGridState : BaseGridState
   {
      public PinnedFileAttachmentsGridState()
      {
         // A fresh ColumnMetaData is made for each column so the two entries do not share one
         // object.
         ColumnMetaData columnMetaData = new ColumnMetaData();
         columnMetaData.Editable = true;
         ColumnSetupInfo.Add("VersionNumber", columnMetaData);

         columnMetaData = new ColumnMetaData();
         columnMetaData.Editable = true;
         // The pin column is kept at 20 wide, enough for a check box.
         columnMetaData.FixedWidth = 20;
         ColumnSetupInfo.Add("Pinned{Internal}", columnMetaData);
      }

      /// <summary>
      /// Creates the UI element.
      /// </summary>
      /// <param name="propertyKey">The property key.</param>
      /// <returns></returns>
      public override object CreateUIElement(string propertyKey)
      {
         if (propertyKey == "VersionNumber")
         {
            RepositoryItemComboBox comboBoxEdit = new RepositoryItemComboBox();
            // HideTextEditor stops typing in the cell, so a version can only be picked from the
            // drop-down list.
            comboBoxEdit.TextEditStyle = TextEditStyles.HideTextEditor;
            return comboBoxEdit;
         }

         if (propertyKey == "Pinned{Internal}")
         {
            RepositoryItemCheckEdit repositoryItemCheckEdit = new RepositoryItemCheckEdit();
            return repositoryItemCheckEdit;
         }
         // Other columns get null here.
         return null;
      }

      #region Reset

      /// <summary>
      /// Resets all grid state structures
      /// </summary>

      public override void Reset()
      {
         base.Reset();

         // The column list is rebuilt only after base.Reset, so the base reset cannot overwrite
         // this column order.
         this.Columns.Clear();
         this.Columns.Add("EntityIcon");
         this.Columns.Add("ClientFileName");
         this.Columns.Add("VersionNumber");
         this.Columns.Add("Pinned{Internal}"); // Don't translate. Internal named data.

         // Runs last so default properties are applied to all four columns just added.
         SetDefaultColumnProperties();
      }
      #endregion
   }
}
