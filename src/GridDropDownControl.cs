/*
 * A DevExpress grid lookup editor typed to one row type. It shows a List<TDataRow> in a popup grid
 * and turns off column moving, filtering, grouping, sorting and the column menu. Typed accessors
 * expose the list and the chosen row. Each resize of the editor sets the popup's minimum size from
 * the editor's width, and only the first popup opening is forced to that minimum. Every change of
 * the edit value raises SelectionChanged.
 */
using System.Collections.Generic;
using DevExpress.XtraEditors;
using System.Drawing;
using DevExpress.XtraEditors.Repository;
using System;

namespace Connectivity.Explorer.Document
{
    public class GridDropDownControl<TDataRow> : GridLookUpEdit
    {
        public GridDropDownControl()
        {
            this.Properties.NullText = string.Empty;
            this.Properties.View.OptionsCustomization.AllowColumnMoving = false;
            this.Properties.View.OptionsCustomization.AllowFilter = false;
            this.Properties.View.OptionsCustomization.AllowGroup = false;
            this.Properties.View.OptionsCustomization.AllowSort = false;
            this.Properties.View.OptionsMenu.EnableColumnMenu = false;
        }

        /// <summary>
        /// Cleared after the first popup sizing, so later openings return the popup form's current
        /// size instead of resetting it to the minimum.
        /// </summary>
        private bool IsInitialCalcPopupFormSize = true;

        protected override Size CalcPopupFormSize()
        {
            if (PopupForm != null)
            {
                if (IsInitialCalcPopupFormSize)
                {
                    // PopupFormMinSize comes from OnSizeChanged, so the first popup matches the
                    // editor's width at that time.
                    PopupForm.Size = this.Properties.PopupFormMinSize;
                    IsInitialCalcPopupFormSize = false;
                }
                return PopupForm.Size;
            }
            return base.CalcPopupFormSize();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Keeps the popup at least as wide as the editor with a height of 120; for example, a
            // 250-pixel-wide editor gives a minimum popup of 250 by 120.
            this.Properties.PopupFormMinSize = new Size(this.Width, 120);
        }

        public event EventHandler SelectionChanged;

        protected override void OnEditValueChanged()
        {
            base.OnEditValueChanged();
            if (SelectionChanged != null)
            {
                SelectionChanged(this, null);
            }
        }

        /// <summary>
        /// Gets the data source.
        /// </summary>
        /// <value>The data source.</value>
        public List<TDataRow> DataSource
        {
            get
            {
                if (this.Properties.DataSource == null)
                    return null;
                // The as-cast gives null if the data source was set to anything other than a
                // List<TDataRow>, not only when it is unset.
                return this.Properties.DataSource as List<TDataRow>;
            }
            set
            {
                this.Properties.DataSource = value;
            }
        }

        //Method that allows user to set drop down selection to a specific index in the DataSource
        public void SelectDataSourceByIndex(int idx)
        {
            // Negative or out-of-range indexes leave the selection as it is; with three rows,
            // index 2 selects the last row and index 3 does nothing.
            if (idx < 0)
                //index is a passed in value so we cannot make this part of the lookup edit
                return;

            var source = this.DataSource;
            if ((source == null) ||
                ( source.Count <= idx))
                return;

            this.EditValue = source[idx];
        }

        public TDataRow SelectedDataSource
        {
            get
            {
                //EditValue can be null so we need to filter for that here
                if(this.EditValue == null)
                {
                    return default(TDataRow);
                }
                else
                {
                    // A direct cast, so it throws InvalidCastException if EditValue holds
                    // something other than a TDataRow.
                    return (TDataRow)this.EditValue;
                }                
            }
        }

    }
}
